// Stand-in for the platform app store (Google Play billing, App Store) that sells the game's DLCs. It
// answers unpaid: a purchase is declined and a restore finds nothing, unless a test's own call to
// SetPaid has paid for the product on this store's account.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Store
{
    public static class AppStore
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>For tests only: the store's account has (or has not) paid for the product.</summary>
        public static void SetPaid(string productId, bool isPaid = true)
        {
            if (isPaid)
                paid.Add(productId);
            else
                paid.Remove(productId);
        }

        /// <summary>Buys the product: onPurchased gets the store's receipt, or onFailed the reason.</summary>
        public static void Purchase(string productId, Action<string> onPurchased, Action<string> onFailed)
        {
            if (paid.Contains(productId))
                onPurchased(Receipt(productId));
            else
                onFailed("Payment declined");
        }

        /// <summary>The receipts (by product id) of what this store's account has paid for.</summary>
        public static void Restore(Action<Dictionary<string, string>> onRestored)
        {
            onRestored(paid.ToDictionary(p => p, Receipt));
        }

        /// <summary>For the server stand-in: whether a receipt is one this store issued for a paid product.</summary>
        public static bool IsValidReceipt(string productId, string receipt)
        {
            return paid.Contains(productId) && receipt == Receipt(productId);
        }

        private static string Receipt(string productId)
        {
            return "store-receipt:" + productId;
        }
    }
}
