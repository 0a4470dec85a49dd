// Stand-in for the Heyzap ads SDK (video and incentivized ads); a plain stand-in, not the SDK.
// No ad server here: no ad is available unless a test calls MakeAvailable(tag). Showing an
// available ad uses it up and gives the listener the states a real showing gives.
using System;
using System.Collections.Generic;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void start(string publisherId, int options) { }
	}

	// One kind of ad: its listener, the tags ready to show, and the tags shown so far.
	public class HZAdKind
	{
		public Action<string, string> listener;
		public HashSet<string> available = new HashSet<string>();
		public List<string> shown = new List<string>();
		string[] showStates;

		public HZAdKind(params string[] states) { showStates = states; }

		// Test hook: a new scene starts with no listener, no ad ready and none shown.
		public void Reset()
		{
			listener = null;
			available.Clear();
			shown.Clear();
		}

		public void fetch(string tag) { listener?.Invoke(available.Contains(tag) ? "available" : "fetch_failed", tag); }

		public void show(string tag)
		{
			if (!available.Remove(tag))
			{
				listener?.Invoke("failed", tag);
				return;
			}
			shown.Add(tag);
			foreach (string state in showStates) listener?.Invoke(state, tag);
		}
	}

	public static class HZVideoAd
	{
		public static HZAdKind Ads = new HZAdKind("show", "audio_starting", "audio_finished", "hide");

		public static void setDisplayListener(Action<string, string> listener) { Ads.listener = listener; }
		public static void fetch(string tag) { Ads.fetch(tag); }
		public static bool isAvailable(string tag) { return Ads.available.Contains(tag); }
		public static void show(string tag) { Ads.show(tag); }
		// Test hooks: make an ad ready to show; the tags shown, in order.
		public static void MakeAvailable(string tag) { Ads.available.Add(tag); }
		public static List<string> Shown { get { return Ads.shown; } }
	}

	public static class HZIncentivizedAd
	{
		public static HZAdKind Ads = new HZAdKind("show", "audio_starting", "audio_finished", "hide", "incentivized_result_complete");

		public static void setDisplayListener(Action<string, string> listener) { Ads.listener = listener; }
		public static void fetch(string tag) { Ads.fetch(tag); }
		public static bool isAvailable(string tag) { return Ads.available.Contains(tag); }
		public static void show(string tag) { Ads.show(tag); }
		// Test hooks: make an ad ready to show; the tags shown, in order.
		public static void MakeAvailable(string tag) { Ads.available.Add(tag); }
		public static List<string> Shown { get { return Ads.shown; } }
	}
}
