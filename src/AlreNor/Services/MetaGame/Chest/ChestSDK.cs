/*
 * Thin static helpers over ShopSDK that read the "chests" shop category and return promises of
 * ChestProduct.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Chest
{
    internal class ChestSDK
    {
        internal static IPromise<List<ChestProduct>> GetChests(bool isAdmin = false)
        {
            // Every product in the category is explicitly cast to ChestProduct, so any product of
            // another type throws when the promise resolves.
            return ShopSDK.GetCategory("chests", isAdmin, null, null).Then(category => category.GetOrderedProducts().Select(e => (ChestProduct)e).ToList());
        }
        
        internal static IPromise<ChestProduct> GetChest(string productId, bool isAdmin = false)
        {
            return ShopSDK.GetProduct<ChestProduct>("chests", productId, isAdmin);
        }
    }
}
