/*
 * Handles a press on the reward-doubling button. After an internet check and an ad-readiness
 * check, it shows a rewarded video. When the video completes, it reruns the last battle result
 * with a reward multiplier of 2, refreshes the whole UI tree and swaps which objects are visible.
 * Nothing is rerun while StaticBattleGenerator.LastResult or its StartParams is null.
 */
using PrilaVo.AdvertisingManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGenerator
{
    public class BtnDoubleGoldForAds : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField]
        GameObject[] _showObjs = new GameObject[0];

        [SerializeField]
        GameObject[] _hideObjs = new GameObject[0];
        
        public void OnPointerUp(PointerEventData eventData)
        {
            // Each failed check shows a localized dialog and returns without starting an ad.
            if (!AdsManager.IsInternetConection())
            {
                MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
                return;
            }

            if (!AdsManager.IsReadyRewardedVideoStatic(UnityPlacementIDs.doubleBonus))
            {
                MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
                return;
            }

            AdsEventAdapter.ShowRewardedVideo(OnAdsCompleted, UnityPlacementIDs.doubleBonus);
        }

        void OnDisable()
        {
            AdsEventAdapter.ClearEvent();
        }

        void OnAdsCompleted()
        {
            MediatorUnityAnalytics.SendEvent("RV_doubleBonus", AnalyticEventOnBtnUp.dictionryForAnalityc);

            if(StaticBattleGenerator.LastResult == null || StaticBattleGenerator.LastResult.StartParams == null)
                return;

            // Reverse runs before the multiplier is set, and then Execute is called again with the
            // same result; keep this order.
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.Reverse();
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.RewardMultiplier = 2;
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.Execute(StaticBattleGenerator.LastResult);

            // Turning the root off and on fires OnDisable and OnEnable across the hierarchy, so
            // displays that read values in OnEnable refresh. It also triggers this component's own
            // OnDisable.
            transform.root.gameObject.SetActive(false);
            transform.root.gameObject.SetActive(true);
            gameObject.SetActive(false);
            foreach (var item in _showObjs)
            {
                item.SetActive(true);
            }
            foreach (var item in _hideObjs)
            {
                item.SetActive(false);
            }
        }
    }
}
