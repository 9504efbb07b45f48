using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A product of a shop category. Its catalogue fields come from JSON; Quantity and Activated
    /// are read from the player's inventory kept by ShopController.
    /// </summary>
    public class ShopProduct : JSONBasedClass
    {
        public static class LEVELS
        {
            public const int LEGENDARY = 3;
        }

        public ShopProduct() { }

        public ShopProduct(JSONObject json, ShopCategory category) => Init(json, category);

        public string ProductId { get; private set; }
        public string Name { get; private set; }
        public string CategoryId { get; private set; }
        public int Level { get; private set; }
        private string Icon { get; set; }
        public bool Starting { get; private set; }

        public int Quantity => ShopController.GetRef(CategoryId, ProductId)?.Quantity ?? 0;
        public bool IsOwned => Quantity > 0;
        public bool Activated => ShopController.GetRef(CategoryId, ProductId)?.Activated ?? false;

        public override void Init(JSONObject json) => Init(json, null);

        public virtual void Init(JSONObject json, ShopCategory category)
        {
            ProductId = json["id"];
            Name = json["name"];
            CategoryId = category != null ? category.Id : (string)json["category_id"];
            Level = json["level"].AsInt;
            Icon = json["icon"];
            Starting = json["starting"].AsBool;
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject
            {
                {"id", ProductId}, {"name", Name}, {"category_id", CategoryId}, {"level", Level}, {"icon", Icon},
                {"starting", Starting}
            };
        }

        /// <summary>
        /// Whether the player may receive one more of this product; always true here, subclasses
        /// add their limits.
        /// </summary>
        public virtual IPromise<bool> CheckAuthorizedToAddQuantity() => Promise<bool>.Resolved(true);

        public IPromise<Sprite> GetIcon() => Media.GetSprite(Icon);

        /// <summary>
        /// The achievement thresholds whose prize is this product, by default only those not
        /// claimed yet.
        /// </summary>
        public IPromise<List<AchievementThreshold>> GetAchievementThresholds(bool notClaimedOnly = true)
        {
            return AchievementsController.GetCatalogue().Then(catalogue => catalogue.Achievements.Values
                .SelectMany(achievement => achievement.Thresholds)
                .Where(t => t.Prize.ProductId == ProductId && t.Prize.CategoryId == CategoryId && !(notClaimedOnly && t.Claimed))
                .ToList());
        }

        public IPromise<AchievementThreshold> GetAchievementThreshold()
        {
            return GetAchievementThresholds(false).Then(thresholds =>
                thresholds.FirstOrDefault() ?? throw new Exception("No achievement gives " + ProductId));
        }
    }
}
