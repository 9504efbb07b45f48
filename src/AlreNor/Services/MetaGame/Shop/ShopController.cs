using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// The shop facade: categories from ShopSDK, and the player's inventory (owned quantity and
    /// activation of each product, one activated product per category) kept in the DataCache.
    /// </summary>
    public static class ShopController
    {
        private const string INVENTORY_KEY = "SHOP_INVENTORY";
        private static List<ShopProductRef> _inventory;

        private static List<ShopProductRef> Inventory =>
            _inventory ?? (_inventory = DataCache.GetList<ShopProductRef>(INVENTORY_KEY) ?? new List<ShopProductRef>());

        /// <summary>
        /// Loads every category listed in shop/catalogue.json; a category the player owns nothing
        /// of (first run) gets its starting products, owned and activated.
        /// </summary>
        public static IPromise<ShopCatalogue> LoadStartingInventory()
        {
            return DataLoader.GetJSONArray("shop/catalogue", "categories", null, null, true, "shop/catalogue.json")
                .Then(ids => Promise<ShopCategory>.All(ids.Children.Select(id => GetCategory(id.Value))))
                .Then(categories =>
                {
                    var catalogue = new ShopCatalogue();
                    foreach (var category in categories)
                    {
                        catalogue.Categories[category.Id] = category;
                        if (Inventory.Any(r => r.CategoryId == category.Id)) continue;
                        foreach (var product in category.Products.Values.Where(p => p.Starting))
                        {
                            var productRef = GetOrAddRef(product);
                            productRef.Quantity++;
                            productRef.Activated = true;
                        }
                    }
                    Save();
                    return catalogue;
                });
        }

        public static IPromise<ShopCategory> GetCategory(string categoryId) => ShopSDK.GetCategory(categoryId, false, null, null);

        /// <summary>
        /// The activated product of the category, or the product defaultProductId when none is.
        /// </summary>
        public static IPromise<ShopProduct> GetCategoryActivated(string categoryId, string defaultProductId)
        {
            return GetCategory(categoryId).Then(category =>
                category.Products.Values.FirstOrDefault(p => p.Activated) ?? category.Products[defaultProductId]);
        }

        /// <summary>
        /// Activates an owned product and deactivates the others of its category; rejects when the
        /// product is not owned.
        /// </summary>
        public static IPromise<ShopProduct> ActivateProduct(ShopProduct product)
        {
            if (!product.IsOwned)
                return Promise<ShopProduct>.Rejected(new Exception("Product " + product.ProductId + " is not owned"));
            foreach (var productRef in Inventory.Where(r => r.CategoryId == product.CategoryId))
                productRef.Activated = productRef.ProductId == product.ProductId;
            Save();
            return Promise<ShopProduct>.Resolved(product);
        }

        /// <summary>
        /// The products of the category the player holds, each repeated by its quantity.
        /// </summary>
        public static IPromise<List<ShopProduct>> GetMineCategory(string categoryId)
        {
            return GetCategory(categoryId).Then(category =>
                category.GetOrderedProducts().SelectMany(p => Enumerable.Repeat(p, p.Quantity)).ToList());
        }

        /// <summary>
        /// Gives the player one more of the product, when its CheckAuthorizedToAddQuantity allows it.
        /// </summary>
        public static IPromise<ShopProduct> AddProduct(ShopProduct product)
        {
            return product.CheckAuthorizedToAddQuantity().Then(authorized =>
            {
                if (!authorized) throw new Exception("Cannot add more of " + product.ProductId);
                GetOrAddRef(product).Quantity++;
                Save();
                return product;
            });
        }

        internal static ShopProductRef GetRef(string categoryId, string productId) =>
            Inventory.FirstOrDefault(r => r.CategoryId == categoryId && r.ProductId == productId);

        private static ShopProductRef GetOrAddRef(ShopProduct product)
        {
            var productRef = GetRef(product.CategoryId, product.ProductId);
            if (productRef == null) Inventory.Add(productRef = new ShopProductRef(product));
            return productRef;
        }

        private static void Save() => DataCache.CacheList(INVENTORY_KEY, Inventory);
    }
}
