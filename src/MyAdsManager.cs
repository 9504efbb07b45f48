/*
 * Loads the cached no-ads flag, and wraps the base purchase and restore promises with a global
 * loading overlay and error logging.
 */
using System;
using AlreNor.Services.DevTools.Cache;
using UnityEngine;
using Random = UnityEngine.Random;
public class MyAdsManager : AdsManager
{
  public void Init()
  {
    // Falls back to false when the key is not cached.
    hasNoAds = (bool) DataCache.GetValue(noAdsKey, false, false);
  }
  public void BuyNoAdsNoPromise()
  {
    MyUIController.Instance.DispGlobalLoading();
    buyNoAds()
      .Then(delegate (bool resolved)
      {
      })
      .Catch(Debug.LogError)
      .Finally(delegate
      {
        // Finally runs after success or failure, so the overlay is hidden whichever way the
        // promise settles.
        MyUIController.Instance.HideGlobalLoading();
        
      });
  }

  public void RestorePurchasesNoPromise()
  {
    MyUIController.Instance.DispGlobalLoading();
    RestorePurchases()
      .Then(delegate (bool resolved)
      {
        Debug.Log("resolved " + resolved);
      })
      .Catch(Debug.LogError)
      .Finally(delegate
      {
        MyUIController.Instance.HideGlobalLoading();
        
      });
  }
}
