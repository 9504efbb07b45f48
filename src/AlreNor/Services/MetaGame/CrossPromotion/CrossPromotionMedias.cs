/*
 * Describes the media of one promotion: its URL and pixel size, read from the JSON entry keyed by
 * the ad format name. ToJSON nests them back under the same key. GetSprite downloads the image on
 * first use and caches it on the instance, so later calls resolve at once.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionMedias : JSONBasedClass
    {
        private Sprite sprite;
        string typeKey;

        public CrossPromotionMedias() { }
        public CrossPromotionMedias(JSONObject json, string adsType)
        {
            typeKey = adsType;
            Init(json);
        }

        public string URL { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public override void Init(JSONObject json)
        {
            // typeKey is set only by the two-argument constructor, which sets it before calling
            // Init. The media object is then looked up under that format name.
            JSONObject promoMedia = json[typeKey].AsObject;
            URL = promoMedia["url"].AsString;
            Width = promoMedia["width"].AsInt;
            Height = promoMedia["height"].AsInt;

        }
        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            JSONObject promoMedia = new JSONObject();
            promoMedia.Add("url", URL);
            promoMedia.Add("width", Width);
            promoMedia.Add("height", Height);
            json.Add(typeKey, promoMedia);
            return json;
        }
        public IPromise<Sprite> GetSprite()
        {
            if (sprite != null)
            {
                return Promise<Sprite>.Resolved(sprite);
            }
            return Media.GetSprite(URL).Then(sprite =>
            {
                this.sprite = sprite;
                return sprite;
            });
        }
    }
}
