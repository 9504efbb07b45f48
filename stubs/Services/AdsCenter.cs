// Stand-in for the ad network: rewarded ads that are always watched to the end.
using System.Collections;
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class AdsCenter : MonoBehaviour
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
            var go = new GameObject("[AdsCenter]");
            DontDestroyOnLoad(go);
            Instance = go.AddComponent<AdsCenter>();
            Instance.IsRewardedReady = true;
            Debug.Log("[Ads] initialised");
        }

        /// <summary>Shows a rewarded ad; resolves true once it was watched, a frame later.</summary>
        public IPromise<bool> ShowRewarded()
        {
            var watched = new Promise<bool>();
            StartCoroutine(Show(watched));
            return watched;
        }

        private IEnumerator Show(Promise<bool> watched)
        {
            yield return null;
            RewardedShown++;
            Debug.Log("[Ads] rewarded ad " + RewardedShown + " watched");
            watched.Resolve(true);
        }
    }
}
