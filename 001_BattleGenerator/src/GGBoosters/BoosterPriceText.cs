/*
 * Shows the enclosing BoosterBtn's price once at Start and does not follow later changes.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleGenerator;

namespace GGBoosters
{
    public class BoosterPriceText : MonoBehaviour
    {

        void Start()
        {
            GetComponent<Text>().text = GetComponentInParent<BoosterBtn>().Price.ToString();
        }

        void Update()
        {

        }
    }
}
