/*
 * Buy button for one booster type. Its price is a quarter of the current battle's gold reward,
 * recomputed with its display state on Awake, on each gold change and after a purchase. A click
 * does nothing for an owned booster. When gold is short it opens the in-app store with the
 * shortfall; otherwise it spends the gold, saves and marks the booster bought.
 */
using UnityEngine;
using BattleGenerator;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GGBoosters
{
    public class BoosterBtn : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private GameObject _needBuyGroup;
        [SerializeField]
        private GameObject _needGoldGroup;
        [SerializeField]
        private GameObject _completedGroup;
        [SerializeField]
        private BoostersTypes _bType;
        [SerializeField]
        private GameObject _inapsStore;

        private int _price;

        public int Price { get { return _price; } }

        void Awake()
        {
            GameData.OnGoldChanged += OnGoldChanged;
            Init();
        }

        void OnDestroy()
        {
            GameData.OnGoldChanged -= OnGoldChanged;
        }

        private void OnGoldChanged(int gold)
        {
            Init();
        }

        void Update()
        {

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (BuyedBoosters.IsBuyed(_bType))
            {
                return;
            }
            if (_price > GameData.GetGameData().CurrentGold)
            {
                // InAppsManager gets the shortfall before the store opens: a price of 62 with 50
                // gold gives 12.
                InAppsManager.difficitGold = _price - GameData.GetGameData().CurrentGold;
                InAppsManager.showDificitGoldMessage = true;
                Instantiate(_inapsStore);
                return;
            }


            // Gold is deducted and saved before the booster flag is set.
            GameData.Unload();
            GameData.GetGameData().CurrentGold -= _price;
            GameData.GetGameData().Save();
            BuyedBoosters.SetBuyed(_bType,true);

            if (_bType == BoostersTypes.attack)
            {
                MediatorUnityAnalytics.SendEvent("Boost_Strength_Story_Gold_" + TournamentAdapterStatic.GetCurrentBattleIndex(), new Dictionary<string, object>());
            }
            else
            {
                MediatorUnityAnalytics.SendEvent("Boost_Armor_Story_Gold_" + TournamentAdapterStatic.GetCurrentBattleIndex(), new Dictionary<string, object>());
            }

            Init();
        }

        public void Init()
        {
            // Integer division truncates, so a reward of 250 gives a price of 62.
            _price = TournamentAdapterStatic.GetCurrentBattle().GoldReward / 4;

            // Exactly one group is left active. It is completed when owned, need-gold when the
            // price exceeds the gold, and need-buy otherwise; a price equal to the gold is
            // affordable.
            if (BuyedBoosters.IsBuyed(_bType))
            {
                _needBuyGroup.SetActive(false);
                _completedGroup.SetActive(true);
                _needGoldGroup.SetActive(false);
            }
            else
            {
                _needBuyGroup.SetActive(true);
                _completedGroup.SetActive(false);
                _needGoldGroup.SetActive(false);

                if (_price > GameData.GetGameData().CurrentGold)
                {
                    _needBuyGroup.SetActive(false);
                    _completedGroup.SetActive(false);
                    _needGoldGroup.SetActive(true);
                }
            }
        }
    }
}
