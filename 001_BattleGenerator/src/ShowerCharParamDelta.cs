/*
 * Shows two bars for one character parameter, the saved value and the current one, read from a
 * MainCharacterParamsDelta in a parent. The bars are redrawn every half second instead of every
 * frame. The colours show whether the current value is higher, lower or the same as the saved one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowerCharParamDelta : MonoBehaviour
{
   public enum CharParamTypes { strength, speed, armor}
    [SerializeField]
    Color _savedColor = new Color(0, 1, 1, 1);
    [SerializeField]
    Color _savedColorUp = new Color(0, 1, 0, 1);
    [SerializeField]
    Color _savedColorDown = new Color(1, 0, 0, 1);
    [SerializeField]
    Color _plusColor = new Color(0, 0.5f, 0, 1);
    [SerializeField]
    Color _minusColor = new Color(0.5f, 0, 0 , 1);
    MainCharacterParamsDelta _data;
    [SerializeField]
    Image _saved, _current;

    [SerializeField]
    CharParamTypes _paramType;

    void Start ()
    {
        _data = GetComponentInParent<MainCharacterParamsDelta>();
        // The first redraw runs at once, then every 0.5 s.
        InvokeRepeating("ReDraw", 0, 0.5f);
    }
       
	void Update ()
    {
        
    }

    void ReDraw()
    {
        if (_data == null) return;
        // Fill is value divided by the maximum: 10 for strength and armor, and 1 for speed.
        float saved = 0, current = 0, mamx = 10f;

        switch (_paramType)
        {
            case CharParamTypes.strength:
                saved = _data.SavedStrength;
                current = _data.CurrentStrength;
                break;
            case CharParamTypes.speed:
                saved = _data.SavedSpeed;
                current = _data.CurrentSpeed;
                mamx = 1f;
                break;
            case CharParamTypes.armor:
                saved = _data.SavedArmor;
                current = _data.CurrentArmor;
                break;
        }
        _current.fillAmount = current / mamx;
        _saved.fillAmount = saved / mamx;

        // Whichever bar is longer moves to the first sibling slot, so it draws behind the shorter
        // one and both stay visible. With saved 4 and current 6 strength, current fills 0.6 in the
        // plus colour behind saved at 0.4.
        if (current > saved)
        {
            _current.color = _plusColor;
            _saved.color = _savedColorUp;
            _current.transform.SetSiblingIndex(0);

        }
        else
        {
            // When current is not higher, the saved bar takes the minus colour. The current bar is
            // the saved colour if equal, or the down colour if lower.
            _saved.color = _minusColor;
            if (current == saved)
                _current.color = _savedColor;
            else
                _current.color = _savedColorDown;
            _saved.transform.SetSiblingIndex(0);
        }
    }
}
