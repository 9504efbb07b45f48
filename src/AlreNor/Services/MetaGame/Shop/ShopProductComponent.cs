using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// Base of a shop slot showing one product. The engine does not call the constructor, so
    /// instances get their product through Init.
    /// </summary>
    public abstract class ShopProductComponent : MonoBehaviour
    {
        public ShopProductComponent(ShopProduct product) => Product = product;

        public ShopProduct Product { get; private set; }

        public virtual void Init(ShopProduct product) => Product = product;
    }
}
