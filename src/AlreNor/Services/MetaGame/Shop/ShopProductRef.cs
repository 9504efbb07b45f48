using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// Points at a product of a category, with a quantity and an activation state (an entry of
    /// the player's inventory).
    /// </summary>
    public class ShopProductRef : JSONBasedClass
    {
        public string CategoryId { get; private set; }
        public string ProductId { get; private set; }
        public int Quantity { get; internal set; }
        public bool Activated { get; internal set; }

        public ShopProductRef() { }

        public ShopProductRef(ShopProduct product)
        {
            CategoryId = product.CategoryId;
            ProductId = product.ProductId;
        }

        public override void Init(JSONObject json)
        {
            CategoryId = json["category_id"];
            ProductId = json["product_id"];
            Quantity = json["quantity"].AsInt;
            Activated = json["activated"].AsBool;
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject
                {{"category_id", CategoryId}, {"product_id", ProductId}, {"quantity", Quantity}, {"activated", Activated}};
        }
    }
}
