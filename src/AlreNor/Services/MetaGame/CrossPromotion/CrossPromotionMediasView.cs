/*
 * Shows one cross-promotion ad in the UI, either as a video on a render texture or as a downloaded
 * image, with the game title and a store link. On Start it uses the controller's cached promotion
 * if one exists for its type; otherwise it waits for a fresh Init. After displaying, it starts
 * another Init without waiting, so the cache holds a new promotion for the next view.
 */
using AlreNor.Services.DevTools.Logger;
using AlreNor.Tools.NET;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static UnityEngine.Debug;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionMediasView : MonoBehaviour
    {
        public CROSSPROMOTION_TYPE crossPromotionType;

        public RenderTexture renderTexture;
        public RawImage videoContainerRawImage;
        public Image image;
        public Text gameTitle;

        private string crossPromoUrl;
        private string adType;

        /// <summary>
        /// Stays true until the video starts playing or the sprite is assigned.
        /// </summary>
        public bool IsLoading { get; private set; } = true;

        void Start()
        {
            // Init cross promotion.
            videoContainerRawImage.enabled = false;
            image.enabled = false;
            adType = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;
            // A fetch is needed when there are no cached promotions, none for this format, or, for
            // a video format, no prepared player.
            if (CrossPromotionController.promotions == null
                || (CrossPromotionController.promotions.ContainsKey(adType) == false)
                || (CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].isVideo == true 
                && (CrossPromotionController.crossPromotionVideoPlayer == null || CrossPromotionController.crossPromotionVideoPlayer.ContainsKey(adType) == false)))
            {
                Log("need to init");
                CrossPromotionController.Init(crossPromotionType).Then(() => { DisplayUIAndInitComingAds(); });
                return;
            }
            else
            {
                Log("was already init");
                DisplayUIAndInitComingAds();
            }
        }

        void DisplayUIAndInitComingAds()
        {
            DisplayUI();
            CrossPromotionController.Init(crossPromotionType);
        }

        void DisplayUI()
        {
            // Get a cross promotion.
            TrackImpression();
            gameTitle.text = CrossPromotionController.promotions[adType].Name;
            // crossPromoUrl stays null until this runs, so GoToStore depends on DisplayUI having
            // been called first.
            crossPromoUrl = CrossPromotionController.promotions[adType].Links.GetURL();
            if (CrossPromotionController.promotions[adType].IsVideo)
            {
                videoContainerRawImage.enabled = true;
                CrossPromotionController.crossPromotionVideoPlayer[adType].targetTexture = renderTexture;
                CrossPromotionController.crossPromotionVideoPlayer[adType].Play();
                IsLoading = false;
            }
            else
            {
                image.enabled = true;
                CrossPromotionController.promotions[adType].PromotionMedia.GetSprite().Then((sprite) => {
                    image.sprite = sprite;
                    IsLoading = false;
                });
            }
        }

        public void GoToStore()
        {
            Application.OpenURL(crossPromoUrl);
        }

        public void TrackImpression()
        {
            // Sends a GET to the impression link of the cached promotion each time the UI is
            // displayed; the response is not awaited.
            WebRequest.GetRequest(CrossPromotionController.promotions[adType].ImpressionTrackingLinks.GetURL());
        }

    }
}
