/*
 * On each enable, shows the localized name of the current battle in the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowName : MonoBehaviour
    {
        void OnEnable()
        {
            GetComponent<Text>().text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Name);
        }
    }
}
