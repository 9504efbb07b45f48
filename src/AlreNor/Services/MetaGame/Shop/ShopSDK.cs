/*
 * Keeps one promise per category id, so callers asking at the same time share a single load and
 * all get the same ShopCategory and product objects. GetProduct looks a product up in that
 * category and checks its type.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// Loads shop categories through the DataLoader (cache, then StreamingAssets shop/&lt;id&gt;.json,
    /// then the server) once per run, so every caller gets the same objects.
    /// </summary>
    public static class ShopSDK
    {
        public const string CACHE_KEY_PREFIX = "SHOP_CATEGORY_";
        private static readonly Dictionary<string, IPromise<ShopCategory>> _categories = new Dictionary<string, IPromise<ShopCategory>>();

        public static IPromise<ShopCategory> GetCategory(string categoryId, bool isAdmin = false,
            JSONObject parameters = null, string pathInStreamingAssets = null)
        {
            // A cached or still pending promise is returned as it is, so the isAdmin, parameters
            // and path of later calls are ignored.
            if (_categories.TryGetValue(categoryId, out var loaded)) return loaded;
            // Example: id "skins" uses cache key SHOP_CATEGORY_skins, file shop/skins.json and
            // parameters {"category_id": "skins"}, unless other parameters or another path are
            // given.
            var promise = DataLoader.GetOne<ShopCategory>("shop/category", "category",
                    parameters ?? new JSONObject {{"category_id", categoryId}}, CACHE_KEY_PREFIX + categoryId, true,
                    pathInStreamingAssets ?? "shop/" + categoryId + ".json", isAdmin)
                .Then(category => category ?? throw new Exception("Shop category " + categoryId + " not found"));
            _categories[categoryId] = promise;
            // A failed load is removed from the dictionary, so the next call retries.
            promise.Catch(err => { _categories.Remove(categoryId); });
            return promise;
        }

        public static IPromise<T> GetProduct<T>(string categoryId, string productId, bool isAdmin = false) where T : ShopProduct
        {
            // A product whose type is not T counts as not found.
            return GetCategory(categoryId, isAdmin).Then(category =>
                category.Products.TryGetValue(productId, out var product) && product is T found
                    ? found
                    : throw new Exception("Product " + productId + " not found in " + categoryId));
        }
    }
}
