/*
 * On enable, writes a team size for the current battle into the attached Text. With _cmd 1 it
 * shows the player's side: 1 in deathmatch, otherwise the allies plus the main character. Any
 * other value shows the enemy count, from the DM list in deathmatch or the team list otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowCmdCount : MonoBehaviour
    {
        [SerializeField]
        private int _cmd = 2;

        void OnEnable()
        {
            if (_cmd == 1)
            {
                if(TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length > 1)
                {
                    GetComponent<Text>().text = "" + 1;
                    return;
                }
                GetComponent<Text>().text = "" + (TournamentAdapterStatic.GetCurrentBattle().Allies.Length + 1);
            }
            else
            {
                if (TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length > 1)
                {
                    GetComponent<Text>().text = "" + TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length;
                    return;
                }
                GetComponent<Text>().text = "" + TournamentAdapterStatic.GetCurrentBattle().AnemiesCmd.Length;
            }
        }
    }
}
