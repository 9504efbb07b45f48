/*
 * A chest the player owns, with ownership and activation state layered over the chest product
 * data. Init reads the base chest first, then the ownership and activation ids, the activated flag
 * and its timestamp. ToJSON appends those four fields to the base output.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Chest
{
    public class UserChest : ChestProduct
    {
        public string UserCategoryProductOwnerShipId { get; private set; }
        public string UserCategoryActivatedId { get; private set; }
        public bool IsActivated { get; private set; }
        public double ActivatedAt { get; private set; }
        public List<ShopProductRef> Products { get; private set; }

        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);
            UserCategoryProductOwnerShipId = json["user_category_product_ownership_id"];
            UserCategoryActivatedId = json["user_category_activated_id"];
            IsActivated = json["activated"];
            ActivatedAt = json["activatedAt"];
            // Products stays null when the "products" key is absent, so readers need to check it
            // before use.
            if (json.Has("products"))
            {
                Products = json["products"].AsArray.ConvertIntoList<ShopProductRef>();
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("user_category_product_ownership_id", UserCategoryProductOwnerShipId);
            json.Add("user_category_activated_id", UserCategoryActivatedId);
            json.Add("activated", IsActivated);
            json.Add("activatedAt", ActivatedAt);
            return json;
        }
    }
}
