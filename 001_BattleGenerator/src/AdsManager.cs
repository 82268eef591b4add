using System;
using PrilaVo.AdvertisingManager;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos through Unity Ads. Lives in the loader scene and survives scene loads; Instance
/// creates it on first use when no scene holds one.
/// </summary>
public class AdsManager : MonoBehaviour
{
    [SerializeField]
    private string _gameId = "1000000";
    [SerializeField]
    private bool _testMode = false;

    private static AdsManager _instance;

    public static AdsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("AdsManager").AddComponent<AdsManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
        Advertisement.Initialize(_gameId, _testMode);
    }

    public static bool IsInternetConection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static bool IsReadyRewardedVideoStatic(UnityPlacementIDs placementID)
    {
        return Instance.IsReadyRewardedVideo(placementID);
    }

    public bool IsReadyRewardedVideo(UnityPlacementIDs placementID)
    {
        return Advertisement.IsReady(placementID.ToString());
    }

    /// <summary>
    /// onCompleted runs only when the video was watched to the end, not when it was skipped or
    /// failed.
    /// </summary>
    public void ShowRewardedVideo(Action onCompleted, UnityPlacementIDs placementID)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = result =>
        {
            if (result == ShowResult.Finished && onCompleted != null)
            {
                onCompleted();
            }
        };
        Advertisement.Show(placementID.ToString(), options);
    }
}
