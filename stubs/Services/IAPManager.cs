// Stand-in for store billing: nothing is ever paid unless a test marks a product paid.
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.IAP
{
    public class IAPManager
    {
        private static HashSet<string> _paid;

        private List<string> _products;

        /// <summary>Null until <see cref="Init"/>.</summary>
        public static IAPManager Instance { get; private set; }

        /// <summary>The store's localized price of a product (by the last part of its id), null when it does not sell it.</summary>
        private static string PriceOf(string productId) => productId.Substring(productId.LastIndexOf('.') + 1) switch
        {
            "noads" => "$2.99",
            _ => null,
        };

        /// <summary>Connects to the store with the products the game sells; those the store lacks are left out.</summary>
        public static void Init(IEnumerable<string> productIds)
        {
            Instance = new IAPManager { _products = productIds.Where(id => PriceOf(id) != null).ToList() };
        }

        /// <summary>Only a test calls this: the next purchase or restore of that product finds it paid.</summary>
        public static void MarkPaid(string productId) => (_paid ??= new HashSet<string>()).Add(productId);

        private static bool IsPaid(string productId) => _paid != null && _paid.Contains(productId);

        /// <summary>The store's text for a product, or null when the store does not sell it.</summary>
        public Dictionary<string, object> GetLocalizedInfos(string productId)
        {
            if (!_products.Contains(productId)) return null;
            return new Dictionary<string, object> { { "localizedPriceString", PriceOf(productId) } };
        }

        /// <summary>Resolves the product id once paid; rejects when the store does not sell it or it was not paid.</summary>
        public IPromise<string> Buy(string productId)
        {
            Debug.Log("[IAP] buy " + productId);
            if (!_products.Contains(productId))
                return Promise<string>.Rejected(new InvalidOperationException("Unknown product " + productId));
            if (!IsPaid(productId))
                return Promise<string>.Rejected(new InvalidOperationException("Purchase of " + productId + " was not paid"));
            return Promise<string>.Resolved(productId);
        }

        /// <summary>Resolves the ids of the paid products (none unless marked paid).</summary>
        public IPromise<List<string>> RestorePurchases() =>
            Promise<List<string>>.Resolved(_products.Where(IsPaid).ToList());
    }
}
