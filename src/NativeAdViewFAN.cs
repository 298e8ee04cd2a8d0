/*
 * Fills a native ad layout with an Audience Network ad and releases that ad later. Init turns the
 * layout's children on, registers the media, call-to-action and icon areas for interaction, hands
 * the ad to the AdChoices widget and copies the ad's texts into the Text fields. Dispose frees the
 * ad and clears the reference.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( CanvasRenderer ) )]
[RequireComponent( typeof( RectTransform ) )]
public class NativeAdViewFAN : MonoBehaviour
{
    [Header("Text:")]
    [SerializeField]
    private Text advertiserName;
    [SerializeField]
    private Text body;
    [SerializeField]
    private Text sponsored;

    [Header("Images:")]
    [SerializeField]
    private RectTransform mediaView;
    [SerializeField]
    private RectTransform iconImage;

    [Header("Buttons:")]
    [SerializeField]
    private RectTransform callToActionButton;

    [Header("Ad Choices:")]
    [SerializeField]
    private AdChoices adChoices;

    private NativeAd nativeAd;

    public void Init(NativeAd native)
    {
        // Each direct child is activated before filling, so the layout shows no matter how it was
        // left.
        foreach (Transform item in transform)
        {
            item.gameObject.SetActive(true);
        }

        nativeAd = native;
        nativeAd.RegisterGameObjectsForInteraction( mediaView, callToActionButton, iconImage );
        adChoices.SetAd(nativeAd);

        advertiserName.text = nativeAd.AdvertiserName;
        body.text = nativeAd.Body;
        sponsored.text = nativeAd.SponsoredTranslation;
        // The label is the first Text found under the button, so the button must contain one or
        // this line throws.
        callToActionButton.GetComponentInChildren<Text>().text = nativeAd.CallToAction;
    }

    public void Dispose()
    {
        // Clearing the reference after disposing means only the first Dispose call does anything.
        if (nativeAd != null)
        {
            nativeAd.Dispose();
            nativeAd = null;
        }
    }
}
