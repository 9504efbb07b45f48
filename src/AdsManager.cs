using System.Collections.Generic;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.IAP;
using RSG;
using UnityEngine;

/// <summary>
/// Starts the ad network and the store, plays rewarded ads and sells the no-ads product; the
/// purchase is kept in the data cache under noAdsKey.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public const string NoAdsProductId = "com.alrenor.dashvalley.noads";

    [HideInInspector] public bool hasNoAds;
    protected readonly string noAdsKey = "noAds";

    protected virtual void Awake()
    {
        AdsCenter.Init();
        IAPManager.Init(new List<string> { NoAdsProductId });
    }

    public IPromise<bool> StartRewarded()
    {
        return AdsCenter.Instance.ShowRewarded();
    }

    protected IPromise<bool> buyNoAds()
    {
        return IAPManager.Instance.Buy(NoAdsProductId).Then(productId => SetNoAds());
    }

    protected IPromise<bool> RestorePurchases()
    {
        return IAPManager.Instance.RestorePurchases().Then(productIds => productIds.Contains(NoAdsProductId) && SetNoAds());
    }

    private bool SetNoAds()
    {
        hasNoAds = true;
        DataCache.CacheValue(noAdsKey, true);
        return true;
    }
}
