// Stand-in for the iOS native plugin's StoreKit billing and native pop-ups; a plain stand-in.
// The game compiles against these but never subscribes them: nothing is bought, no product
// loads; showMessage shows nothing.
using System;
using System.Collections.Generic;

public static class ISN_Singleton<T> where T : new()
{
	public static T Instance = new T();
}

public class ISN_Error
{
	public int code;
	public string description;
}

public class ISN_Result
{
	public bool IsSucceeded;
	public ISN_Error error;
}

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSStoreKitResponse
{
	public string productIdentifier;
	public InAppPurchaseState state;
	public ISN_Error error;
}

public class IOSInAppPurchaseManager
{
	public Action<ISN_Result> OnStoreKitInitComplete;
	public List<string> products = new List<string>();
}

public enum IOSDialogResult { RATED, DECLINED }

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message) { }
}
