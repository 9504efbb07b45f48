/*
 * Reads a shop category from JSON into a dictionary of products keyed by product id, choosing
 * ChestProduct or ShopProduct from the category's product_type, and writes the category back in
 * the same shape.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Chest;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A shop category and its products by id; a category whose "product_type" is "chest" holds
    /// ChestProducts.
    /// </summary>
    public class ShopCategory : JSONBasedClass
    {
        public string Id { get; private set; }
        private string ProductType { get; set; }
        public Dictionary<string, ShopProduct> Products { get; } = new Dictionary<string, ShopProduct>();

        /// <summary>
        /// Lowest Level first; OrderBy is stable, so products with equal levels keep the
        /// dictionary's enumeration order.
        /// </summary>
        public IEnumerable<ShopProduct> GetOrderedProducts() => Products.Values.OrderBy(product => product.Level);

        public override void Init(JSONObject json)
        {
            Id = json["id"];
            ProductType = json["product_type"];
            Products.Clear();
            foreach (var node in json["products"].AsArray ?? new JSONArray())
            {
                var product = ProductType == "chest" ? new ChestProduct(node.AsObject, this) : new ShopProduct(node.AsObject, this);
                // A later product with the same id replaces the earlier one.
                Products[product.ProductId] = product;
            }
        }

        public override JSONObject ToJSON()
        {
            var products = new JSONArray();
            // Written in dictionary order, not by Level.
            foreach (var product in Products.Values) products.Add(product.ToJSON());
            return new JSONObject {{"id", Id}, {"product_type", ProductType}, {"products", products}};
        }
    }
}
