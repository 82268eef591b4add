/*
 * Runs the purchase window: it maps product IDs to gold amounts, reacts to the window opening and
 * closing, and turns store purchase results into rewards or error panels. OnEnable rebuilds the
 * gold map, fires OnStartManager and may close the window at once when offline.
 * OnCompletePurchased and OnFailPurchase push purchase results onto static stacks, and Update pops
 * them one per frame after a short delay, completions first. Handling a result updates GameData,
 * saves, shows a message and fires OnEndPurchase. OnDisable fires OnEndManager, so listeners get a
 * matching end event for the start event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class InAppsManager : MonoBehaviour
{
    public static Action OnStartManager;
    public static Action OnEndManager;
    public static Action<int> OnEndPurchase;

    [SerializeField] private GameObject _purchaseCompletePanelPrefab;
    [SerializeField] private GameObject _errorPurchasePanelPrefab;
    [SerializeField] private GameObject _starterPacksPanel;
    [SerializeField] private GameObject _dificitGoldBuyPanel;
    [SerializeField] private Button _starterPackButton;
    [SerializeField] private Sprite[] _sprites;
    /// <summary>
    /// Filled in the inspector; OnEnable copies it into _goldsForProductID, and a duplicate product
    /// ID makes that copy throw.
    /// </summary>
    [SerializeField] private GoldForPurchaseReward[] _goldForPurchaseRewards = new GoldForPurchaseReward[0];
    private Dictionary<string, int> _goldsForProductID = new Dictionary<string, int>();
    
    /// <summary>
    /// Gold the player lacks. When it is above zero, opening the window does not count toward the
    /// session open count, gold purchases log a deficit event, and a completed purchase closes the
    /// window.
    /// </summary>
    public static int difficitGold = 0;
    public static bool showDificitGoldMessage = false;

    public static bool workWithoutInternet = false;

    [SerializeField] private string _internetErrorTitleLocKey = "internet not found";
    [SerializeField] private string _internetErrorDescriptionLocKey = "please, check you internet";
    
    [SerializeField] private string _purchaseErrorTitleLocKey = "purchase error title";
    [SerializeField] private string _purchaseErrorDescriptionLocKey = "purchase error description";

    /// <summary>
    /// Counts the openings in this session made without a deficit; the first such opening clicks
    /// the starter pack button for the player.
    /// </summary>
    private static int _timesInAppsOpenedPerSession = 0;

    [Serializable]
    public struct GoldForPurchaseReward
    {
        [SerializeField]
        public string productID;
        [SerializeField]
        public int goldReward;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an ID that is missing from the inspector list.
    /// </summary>
    public int GetGoldByProductID(string id)
    {
        return _goldsForProductID[id];
    }

    /// <summary>
    /// Returns the product with the smallest gold amount that still covers goldCount, or the empty
    /// string if none does. Example: with entries of 1000 and 5000, a count of 1200 skips the 1000
    /// entry and returns the 5000 product; a count of 6000 returns empty.
    /// </summary>
    public string GetProductIDByGold(int goldCount)
    {
        KeyValuePair<string, int> keyValuePair = new KeyValuePair<string, int>(string.Empty, 0);
        foreach (KeyValuePair<string, int> productID in _goldsForProductID)
        {
            if (productID.Value < goldCount) continue;
            if (keyValuePair.Key == string.Empty)
            {
                keyValuePair = productID;
                continue;
            }
            if (keyValuePair.Value > productID.Value) keyValuePair = productID;
        }

        return keyValuePair.Key;
    }
    public static InAppsManager Instance;
    /// <summary>
    /// Instance points at the most recently awakened manager.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        _goldsForProductID = new Dictionary<string, int>();
        foreach (var goldForPurchaseReward in _goldForPurchaseRewards)
        {
            _goldsForProductID.Add(goldForPurchaseReward.productID, goldForPurchaseReward.goldReward);
        }

        // Fired before the internet check, so the close in that branch is still matched by
        // OnEndManager from OnDisable.
        OnStartManager?.Invoke();


        // workWithoutInternet lets a window opened by InAppsGoldChecker.SpawnIapWindow skip this
        // check.
        if (Application.internetReachability == NetworkReachability.NotReachable && !workWithoutInternet)
        {
            MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description-v2"));
            OnCloseInAppPanel();
            return;
        }

        if(difficitGold == 0)
        
            _timesInAppsOpenedPerSession++;
        
        
        // Any completed non-consumable purchase hides the starter pack button; otherwise the
        // button is clicked automatically, but only on the first counted opening.
        if(GameData.GetGameData().ComplitedNonConcumeblePurchases.Any())
        {
            _starterPackButton.gameObject.SetActive(false);
        }
        else if(_timesInAppsOpenedPerSession == 1)
        {
            
            _starterPackButton.onClick.Invoke();
        }
        
        // The deficit offer appears only when some product covers the missing gold.
        if(difficitGold > 0 && showDificitGoldMessage && GetProductIDByGold(difficitGold) != string.Empty)
            _dificitGoldBuyPanel.SetActive(true);
    }

    /// <summary>
    /// Unscaled time before which queued results wait. Every push sets it 0.1 s ahead, so a burst
    /// of results is held until 0.1 s after the last one.
    /// </summary>
    private static float _timeToChecResults = 0f;

    /// <summary>
    /// Static, so results outlive any single manager instance; as stacks, they hand out the newest
    /// result first.
    /// </summary>
    static  Stack<Product> _completedPurchases = new Stack<Product>();
    static  Stack<FailedPurchase> _failedPurchases = new Stack<FailedPurchase>();

    struct FailedPurchase 
    {
        private Product _product;
        private PurchaseFailureReason _purchaseFailureReason;

        public FailedPurchase(Product product, PurchaseFailureReason purchaseFailureReason)
        {
            _product = product;
            _purchaseFailureReason = purchaseFailureReason;
        }

        public Product product { get => _product; }
        public PurchaseFailureReason purchaseFailureReason { get => _purchaseFailureReason;  }
        
    }

    /// <summary>
    /// Handles at most one result per frame, and a failure only when no completion is waiting.
    /// </summary>
    private void Update()
    {
        if(Time.unscaledTime > _timeToChecResults)
        {
            if (_completedPurchases.Count > 0)
            {
                OnCompletePurchasedDelayed(_completedPurchases.Pop());
            }
            else if(_failedPurchases.Count > 0)
            {
                OnFailPurchaseDelayed(_failedPurchases.Pop());
            }
        }
    }

    public void OnCompletePurchased(Product product)
    {
        // Only queues the product; Update handles it at least 0.1 s later.
        _timeToChecResults = Time.unscaledTime + 0.1f;
        _completedPurchases.Push(product);
    }

    private void OnCompletePurchasedDelayed(Product product )
    {
        // Starter packs are recorded as non-consumable and hide the starter pack UI. Gold products
        // add their mapped amount. The strength pack raises MaxSterngth by 10 and grants no gold.
        // Sprite indices run from 0 to 6, so _sprites needs at least seven entries.
        if (product != null)
        {
            Sprite sprite = null;
            int goldRewardValue = 0;
            switch (product.definition.id)
            {
                case "com.lornemex.gg.start.pack.low":
                    GameData.GetGameData().AddComplitedNonConsameblePurchase(product.definition.id);
                    _starterPackButton.gameObject.SetActive(false);
                    _starterPacksPanel.SetActive(false);
                    sprite = _sprites[5];
                    MediatorUnityAnalytics.SendEvent("Purchase_InApp_StarterPackLow", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "com.lornemex.gg.start.pack.medium":
                    GameData.GetGameData().AddComplitedNonConsameblePurchase(product.definition.id);
                    _starterPackButton.gameObject.SetActive(false);
                    _starterPacksPanel.SetActive(false);
                    sprite = _sprites[6];
                    MediatorUnityAnalytics.SendEvent("Purchase_InApp_StarterPackMedium", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "gold1000":
                    goldRewardValue += GetGoldByProductID(product.definition.id);
                    sprite = _sprites[0];
                    // While a deficit is set, every gold product logs the same deficit event name
                    // instead of its own.
                    MediatorUnityAnalytics.SendEvent(difficitGold > 0 ? "Dificit_" : "Purchase_InApp_gold1000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "gold5000":
                    goldRewardValue += GetGoldByProductID(product.definition.id);
                    sprite = _sprites[1];
                    MediatorUnityAnalytics.SendEvent(difficitGold > 0 ? "Dificit_" : "Purchase_InApp_gold5000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "gold10000":
                    goldRewardValue += GetGoldByProductID(product.definition.id);
                    sprite = _sprites[2];
                    MediatorUnityAnalytics.SendEvent(difficitGold > 0 ? "Dificit_" : "Purchase_InApp_gold10000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "gold20000":
                    goldRewardValue += GetGoldByProductID(product.definition.id);
                    sprite = _sprites[3];
                    MediatorUnityAnalytics.SendEvent(difficitGold > 0 ? "Dificit_" : "Purchase_InApp_gold20000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "gold30000":
                    goldRewardValue += GetGoldByProductID(product.definition.id);
                    sprite = _sprites[4];
                    MediatorUnityAnalytics.SendEvent(difficitGold > 0 ? "Dificit_" : "Purchase_InApp_gold30000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                case "strenght.pack":
                    GameData.GetGameData().MainCharacter.MaxSterngth += 10f;
                    break;
                default:
                    Debug.Log("Uncorrect product.definition.id");
                    break;
            }

            // Adds zero for products that give no gold, and saves even then so starter pack and
            // strength changes persist.
            GameData.GetGameData().CurrentGold += goldRewardValue;
            
            GameData.GetGameData().Save();

            
            // Gold purchases show the amount; others show the store's localized product title,
            // with a null sprite for the strength pack or an unknown ID.
            if(goldRewardValue > 0)
            {
                MessagesManager.ShowReward(sprite, goldRewardValue.ToString(), false);
            }
            else
            {
                MessagesManager.ShowReward(sprite, product.metadata.localizedTitle, false);
            }
            
            OnEndPurchase?.Invoke(goldRewardValue);

            // Deficit purchases and windows opened by SpawnIapWindow close after one purchase.
            if (difficitGold > 0 || workWithoutInternet)
                OnCloseInAppPanel();
        }
    }

    public void OnFailPurchase(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        _timeToChecResults = Time.unscaledTime + 0.1f;
        _failedPurchases.Push(new FailedPurchase(product, purchaseFailureReason));
    }

    private void OnFailPurchaseDelayed( FailedPurchase failedProduct)
    {
        var product = failedProduct.product;
        var purchaseFailureReason = failedProduct.purchaseFailureReason;

        // The error panel is parented to the window's Canvas, so closing the window removes the
        // panel too.
        var obj = Instantiate(_errorPurchasePanelPrefab, GetComponentInParent<Canvas>().transform);

        // User cancellation and a pending purchase close the panel at once. A declined payment
        // shows the purchase error text along with the product ID, and the other listed reasons
        // show the internet error text. A reason not listed leaves the panel as it was
        // instantiated.
        switch (purchaseFailureReason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                obj.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                obj.GetComponent<InAppsErrorPanel>().OnClose();
                break;
            case PurchaseFailureReason.ProductUnavailable:
                obj.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                break;
            case PurchaseFailureReason.SignatureInvalid:
                obj.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                break;
            case PurchaseFailureReason.UserCancelled:
                obj.GetComponent<InAppsErrorPanel>().OnClose();
                break;
            case PurchaseFailureReason.PaymentDeclined:
                obj.GetComponent<InAppsErrorPanel>().SetPanel(_purchaseErrorTitleLocKey, _purchaseErrorDescriptionLocKey, product.definition.id);
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                obj.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                break;
            case PurchaseFailureReason.Unknown:
                obj.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                break;
        }

        // Listeners get zero gold for every failure.
        OnEndPurchase?.Invoke(0);
    }

    public void OnCloseInAppPanel()
    {
        // Destroying the parent Canvas disables this component, which runs OnDisable and fires
        // OnEndManager.
        MediatorUnityAnalytics.SendEvent("InApp_Window_Close", AnalyticEventOnBtnUp.dictionryForAnalityc);
        workWithoutInternet = false;
        Destroy(GetComponentInParent<Canvas>().gameObject);
    }

    void OnDisable()
    {
        // Reset so the deficit offer shows only when it is set again before the next opening.
        showDificitGoldMessage = false;
        OnEndManager?.Invoke();
    }
}
