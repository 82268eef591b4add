/*
 * On each enable, shows the current battle's gold reward in the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowGold : MonoBehaviour
    {
        void OnEnable()
        {
            GetComponent<Text>().text = TournamentAdapterStatic.GetCurrentBattle().GoldReward.ToString();
        }
    }
}
