/*
 * Shows an AdMob unified native ad through a UI camera and manages its click areas. Awake finds
 * the tagged canvas and camera and caches up to five BoxColliders along with their starting sizes.
 * While enabled, the canvas renders through that camera. Init stores the ad and raises a flag.
 * Update then fills the logo, texts and icon in one pass, once the camera is active, and registers
 * those objects with the ad. EnableDisableAdClicks turns the click areas off by shrinking the
 * colliders to zero size and turns them back on by restoring the cached sizes.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace ThirdParty.Mediation
{
    public class NativeAdViewAdmob : MonoBehaviour
    {
        [Header("Ad Assets")]
        [SerializeField]
        private GameObject adChoicesLogo;
        [SerializeField]
        private GameObject callToActionText;
        [SerializeField]
        private GameObject headlineText;
        [SerializeField]
        private GameObject bodyText;
        [SerializeField]
        private GameObject iconTexture;


        /// <summary>
        /// Set by Init and cleared by Update, so each ad's assets are applied exactly once.
        /// </summary>
        private bool isloaded = false;
        UnifiedNativeAd nativeAd;

        //Cameras
        private Canvas canvas;
        private Camera camera;


        //Ad View Colliders
        private Vector3[] colliderSizes;
        /// <summary>
        /// Both arrays use the same slots: 0 AdChoices, 1 call to action, 2 headline, 3 icon, 4
        /// body. Slot 4 stays empty when no body text is assigned.
        /// </summary>
        private BoxCollider[] colliders;

        void Awake()
        {
            // Objects tagged UICanvas and UICamera must exist, otherwise FindWithTag returns null
            // and GetComponent throws.
            canvas = GameObject.FindWithTag("UICanvas").GetComponent<Canvas>();
            camera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();

            colliderSizes = new Vector3[5];
            colliders = new BoxCollider[5];

            colliders[0] = adChoicesLogo.GetComponent<BoxCollider>();
            colliders[1] = callToActionText.GetComponent<BoxCollider>();
            colliders[2] = headlineText.GetComponent<BoxCollider>();
            colliders[3] = iconTexture.GetComponent<BoxCollider>();
            if (bodyText != null)
            {
                colliders[4] = bodyText.GetComponent<BoxCollider>();
            }
            // EnableDisableAdClicks(true) restores these Awake-time sizes, not the sizes that
            // SetImage and SetText set later.
            colliderSizes[0] = colliders[0].size;
            colliderSizes[1] = colliders[1].size;
            colliderSizes[2] = colliders[2].size;
            colliderSizes[3] = colliders[3].size;
            if (bodyText != null)
            {
                colliderSizes[4] = colliders[4].size;
            }
        }

        private void OnEnable()
        {
            // Awake runs before the first OnEnable, so a null camera here means the tagged camera
            // has no Camera component. The view then turns itself off.
            if (camera == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // This switches the shared tagged canvas, not just this view, to camera rendering.
            // OnDisable sets it back to overlay and turns the camera off.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            camera.enabled = true;
        }

        private void OnDisable()
        {
            if (canvas != null)
            {
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }

            if (camera != null)
            {
                camera.enabled = false;
            }
        }

        public void Init(UnifiedNativeAd ad)
        {
            // Any previous ad is destroyed before the reference is replaced.
            if (nativeAd != null)
            {
                nativeAd.Destroy();
            }
            isloaded = true;
            nativeAd = ad;

            foreach (Transform item in transform)
            {
                item.gameObject.SetActive(true);
            }
        }

        public void EnableDisableAdClicks(bool value)
        {
            // A collider sized to zero has nothing to hit. For example, a 300x80x1 collider
            // becomes 0x0x0 when value is false and returns to 300x80x1 when value is true. Empty
            // slots are skipped.
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != null)
                {
                    colliders[i].size = value ? colliderSizes[i] : Vector3.zero;
                }
            }
        }

        void Update()
        {
            // Filling waits for a frame in which the camera is active and enabled.
            if (isloaded && camera != null && camera.isActiveAndEnabled)
            {
                // The flag is cleared first, so a throwing setter is not retried on every frame.
                isloaded = false;
                SetImage(adChoicesLogo, nativeAd.GetAdChoicesLogoTexture());
                SetText(callToActionText, nativeAd.GetCallToActionText());
                SetText(headlineText, nativeAd.GetHeadlineText());
                if (bodyText != null)
                {
                    SetText(bodyText, nativeAd.GetBodyText());
                }
                // Any exception from reading or setting the icon hides the icon object rather than
                // stopping the update. The hidden icon is still registered below.
                try
                {
                    SetImage(iconTexture, nativeAd.GetIconTexture());
                }
                catch
                {
                    print("This ad doesn't contain an icon.");
                    iconTexture.SetActive(false);
                }
                RegisterAdAssets();
            }
        }

        void RegisterAdAssets()
        {
            // Each registration returns a bool, and a failure is only logged. The body object is
            // registered even when it is null.
            if (!nativeAd.RegisterAdChoicesLogoGameObject(adChoicesLogo))
            {
                print("AdChoices Logo asset not registered succesfully! Impressions and clicks on the corresponding native ad will not be recognized.");
            }
            if (!nativeAd.RegisterCallToActionGameObject(callToActionText))
            {
                print("Call To Action Text asset not registered succesfully! Impressions and clicks on the corresponding native ad will not be recognized.");
            }
            if (!nativeAd.RegisterHeadlineTextGameObject(headlineText))
            {
                print("Headline Text asset not registered succesfully! Impressions and clicks on the corresponding native ad will not be recognized.");
            }
            if (!nativeAd.RegisterIconImageGameObject(iconTexture))
            {
                print("Icon Texture asset not registered succesfully! Impressions and clicks on the corresponding native ad will not be recognized.");
            }
            if (!nativeAd.RegisterBodyTextGameObject(bodyText))
            {
                print("Body Text asset not registered succesfully! Impressions and clicks on the corresponding native ad will not be recognized.");
            }
        }

        void SetImage(GameObject targetObject, Texture2D targetImage)
        {
            // Each collider is resized to the element's current rect, with depth 1, so the hit
            // area matches what is drawn.
            targetObject.GetComponent<RawImage>().texture = targetImage;
            var rect = targetObject.GetComponent<RectTransform>().rect;
            targetObject.GetComponent<BoxCollider>().size = new Vector3(rect.width, rect.height, 1.0f);
        }

        void SetText(GameObject targetObject, string targetText)
        {
            targetObject.GetComponent<Text>().text = targetText;
            var rect = targetObject.GetComponent<RectTransform>().rect;
            targetObject.GetComponent<BoxCollider>().size = new Vector3(rect.width, rect.height, 1.0f);
        }
    }
}
