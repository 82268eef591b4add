/*
 * Booster window loaded from Resources by the static Show. Show also keeps both callbacks in
 * static fields, so a later Show replaces them. Going to fight turns the bought boosters into the
 * multipliers BoostersControllerOnSingleBtl reads, clears the bought flags and calls the fight
 * callback.
 */
using UnityEngine;
using BattleGenerator;
using GGBoosters;
using System;

namespace GGBoosters
{
    public class BoostersWindow : MonoBehaviour
    {
        [SerializeField]
        private GameObject _closePanel;
        private static System.Action _onGoToFightClick;
        private static System.Action _onCloseClick;

        void Start()
        {

        }

        void Update()
        {

        }

        public static void Show(System.Action onGoToFightClick, System.Action onCloseClick = null)
        {
            Instantiate(Resources.Load<GameObject>("Boosters/CanvasBoosters"));
            _onCloseClick = onCloseClick;
            _onGoToFightClick = onGoToFightClick;
        }

        public void GoToFightInvoke()
        {
            if (BuyedBoosters.IsBuyed(BoostersTypes.attack))
            {
                // The attack booster means 1.2 times attack power and the block booster 1.5 times
                // block. Both flags are cleared right after, so a purchase lasts one fight.
                BoostersControllerOnSingleBtl.AttackMultiplier = 1.2f;
            }
            if (BuyedBoosters.IsBuyed(BoostersTypes.block))
            {
                BoostersControllerOnSingleBtl.BlockMultiplier = 1.5f;
            }
            BuyedBoosters.SetBuyed(BoostersTypes.attack, false);
            BuyedBoosters.SetBuyed(BoostersTypes.block, false);

            if (_onGoToFightClick != null)
            {
                _onGoToFightClick();
            }
        }

        public void CloseWindowIvoke()
        {


            // The close callback runs first. The window is destroyed only when no booster is
            // owned; otherwise the close panel appears and the window stays.
            if (_onCloseClick != null)
            {
                _onCloseClick();
            }

            if (BuyedBoosters.IsBuyed(BoostersTypes.attack)
                || BuyedBoosters.IsBuyed(BoostersTypes.block))
            {
                _closePanel.SetActive(true);
            }
            else
            {
                DestroyWindow();
            }
        }

        public void DestroyWindow()
        {
            Destroy(gameObject);
        }

        private void OnCancel(bool result)
        {

        } 
    }
}
