/*
 * Offers an in-app gold pack that matches the player's current gold shortfall. Each time the panel
 * is enabled, it asks InAppsManager for the product ID that matches InAppsManager.difficitGold. It
 * then fills the localized description with the shortfall, the pack's gold amount and the store's
 * localized price, and points the attached IAPButton at that product. If any piece needed for the
 * text or the purchase is missing, the panel hides itself. Clicks on the buy button send an
 * analytics event named after the product.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BuyDificitGoldPanel : MonoBehaviour
{
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Button _buyBtn;

    /// <summary>
    /// Set in OnEnable before InitDescription reads it; OnClick later switches on the same value.
    /// </summary>
    private String idProduct;

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("CheckUpdateProduct", 0.1f, 0.1f);
        // Start runs once, after the first OnEnable, so the click listener is added once per
        // component rather than on every enable.
        _buyBtn.onClick.AddListener(OnClick);
    }

    private void OnEnable()
    {
        idProduct = InAppsManager.Instance.GetProductIDByGold(InAppsManager.difficitGold);
        InitDescription();
    }

    void Update()
    {

    }

    void CheckUpdateProduct()
    {
    }

    private void InitDescription()
    {
        // A missing reference, an empty product ID, or a product without metadata or price text
        // deactivates the panel rather than showing a partial offer. The store product is looked
        // up again by the same ID for each of these checks.
        if (_description == null 
            || _buyBtn == null 
            || _buyBtn.GetComponent<IAPButton>() == null
            || InAppsManager.Instance == null 
            || IAPButton.IAPButtonStoreManager.Instance == null
            || idProduct == string.Empty 
            || IAPButton.IAPButtonStoreManager.Instance.GetProduct(idProduct) == null 
            || IAPButton.IAPButtonStoreManager.Instance.GetProduct(idProduct).metadata == null
            || IAPButton.IAPButtonStoreManager.Instance.GetProduct(idProduct).metadata.localizedPriceString == null)
        {
            gameObject.SetActive(false);
            return;
        }

        _description.text = XLocalization.Get("dificitGoldDescription");
        // The localized template holds the placeholders <dificit>, <gold> and <price>, and each
        // Replace call fills one of them in.
        _description.text = _description.text.Replace("<dificit>", "" + InAppsManager.difficitGold + "");

        Product buyProduct = IAPButton.IAPButtonStoreManager.Instance.GetProduct(idProduct);
        
        _description.text = _description.text.Replace("<gold>", "" + InAppsManager.Instance.GetGoldByProductID(idProduct) + "");
        _description.text = _description.text.Replace("<price>", "" + buyProduct.metadata.localizedPriceString + "");

        IAPButton iAPButton = _buyBtn.GetComponent<IAPButton>();

        iAPButton.productId = idProduct;
        // Turning the component off and on again after changing productId makes any enable-time
        // handling in the IAPButton run again with the new ID.
        iAPButton.enabled = false;
        iAPButton.enabled = true;

        // FindObjectsOfType returns only active objects, so buttons with the same ID on inactive
        // panels are left as they are.
        IAPButton[] iaps = FindObjectsOfType<IAPButton>();

        //Отключем повторяющиеся ID, проверка: IDApps - / - IDApps
        foreach (IAPButton iap in iaps)
        {
            if (iap.productId == iAPButton.productId && iap != iAPButton)
                iap.enabled = false;
        }

    }

    private void OnClick()
    {
        // Only these five product IDs send an event; any other ID sends nothing.
        switch (idProduct)
        {
            case "gold1000":
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold1000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case "gold5000":
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold5000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case "gold10000":
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold10000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case "gold20000":
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold20000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case "gold30000":
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold30000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
        }
    }
}
