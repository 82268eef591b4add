/*
 * Static bridge for rewarded videos. It stores one completion callback, asks the ads manager to
 * play the video, and shows a waiting overlay loaded from Resources; when the ad completes, the
 * overlay is destroyed and the callback runs.
 */
using System;
using PrilaVo.AdvertisingManager;
using BattleGenerator;
using UnityEngine;

public class AdsEventAdapter
{
    /// <summary>
    /// A second call replaces the first call's stored callback and overlay reference.
    /// </summary>
    public static void ShowRewardedVideo(Action onAdCompleted, UnityPlacementIDs currentPlacementIDs = UnityPlacementIDs.rewardedVideo)
    {
        _onAdCompleted = onAdCompleted;
        AdsManager.Instance.ShowRewardedVideo(OnAdComplited, currentPlacementIDs);
        _addWaiting = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AdWaitingUI/CanvasAddWaiting"));
    }

    public static void ClearEvent()
    {
        if (_addWaiting != null)
        {
            UnityEngine.Object.Destroy(_addWaiting);
        }

        _onAdCompleted = null;
    }
    
    private static void OnAdComplited()
    {
        
        if (_addWaiting != null)
        {
            UnityEngine.Object.Destroy(_addWaiting);
        }

        if (_onAdCompleted != null)
        {
            _onAdCompleted();
        }
    }

    private static GameObject _addWaiting;
    
    private static Action _onAdCompleted = null;
}
