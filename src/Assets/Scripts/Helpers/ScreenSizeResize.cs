/*
 * Adapts a UI layout to orientation: it records the screen size at start, checks it every frame,
 * and on any change re-applies landscape or portrait settings to an optional canvas scaler and two
 * optional rect transforms.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Helpers
{
    class ScreenSizeResize : MonoBehaviour
    {
        [SerializeField] private CanvasScaler canvasScaler;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private RectTransform rectTransformWidthOnly;

        Vector2 res = new Vector2();

        [Tooltip("how much smaller width for landscape mode")]
        [SerializeField] private float landscapeScalingFactor = 0.8f;

        Vector2 resTmp = new Vector2();

        void Start()
        {
            res.x = Screen.width;
            res.y = Screen.height;

            RecalcRect();
        }

        private void Update()
        {
            resTmp.x = Screen.width;
            resTmp.y = Screen.height;
            // Only an actual change in size triggers a recalculation, so rotating or resizing the
            // window is picked up within one frame.
            if (!res.Equals(resTmp))
            {
                res.x = resTmp.x;
                res.y = resTmp.y;

                RecalcRect();
            }
        }

        void RecalcRect()
        {
            if (canvasScaler != null)
            {
                // Landscape means strictly wider than tall; a square screen gets the portrait
                // settings.
                if (res.x > res.y)
                {
                    // A match of 0 scales the canvas by width alone, while 0.6 weighs height more
                    // than width.
                    canvasScaler.matchWidthOrHeight = 0.6f;
                }
                else
                {
                    canvasScaler.matchWidthOrHeight = 0f;
                }
            }

            if (rectTransform != null)
            {
                if (res.x > res.y)
                {
                    rectTransform.localScale = new Vector3(landscapeScalingFactor, landscapeScalingFactor, 1f);
                }
                else
                {
                    rectTransform.localScale = new Vector3(1f, 1f, 1f);
                }
            }

            if (rectTransformWidthOnly != null)
            {
                if (res.x > res.y)
                {
                    // In landscape this rect is inset 200 units on the left and right while
                    // keeping its full height.
                    rectTransformWidthOnly.offsetMin = new Vector2(200f, 0f);
                    rectTransformWidthOnly.offsetMax = new Vector2(-200f, 0f);
                }
                else
                {
                    rectTransformWidthOnly.offsetMin = new Vector2(0f, 0f);
                    rectTransformWidthOnly.offsetMax = new Vector2(0f, 0f);
                }
            }

        }

    }
}
