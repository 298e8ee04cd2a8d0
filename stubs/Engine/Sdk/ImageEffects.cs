// Stand-in for the Standard Assets image effects (UnityStandardAssets.ImageEffects). Nothing is rendered here:
// each effect is a behaviour the game turns on and off, keeping the values it sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour { }

    public class SepiaTone : MonoBehaviour { }

    public class ColorCorrectionCurves : MonoBehaviour { }

    public class VignetteAndChromaticAberration : MonoBehaviour { }

    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3.0f;
    }

    public class BloomOptimized : MonoBehaviour { }
}
