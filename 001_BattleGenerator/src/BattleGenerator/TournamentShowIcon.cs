/*
 * On each enable, puts the current battle's icon on the attached Image.
 */
using UnityEngine;
using UnityEngine.UI;


namespace BattleGenerator
{
    public class TournamentShowIcon : MonoBehaviour
    {
        void OnEnable()
        {
            GetComponent<Image>().sprite = TournamentAdapterStatic.GetCurrentBattle().Icon;
        }
    }
}
