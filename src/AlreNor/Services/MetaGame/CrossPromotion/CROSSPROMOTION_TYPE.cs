namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// Placements of a promotion; CrossPromotionController.crossPromotionAdsTypes maps each to its backend format.
    /// </summary>
    public enum CROSSPROMOTION_TYPE
    {
        POPUP,
        HUB_FEATURE,
        VIDEO_405_435,
        VIDEO_810_870
    }
}
