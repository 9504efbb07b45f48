/*
 * Keeps a list of legendary-level skin products with no quantity and, each time the object is
 * enabled, shows one of them at random on a child button, or hides itself if the list is empty.
 * Init fills the list asynchronously from the "skin" shop category and listens for "newSkinUnlock"
 * events to remove matching entries. Because the fetch is asynchronous, an OnEnable that runs
 * before it completes sees an empty list and deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.MetaGame.Shop;


public class RandomPremiumSkinButtonInitiator : MonoBehaviour
{
    [HideInInspector]
    public List<ShopProduct> PremiumSkinShopProducts = new List<ShopProduct>();

    private readonly int _rewardedSkinLvl = ShopProduct.LEVELS.LEGENDARY;

    private GetPremiumSkinButton _getPremiumSkinButton;

    private readonly ListenerRef _listenerRef = new ListenerRef();

    public void Init()
    {
        _getPremiumSkinButton = gameObject.GetComponentInChildren<GetPremiumSkinButton>();

        EventDispatcher.Listen<ShopProduct>(_listenerRef, "newSkinUnlock", skin =>
        {
            // Entries are matched by name and category id rather than by reference.
            if (skin.Level != _rewardedSkinLvl) return;

            for (int i = 0; i < PremiumSkinShopProducts.Count; i++)
            {
                var product = PremiumSkinShopProducts[i];
                if (product.Name != skin.Name) continue;
                if (product.CategoryId != skin.CategoryId) continue;

                PremiumSkinShopProducts.RemoveAt(i); 
            }
        });

        ShopController.GetCategory("skin").Then((category) =>
        {
            foreach (ShopProduct skin in category.Products.Values)
            {
                if (skin.Level != _rewardedSkinLvl) continue;
                // Only products whose quantity is zero or less are offered.
                if (skin.Quantity > 0) continue;
                
                PremiumSkinShopProducts.Add(skin);
            }
        }).Catch((err) =>
        {
            Debug.LogError("GetCategory error : " + err);
        });
    }

    private void OnEnable()
    {
        if (PremiumSkinShopProducts.Count <= 0)
        {
            // Deactivating from inside OnEnable leaves the object hidden until something
            // reactivates it.
            gameObject.SetActive(false);
            return;
        }
        
        // With int arguments the upper bound is exclusive, so a count of 3 yields index 0, 1 or 2.
        var skinShopProduct = PremiumSkinShopProducts[Random.Range(0, PremiumSkinShopProducts.Count)];
        
        _getPremiumSkinButton.SetFromShopProduct(skinShopProduct);
    }
}
