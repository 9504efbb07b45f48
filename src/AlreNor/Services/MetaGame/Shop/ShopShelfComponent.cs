using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// Base of a shelf of shop slots: Init makes one copy of ProductPrefab under this object per
    /// product of GetProducts and inits its ShopProductComponent with that product.
    /// </summary>
    public abstract class ShopShelfComponent : MonoBehaviour
    {
        public GameObject ProductPrefab;

        protected abstract IPromise<List<ShopProduct>> GetProducts();

        public IPromise Init()
        {
            return GetProducts().Then(products =>
            {
                foreach (var product in products)
                    Instantiate(ProductPrefab, transform).GetComponent<ShopProductComponent>().Init(product);
            });
        }
    }
}
