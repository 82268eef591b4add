/*
 * Button that grants both boosters for watching a rewarded ad. It hides itself when either booster
 * is owned, checking on Start and on every booster change. A click first checks the connection and
 * ad availability, showing a localized dialog if either fails. Only the completed-ad callback
 * grants boosters and refreshes the buy buttons under the same root.
 */
using UnityEngine;
using BattleGenerator;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace GGBoosters
{
    public class BoosterForAdsBtn : MonoBehaviour, IPointerClickHandler
    {


        void Start()
        {
            Init();
            BuyedBoosters.OnSomeChanges += Init;
        }

        void OnDestroy()
        {
            BuyedBoosters.OnSomeChanges -= Init;
            AdsEventAdapter.ClearEvent();
        }

        void Update()
        {

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!AdsManager.IsInternetConection())
            {
                MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
                return;
            }

            if (!AdsManager.IsReadyRewardedVideoStatic(PrilaVo.AdvertisingManager.UnityPlacementIDs.getBooster))
            {
                MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
                return;
            }

            AdsEventAdapter.ShowRewardedVideo(OnAdsCompleted, PrilaVo.AdvertisingManager.UnityPlacementIDs.getBooster);
        }

        private void OnAdsCompleted()
        {
            // Each SetBuyed raises OnSomeChanges, so Init hides this button after the first call.
            // The loop below refreshes the BoosterBtn instances, which only listen for gold
            // changes.
            BuyedBoosters.SetBuyed(BoostersTypes.attack,true);
            BuyedBoosters.SetBuyed(BoostersTypes.block,true);

            MediatorUnityAnalytics.SendEvent("Boost_Story_Ads_" + TournamentAdapterStatic.GetCurrentBattleIndex(), new Dictionary<string, object>());
            foreach (BoosterBtn item in this.transform.root.GetComponentsInChildren<BoosterBtn>())
            {
                item.Init();
            }

            Init();
        }

        private void Init()
        {
            if (BuyedBoosters.IsBuyed(BoostersTypes.attack)
                || BuyedBoosters.IsBuyed(BoostersTypes.block))
            {
                // Only deactivates the object; the OnSomeChanges subscription stays until it is
                // destroyed.
                this.gameObject.SetActive(false);
            }
        }

    }
}
