/*
 * Fades the button image and text at Start when there is no internet connection or no rewarded
 * video is ready.
 */
using PrilaVo.AdvertisingManager;
using UnityEngine;
using UnityEngine.UI;

public class NoAdsButtonFader : MonoBehaviour
{
    public Image targetGraphics;
    public Text targetText;
    public Color fadedColor = new Color(1, 1, 1, 0.5f);

    // Use this for initialization
    void Start()
    {
        // Checked only once at Start, so later changes in availability do not restore the colors.
        if (!AdsManager.IsInternetConection() || !AdsManager.IsReadyRewardedVideoStatic(UnityPlacementIDs.rewardedVideo))
        {
            if (targetGraphics != null)
            {
                targetGraphics.color = fadedColor;
            }
            if (targetText != null)
            {
                targetText.color = fadedColor;
            }
        }

    }
}
