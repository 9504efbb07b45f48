using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// The shop's categories by id.
    /// </summary>
    public class ShopCatalogue
    {
        public Dictionary<string, ShopCategory> Categories { get; } = new Dictionary<string, ShopCategory>();
    }
}
