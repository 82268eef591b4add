/*
 * Stores ownership per booster type in PlayerPrefs as 1 or 0 under "BoostersType" plus the enum
 * name. Every set raises OnSomeChanges, even when the value is unchanged.
 */
using UnityEngine;
using GGBoosters;

namespace GGBoosters
{
    class BuyedBoosters
    {
        public static System.Action OnSomeChanges;

        public static bool IsBuyed(BoostersTypes bType)
        {
            return PlayerPrefs.GetInt("BoostersType" + bType.ToString(), 0) > 0;
        }

        public static void SetBuyed(BoostersTypes bType, bool isBayed = true)
        {
            PlayerPrefs.SetInt("BoostersType" + bType.ToString(), isBayed ? 1 : 0);
            if (OnSomeChanges != null)
            {
                OnSomeChanges();
            }
        }
    }
}
