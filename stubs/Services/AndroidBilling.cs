// Stand-in for the Android native plugin's in-app billing; a plain stand-in, not the store.
// Answers unpaid: setup succeeds, no product details come back (the store's list is not the
// game's), purchases fail and mark nothing purchased unless a test sets TestApprovePurchases.
// Each answer comes on the next frame, as the device's does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
	public const int OK = 0, USER_CANCELED = 1;
	public int response;
	public string message;
	public bool isSuccess { get { return response == OK; } }

	public BillingResult(int response, string message)
	{
		this.response = response;
		this.message = message;
	}
}

public class GoogleProductTemplate
{
	public string price;
	public string priceCurrencyCode;
}

public class AndroidInventory
{
	public HashSet<string> purchased = new HashSet<string>();

	public bool IsProductPurchased(string sku) { return purchased.Contains(sku); }

	public GoogleProductTemplate GetProductDetails(string sku) { return null; }
}

public class AndroidInAppPurchaseManager
{
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	// Test hook: whether purchases get paid.
	public static bool TestApprovePurchases;

	public AndroidInventory inventory = new AndroidInventory();

	// Test hook: a new scene starts with a fresh store: no listeners, nothing bought, unpaid.
	public static void Reset()
	{
		ActionBillingSetupFinished = ActionRetrieveProducsFinished = ActionProductPurchased = null;
		TestApprovePurchases = false;
		SA_Singleton<AndroidInAppPurchaseManager>.instance = new AndroidInAppPurchaseManager();
	}

	public void loadStore()
	{
		StubEngine.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult(BillingResult.OK, "Billing setup finished")));
	}

	public void retrieveProducDetails()
	{
		StubEngine.Later(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(BillingResult.OK, "Products retrieved: 0")));
	}

	public void purchase(string sku)
	{
		BillingResult result;
		if (!TestApprovePurchases)
			result = new BillingResult(BillingResult.USER_CANCELED, "Not paid: " + sku);
		else
		{
			inventory.purchased.Add(sku);
			result = new BillingResult(BillingResult.OK, "Purchased: " + sku);
		}
		StubEngine.Later(() => ActionProductPurchased?.Invoke(result));
	}
}
