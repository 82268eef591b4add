/*
 * On each enable, shows the icon for the league number plus _offset, clamped to the icon list.
 * From the last icon on, the tint also cycles through _colors: with 3 icons and index 5, icon 2
 * and color 5 % count are used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentLigaShowIcon : MonoBehaviour {

        [SerializeField]
        private Sprite[] _icons = new Sprite[3];
        [SerializeField]
        private Color[] _colors;
        [SerializeField]
        private int _offset;

        void OnEnable()
        {
            int index = TournamentAdapterStatic.GetCurrentLigaNum() + _offset;
            GetComponent<Image>().sprite = _icons[Mathf.Clamp(index, 0, _icons.Length - 1)];
            if (index >= _icons.Length - 1)
            {
                GetComponent<Image>().color = _colors[(TournamentAdapterStatic.GetCurrentLigaNum() + _offset) % _colors.Length];
            }
        }
    }
}
