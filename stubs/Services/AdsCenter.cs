// Stand-in for the ad network: rewarded ads that are always watched to the end.
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class AdsCenter
    {
        /// <summary>Null until <see cref="Init"/>.</summary>
        public static AdsCenter Instance { get; private set; }

        /// <summary>Rewarded ads shown so far.</summary>
        public int RewardedShown { get; private set; }

        /// <summary>A rewarded ad is loaded as soon as the network is started.</summary>
        public bool IsRewardedReady { get; private set; }

        /// <summary>Starts the ad network once.</summary>
        public static void Init()
        {
            if (Instance != null) return;
            Instance = new AdsCenter { IsRewardedReady = true };
            Debug.Log("[Ads] initialised");
        }

        /// <summary>Shows a rewarded ad; resolves true when it was watched.</summary>
        public IPromise<bool> ShowRewarded()
        {
            RewardedShown++;
            Debug.Log("[Ads] rewarded ad " + RewardedShown + " watched");
            return Promise<bool>.Resolved(true);
        }
    }
}
