/*
 * On each enable, fills the attached Image with the league progress fraction and writes the battle
 * index within the league and the league size into two labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentLigaProgressShower : MonoBehaviour
    {

        [SerializeField]
        private Text _text;

        [SerializeField]
        private Text _text1;


        void OnEnable()
        {
            GetComponent<Image>().fillAmount = TournamentAdapterStatic.GetCurrentLigaProgress();
            _text.text = "" + TournamentAdapterStatic.GetCurrentLigaBattleIndex();
            _text1.text = "" + TournamentAdapterStatic.GetCurrentLigaBattlesCount();
        }
    }
}
