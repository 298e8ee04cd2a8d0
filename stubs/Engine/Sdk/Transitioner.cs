// Stand-in for the "Transition Blocks" asset's Transitioner: the screen-covering transition is not drawn here,
// so a transition completes at once.
using UnityEngine;

public class Transitioner : MonoBehaviour
{
    static Transitioner instance;

    /// <summary>The scene's Transitioner; made on first use when the scene holds none.</summary>
    public static Transitioner Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("Transitioner").AddComponent<Transitioner>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void TransitionOutWithoutChangingScene()
    {
    }

    public void TransitionInWithoutChangingScene()
    {
    }
}
