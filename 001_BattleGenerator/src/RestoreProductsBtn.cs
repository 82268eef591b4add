/*
 * Shows a restore button only on the platforms and stores that InAppsGoldChecker.RestoreProducts
 * handles, and starts that restore when the pointer is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

public class RestoreProductsBtn : MonoBehaviour, IPointerUpHandler
{


    private void OnEnable()
    {
        // These branches mirror the platform checks in RestoreProducts; any other platform
        // deactivates the button each time it is enabled.
        if (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            return;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer ||
          Application.platform == RuntimePlatform.OSXPlayer ||
          Application.platform == RuntimePlatform.tvOS)
        {
            return;
        }
        else if (Application.platform == RuntimePlatform.Android &&
          StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
        {
            return;
        }
        else if (Application.platform == RuntimePlatform.Android &&
          StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
        {
            return;
        }else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Does nothing if no InAppsGoldChecker has run Start.
        InAppsGoldChecker.RestoreAllProducts();
    }

}
