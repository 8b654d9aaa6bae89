// Stand-in for the app store's billing service (not rebuilt): it takes the product list and each
// purchase or restore request and writes them to the log. It answers unpaid: a purchase fails and a
// restore brings nothing back. Only a test's own call to CompletePurchase completes a purchase.
using System;
using UnityEngine;

public static class StoreBilling
{
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseFailedEvent;

	public static bool IsBillingSupported() { return true; }

	public static void RequestProducts(string[] productIdentifiers)
	{
		Engine.Out.WriteLine("[Store] RequestProducts " + string.Join(",", productIdentifiers));
	}

	public static void Purchase(string productIdentifier)
	{
		Engine.Out.WriteLine("[Store] Purchase " + productIdentifier + ": not paid");
		if (purchaseFailedEvent != null) purchaseFailedEvent(productIdentifier, "not paid");
	}

	public static void RestoreCompletedTransactions()
	{
		Engine.Out.WriteLine("[Store] RestoreCompletedTransactions: nothing to restore");
	}

	/// <summary>A test's own call: the store completes a purchase.</summary>
	public static void CompletePurchase(string productIdentifier)
	{
		Engine.Out.WriteLine("[Store] Purchase " + productIdentifier + ": completed");
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(productIdentifier);
	}
}
