using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// One promoted application for one format: its name, store link, impression-tracking link and
    /// the media of that format (read from "medias"[format]).
    /// </summary>
    public class CrossPromotionModel : JSONBasedClass
    {
        public CrossPromotionModel(bool isVideo, string adsType)
        {
            IsVideo = isVideo;
            AdsType = adsType;
        }

        public bool IsVideo { get; private set; }
        public string AdsType { get; private set; }
        public string Name { get; private set; }
        public CrossPromotionMedias PromotionMedia { get; private set; }
        public CrossPromotionLinks Links { get; private set; }
        public CrossPromotionLinks ImpressionTrackingLinks { get; private set; }

        public override void Init(JSONObject json)
        {
            base.Init(json);
            Name = json["name"];
            Links = new CrossPromotionLinks(json["links"].AsObject);
            ImpressionTrackingLinks = new CrossPromotionLinks(json["impression_tracking_links"].AsObject);
            PromotionMedia = new CrossPromotionMedias(json["medias"].AsObject, AdsType);
        }
    }
}
