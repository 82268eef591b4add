/*
 * Error dialog for failed in-app purchases. Without a product ID it shows a plain notice with an
 * OK button. With a product ID it shows a retry IAPButton for that product plus a close button
 * instead. A completed retry purchase and OnClose both destroy the panel.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class InAppsErrorPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _closeButton, _okeyButton;
    [SerializeField]
    private IAPButton _repeatButton;
    [SerializeField]
    private Text _errorTitleText;
    [SerializeField]
    private Text _errorDescriptionText;

    public void SetPanel(string errorTitle, string errorDescription)
    {
        _okeyButton.SetActive(true);
        _repeatButton.gameObject.SetActive(false);
        _closeButton.SetActive(false);


        _errorTitleText.text = XLocalization.Get(errorTitle);
        _errorDescriptionText.text = XLocalization.Get(errorDescription);
    }

    public void SetPanel(string errorTitle, string errorDescription, string productID)
    {
        _okeyButton.SetActive(false);
        _repeatButton.gameObject.SetActive(true);
        _closeButton.SetActive(true);


        _errorTitleText.text = XLocalization.Get(errorTitle);
        _errorDescriptionText.text = XLocalization.Get(errorDescription);

        // The retry button buys whichever product ID is passed in.
        _repeatButton.productId = productID;
    }

    /// <summary>
    /// The product argument is not read; any completed purchase that reaches this method closes the
    /// panel.
    /// </summary>
    public void OnCompletePurchased(Product product)
    {
        OnClose();
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {

    }
}
