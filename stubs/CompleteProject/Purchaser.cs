// Stand-in for the billing service: it answers unpaid. Only a test's own call can report no-ads as
// owned.
using System;
using UnityEngine;

namespace CompleteProject
{
    public class Purchaser
    {
        public static Purchaser Instance { get; } = new Purchaser();

        internal bool noAdsOwnedForTest;

        public bool IsInitialized()
        {
            return true;
        }

        public bool IsNoAdsBought()
        {
            return noAdsOwnedForTest;
        }

        public void BuyNonConsumable(Action onAnswer)
        {
            Debug.Log("Billing: no-ads purchase asked, not paid");
            if (onAnswer != null)
            {
                onAnswer();
            }
        }

        public void RestorePurchases(Action onAnswer)
        {
            Debug.Log("Billing: restore asked, nothing to restore");
            if (onAnswer != null)
            {
                onAnswer();
            }
        }
    }
}
