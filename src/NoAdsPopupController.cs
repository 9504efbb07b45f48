/*
 * Decides whether to offer the no-ads purchase: it stops if ads are already removed or the stage
 * controller has not yet been found, hides itself when the stage check fails, and otherwise needs
 * the IAP manager and localized product info before showing the price, activating and firing the
 * "suggestNoAds" event.
 */
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.ExternalServices.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NoAdsPopupController : MonoBehaviour
{
    [SerializeField] private MyAdsManager _myAdsManager;
    [SerializeField] private TextMeshProUGUI _textPrice;
    private bool _previousDecade;
    private MyStageController _myStageController;

    public void DispPopup()
    {
        if (_myAdsManager.hasNoAds)
        {
            return;
        }
        if (_myStageController == null)
        {
            _myStageController = GameObject.Find("StageController").GetComponent<MyStageController>();
            // The first call only caches the controller and returns, so the popup can appear only
            // from a later call.
            return;
        }

        if (!_myStageController.IsTryStageModulo(10,15))
        {
            gameObject.SetActive(false);
            return;
        }
        
        if (IAPManager.Instance == null)
        {
            return;
        }
        
        var infos = IAPManager.Instance.GetLocalizedInfos(AdsManager.NoAdsProductId);
        if (infos == null)
        {
            return;
        }

        // The explicit cast means this entry must hold a string, or the call throws.
        _textPrice.SetText( (string) infos["localizedPriceString"]);
        gameObject.SetActive(true);
        EventDispatcher.Trigger("suggestNoAds", true);
    }
}
