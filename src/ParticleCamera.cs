/*
 * While enabled, makes the UICanvas-tagged canvas render through the UICamera-tagged camera and
 * turns that camera on; disabling restores overlay mode.
 */
using UnityEngine;

public class ParticleCamera : MonoBehaviour
{
    private Canvas canvas;
    private Camera camera;

    void Awake ()
    {
        canvas = GameObject.FindWithTag("UICanvas").GetComponent<Canvas>();
        camera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
    }

    private void OnEnable()
    {
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = camera;
        camera.enabled = true;
    }

    private void OnDisable() {
        // Unity's == reports destroyed objects as null, so teardown skips a canvas or camera
        // already gone.
        if ( canvas != null ) {
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }

        if ( camera != null ) {
            camera.enabled = false;
        }
    }
}
