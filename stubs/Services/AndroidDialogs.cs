// Stand-in for the Android native plugin's dialogs and share intent; a plain stand-in: no
// device, so each is printed (Debug.Log) and the last message, the open rate pop-up (until one of
// its buttons is pressed: Answer) and the last share are kept in static fields.
using System;
using UnityEngine;

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AndroidMessage
{
	public static AndroidMessage Last;
	public string title;

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("[dialog] " + title + ": " + message);
		return Last = new AndroidMessage { title = title };
	}
}

public class AndroidRateUsPopUp
{
	public static AndroidRateUsPopUp Last;
	public event Action<AndroidDialogResult> OnComplete;

	public static AndroidRateUsPopUp Create(string title, string message, string url)
	{
		Debug.Log("[rate dialog] " + title + ": " + message);
		return Last = new AndroidRateUsPopUp();
	}

	// The player presses a button of the pop-up, which closes it.
	public void Answer(AndroidDialogResult result)
	{
		if (Last == this) Last = null;
		OnComplete?.Invoke(result);
	}
}

public static class AndroidSocialGate
{
	// Test hooks: the last share.
	public static string LastCaption, LastMessage;
	public static Texture2D LastImage;

	// Test hook: a new scene starts with no dialog or share shown.
	public static void Reset()
	{
		AndroidMessage.Last = null;
		AndroidRateUsPopUp.Last = null;
		LastCaption = LastMessage = null;
		LastImage = null;
	}

	public static void StartShareIntent(string caption, string message, Texture2D image, string package)
	{
		Debug.Log("[share] " + caption + ": " + message);
		LastCaption = caption;
		LastMessage = message;
		LastImage = image;
	}
}
