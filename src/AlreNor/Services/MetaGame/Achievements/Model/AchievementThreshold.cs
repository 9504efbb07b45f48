/*
 * Builds one achievement threshold from JSON: its value, description and a reference to its prize
 * product; the constructor leaves Prize and Claimed at null and false, and only code in this
 * assembly can set them.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// A value of an achievement that, once reached and claimed, gives its prize product.
    /// </summary>
    public class AchievementThreshold
    {
        public AchievementThreshold(Achievement achievement, JSONObject json)
        {
            Achievement = achievement;
            Value = json["value"].AsInt;
            Description = json["description"];
            PrizeRef = new ShopProductRef();
            PrizeRef.Init(json["prize"].AsObject);
        }

        public Achievement Achievement { get; }
        public int Value { get; }
        public string Description { get; }
        internal ShopProductRef PrizeRef { get; }
        /// <summary>
        /// ShopProduct.GetAchievementThresholds reads Prize.ProductId for every threshold, so Prize
        /// must be assigned before that call runs.
        /// </summary>
        public ShopProduct Prize { get; internal set; }
        public bool Claimed { get; internal set; }
    }
}
