/*
 * A dialog that the caller sets up either as a buy confirmation or as a not-enough-gold notice.
 * The caller attaches its own purchase action through ButtonAccept, and the cancel and OK buttons
 * both destroy the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyPanel : MonoBehaviour
{

    [SerializeField]
    private Text _textMain;

    [SerializeField]
    private Button _buttonAccept;
    /// <summary>
    /// Exposed because PrepareForBuy adds no accept listener itself; the caller wires the purchase
    /// action here.
    /// </summary>
    public Button ButtonAccept { get { return _buttonAccept; } }

    [SerializeField]
    private Button _buttonCancel;

    [SerializeField]
    private Button _buttonOk;


    public void PrepareForBuy(string itemName, string itemPrice)
    {
        _buttonOk.gameObject.SetActive(false);
        _buttonCancel.onClick.AddListener(ClosePanel);

        _textMain.text = String.Format("Do you want to buy a {0} for {1} gold?", itemName, itemPrice);
    }

    public void PrepareForOk()
    {
        _buttonAccept.gameObject.SetActive(false);
        _buttonCancel.gameObject.SetActive(false);

        _textMain.text = "Need more gold!";

        _buttonOk.onClick.AddListener(ClosePanel);

    }

    private void ClosePanel()
    {
        Destroy(gameObject);
    }

}
