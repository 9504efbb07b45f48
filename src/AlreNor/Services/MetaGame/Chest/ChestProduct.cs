/*
 * Extends a shop product with chest data: its drop tables from "probabilities" and an activation
 * time. Both are read after the base fields and written after the base JSON. It also decides
 * whether the player may add another chest, by comparing the application's configured slot count
 * with the number of chests the player already owns.
 */
using Newtonsoft.Json.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.Request;
using RSG;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestProduct : ShopProduct
    {
        public ChestProduct() : base() { }
        public ChestProduct(JSONObject json, ShopCategory category) : base(json, category) { }

        public List<ChestElement> ChestElements { get; private set; }
        public int ActivationTime { get; private set; }

        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);
            ChestElements = json["probabilities"].AsArray.ConvertIntoList<ChestElement>();
            ActivationTime = json["activationTime"];
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("probabilities", ChestElements.ConvertIntoJSONArray());
            json.Add("activationTime", ActivationTime);
            return json;
        }

        public override IPromise<bool> CheckAuthorizedToAddQuantity()
        {
            return ApplicationController.GetSelectedApplication().Then(app =>
            {
                return ShopController.GetMineCategory("chests").Then(chests =>
                {
                    // A chest is allowed only when a slot is free. With nbSlots at 4, three owned
                    // chests resolve true, and four or more resolve false after logging a warning.
                    if ((int)app.ModulesConfig["chests"]["nbSlots"] > chests.Count)
                    {
                        return true;

                    }
                    
                    UnityEngine.Debug.LogWarning(new System.Exception("Your slots are full"));
                    return false;
                });
            });
        }
    }
}
