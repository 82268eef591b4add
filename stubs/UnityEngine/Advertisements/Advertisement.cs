// Stand-in for Unity Ads' UnityEngine.Advertisements (not Unity's code): placements are ready once
// ads were initialized; Show plays nothing and completes on a later frame with ShowResult.Finished
// through ShowOptions.resultCallback (Failed when the placement was not ready).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static Advertisement()
        {
            EngineHost.Resetting += () =>
            {
                isInitialized = false;
                isShowing = false;
            };
        }

        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }

        // testMode changes nothing here: no ad is ever shown.
        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = !string.IsNullOrEmpty(gameId);
        }

        // Ready once initialized, while no ad is showing.
        public static bool IsReady(string placementId)
        {
            return isInitialized && !isShowing && !string.IsNullOrEmpty(placementId);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            bool ready = IsReady(placementId);
            Debug.Log("Ads stand-in: show " + placementId + (ready ? "" : " (not ready)"));
            if (ready)
            {
                isShowing = true;
            }
            DeferredCalls.Post(() =>
            {
                if (ready)
                {
                    isShowing = false;
                }
                if (showOptions != null && showOptions.resultCallback != null)
                {
                    showOptions.resultCallback(ready ? ShowResult.Finished : ShowResult.Failed);
                }
            });
        }
    }
}
