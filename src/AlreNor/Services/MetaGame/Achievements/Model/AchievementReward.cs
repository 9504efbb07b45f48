/*
 * Holds a list of shop products together with a user profile, and converts both to and from one
 * JSON object under the keys "products" and "profile".
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    public class AchievementReward : JSONBasedClass
    {
        public AchievementReward()
        {
            
        }

        /// <summary>
        /// Wraps the single product in a one-element list and hands off to the list constructor.
        /// </summary>
        public AchievementReward(ShopProduct product, SelfUser user) : this(new List<ShopProduct>{product}, user)
        {
            
        }
        
        public AchievementReward(List<ShopProduct> products, SelfUser user)
        {
            Products = products;
            User = user;
        }

        public List<ShopProduct> Products { get; private set; }
        
        public SelfUser User { get; private set; }
        
        /// <summary>
        /// Replaces both properties with values read from the JSON.
        /// </summary>
        public override void Init(JSONObject json)
        {
            Products = json["products"].AsArray.ConvertIntoList<ShopProduct>();
            User = json["profile"].AsObject.ConvertInto<SelfUser>(null);
        }
        
        /// <summary>
        /// Products must already be set, either by a constructor that takes products or by Init;
        /// the parameterless constructor leaves it null, and the foreach below would then throw.
        /// </summary>
        public override JSONObject ToJSON()
        {
            var jProducts = new JSONArray();
            foreach (var product in Products)
            {
                jProducts.Add(product);
            }

            return new JSONObject {{"products", jProducts}, {"profile", User}};
        }
    }
}
