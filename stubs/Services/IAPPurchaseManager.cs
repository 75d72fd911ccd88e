// Stand-in for the maker's billing wrapper TALDAVIO.IAPPurchaseManager over the app stores (no store
// on this machine). No store means no localized prices: GetProductCost gives the caller's fallback.
// A purchase is unpaid (the failure callback runs) unless a test's own call to MarkPaid paid for
// that product; a paid purchase gives a new receipt, which the game server stand-in accepts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TALDAVIO
{
    public class IAPPurchaseManager : Singleton<IAPPurchaseManager>
    {
        static readonly List<string> s_Paid = new List<string>();
        static readonly HashSet<string> s_Receipts = new HashSet<string>();

        static IAPPurchaseManager()
        {
            EngineHost.Resetting += () =>
            {
                s_Paid.Clear();
                s_Receipts.Clear();
            };
        }

        List<string> m_Products = new List<string>();

        /// <summary>For tests only: pays for one purchase of the product.</summary>
        public static void MarkPaid(string productId)
        {
            s_Paid.Add(productId);
        }

        /// <summary>Whether this billing stand-in issued the receipt.</summary>
        public static bool Issued(string receipt)
        {
            return receipt != null && s_Receipts.Contains(receipt);
        }

        public void Init(List<string> products)
        {
            m_Products = new List<string>(products);
        }

        public string GetProductCost(string productId, string fallback)
        {
            return fallback;
        }

        public double GetProductCostNumber(string productId)
        {
            return 0;
        }

        public string GetCurrencyCode(string productId)
        {
            return string.Empty;
        }

        public void PurchaseProduct(string productId, Action<string> onSuccess, Action<string> onFailed)
        {
            if (!m_Products.Contains(productId) || !s_Paid.Remove(productId))
            {
                Debug.Log("IAPPurchaseManager: purchase of " + productId + " not paid");
                onFailed?.Invoke(productId);
                return;
            }

            string receipt = "{\"Store\":\"GooglePlay\",\"ProductID\":\"" + productId + "\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\"}";
            s_Receipts.Add(receipt);
            onSuccess?.Invoke(receipt);
        }

        public void RestorePurchases()
        {
            // No store account here, so there is nothing to restore.
            Debug.Log("IAPPurchaseManager: no purchases to restore");
        }
    }
}
