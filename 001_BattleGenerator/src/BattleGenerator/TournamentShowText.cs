/*
 * On each enable, shows the localized history text of the current battle in the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowText : MonoBehaviour
    {
        void OnEnable()
        {
            GetComponent<Text>().text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Hystory);
        }
    }
}
