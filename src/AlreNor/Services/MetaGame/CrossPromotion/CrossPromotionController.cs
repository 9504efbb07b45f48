/*
 * Fetches cross-promotion ads from the server and keeps them in static caches that the views
 * share. Each ad type maps to a format name and a video flag. GetPromotion posts that format and a
 * platform, builds a model from the response and stores it by format name. Init fetches several
 * types in parallel. For video formats it then creates a muted, looping VideoPlayer on a
 * persistent object and prepares it, so a view can play it at once. Views read both caches by
 * format name after Init resolves.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Logger;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.NET;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using static UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public static class CrossPromotionController
    {
        /// <summary>
        /// Holds the last fetched model for each format name. It is created lazily on the first
        /// request and overwritten by each later fetch of that format.
        /// </summary>
        public static Dictionary<string, CrossPromotionModel> promotions;
        /// <summary>
        /// Holds the prepared player for each video format name; non-video formats never get an
        /// entry.
        /// </summary>
        public static Dictionary<string, VideoPlayer> crossPromotionVideoPlayer = new Dictionary<string, VideoPlayer>();
        /// <summary>
        /// Maps each ad type to the format name the server expects and to whether its media is a
        /// video. The indexer throws for a type without an entry here, so every type a caller uses
        /// must be listed.
        /// </summary>
        public static Dictionary<CROSSPROMOTION_TYPE, CrossPromotionFormat> crossPromotionAdsTypes = new Dictionary<CROSSPROMOTION_TYPE, CrossPromotionFormat>()
        {
            {CROSSPROMOTION_TYPE.POPUP, new CrossPromotionFormat("popup",false) },
            {CROSSPROMOTION_TYPE.HUB_FEATURE, new CrossPromotionFormat("hub_feature",false) },
            {CROSSPROMOTION_TYPE.VIDEO_405_435, new CrossPromotionFormat("video_405_435",true) },
            {CROSSPROMOTION_TYPE.VIDEO_810_870,new CrossPromotionFormat("video_810_870",true) },

        };

        /// <summary>
        /// Holds all video players. It is created once, on the first Init that resolves, and kept
        /// across scene loads.
        /// </summary>
        private static GameObject videoPull;


        public static IPromise Init(CROSSPROMOTION_TYPE crossPromotionType)
        {
            return Init(new List<CROSSPROMOTION_TYPE> { crossPromotionType });
        }

        public static IPromise Init(List<CROSSPROMOTION_TYPE> crossPromotionTypes)
        {
            List<IPromise<CrossPromotionModel>> promises = new List<IPromise<CrossPromotionModel>>();
            foreach (CROSSPROMOTION_TYPE type in crossPromotionTypes)
            {
                promises.Add(GetPromotion(type));
            }

            // All waits for every fetch, so one failed request rejects the whole Init and no
            // player is created for any type.
            return Promise<CrossPromotionModel>.All(promises).Then(crossPromotionData => {
                if (videoPull == null)
                {
                    videoPull = new GameObject("VideoPull");
                    Object.DontDestroyOnLoad(videoPull);
                }

                foreach (CrossPromotionModel crtpromo in crossPromotionData)
                {
                    if (crtpromo.IsVideo == false)
                    {
                        continue;
                    }

                    // Each video promotion gets a new player component on the shared object. Its
                    // dictionary key is replaced, so views use the latest player.
                    VideoPlayer crt_advertVideoStream = videoPull.AddComponent<VideoPlayer>();
                    crt_advertVideoStream.source = VideoSource.Url;
                    crt_advertVideoStream.url = crtpromo.PromotionMedia.URL;
                    crt_advertVideoStream.isLooping = true;
                    crt_advertVideoStream.playOnAwake = false;
                    crt_advertVideoStream.aspectRatio = VideoAspectRatio.Stretch;
                    crt_advertVideoStream.audioOutputMode = VideoAudioOutputMode.Direct;
                    crt_advertVideoStream.SetDirectAudioMute(0, true);
                    // Stop comes before Prepare, as it drops what was prepared. Prepare starts
                    // buffering the URL ahead of time; playback waits until a view calls Play.
                    crt_advertVideoStream.Stop();
                    crt_advertVideoStream.Prepare();

                    if (crossPromotionVideoPlayer.ContainsKey(crtpromo.AdsType))
                    {
                        crossPromotionVideoPlayer[crtpromo.AdsType] = crt_advertVideoStream;
                    }
                    else
                    {
                        crossPromotionVideoPlayer.Add(crtpromo.AdsType, crt_advertVideoStream);
                    }
                }

                return Promise.Resolved();
            });
        }


        public static IPromise<CrossPromotionModel> GetPromotion(CROSSPROMOTION_TYPE type, string targetDevice = null)
        {
            // Throws if the type has no entry in the format table.
            string adsType = crossPromotionAdsTypes[type].adsType;
            bool isVideo = crossPromotionAdsTypes[type].isVideo;

            return GetPromotion(adsType, isVideo, targetDevice);
        }

        private static IPromise<CrossPromotionModel> GetPromotion(string adsType, bool isVideo, string targetDevice)
        {
            if (promotions == null)
            {
                promotions = new Dictionary<string, CrossPromotionModel>();
            }

            // Rejects instead of posting when the format has no name.
            if (adsType == null)
            {
                return Promise<CrossPromotionModel>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "Ads Type is not registered in SDK."));
            }

            JSONObject body = new JSONObject();
            body.Add("format", adsType);
            // Without a target device, the request asks for the android platform.
            if (targetDevice != null)
            {
                body.Add("platform", targetDevice);
            }
            else
            {
                body.Add("platform", "android");
            }
            
            return RequestHandler.Post("/public/cross_promotion/get", body).Then(response => {
                CrossPromotionModel promo = new CrossPromotionModel(isVideo, adsType);
                // The model is built from the "application" object of the response data and tagged
                // with the format and video flag of the request.
                JSONObject promoContainer = response.Data["application"].AsObject;
                promo.Init(promoContainer);
                if (promotions.ContainsKey(adsType))
                {
                    promotions[adsType] = promo;
                }
                else
                {
                    promotions.Add(adsType, promo);
                }
                return promo;
            });
        }

    }

    public class CrossPromotionFormat
    {
        public CrossPromotionFormat(string adsType, bool isVideo = false)
        {
            this.adsType = adsType;
            this.isVideo = isVideo;
        }
        public string adsType { get; private set; }
        public bool isVideo { get; private set; }
    }
}
