// Stand-in for the app store's in-app purchases: every purchase answers unpaid unless a test's own call makes it pay.
using System;
using System.Collections.Generic;

namespace Services
{
    public static class StoreService
    {
        public const string UNPAID_ERROR = "Payment not completed";

        private static readonly Dictionary<string, string> _prices = new Dictionary<string, string>();
        private static readonly HashSet<string> _consumables = new HashSet<string>();
        private static readonly HashSet<string> _payNext = new HashSet<string>();
        private static readonly List<string> _bought = new List<string>();

        /// <summary>Host: a product of the store's catalog, with its price as the store shows it.</summary>
        public static void SetProduct(string productID, string price, bool consumable)
        {
            _prices[productID] = price;
            if (consumable) _consumables.Add(productID); else _consumables.Remove(productID);
        }

        /// <summary>The catalog price, or empty for a product the store does not sell.</summary>
        public static string GetPrice(string productID)
        {
            string price;
            return productID != null && _prices.TryGetValue(productID, out price) ? price : string.Empty;
        }

        /// <summary>Tests: the next purchase of the product is paid.</summary>
        public static void SetPaid(string productID) { _payNext.Add(productID); }

        /// <summary>Tests: forgets payments and purchases (the catalog stays).</summary>
        public static void Reset()
        {
            _payNext.Clear();
            _bought.Clear();
        }

        /// <summary>Calls back (paid, error): unpaid with an error text unless a test made this purchase pay.</summary>
        public static void Buy(string productID, Action<bool, string> callback)
        {
            bool paid = productID != null && _prices.ContainsKey(productID) && _payNext.Remove(productID);
            UnityEngine.Debug.Log("[StoreService]: buy " + productID + (paid ? " paid" : ": " + UNPAID_ERROR));
            if (paid && !_consumables.Contains(productID) && !_bought.Contains(productID)) _bought.Add(productID);
            callback(paid, paid ? string.Empty : UNPAID_ERROR);
        }

        /// <summary>Calls back with the kept (not consumable) products paid for so far.</summary>
        public static void Restore(Action<string[]> callback)
        {
            UnityEngine.Debug.Log("[StoreService]: restore " + _bought.Count + " product(s)");
            callback(_bought.ToArray());
        }
    }
}
