// Stand-in for the Heyzap ads SDK (video and incentivized ads); a plain stand-in, not the SDK.
// It acts as a network that has ads: a fetch makes the tag's ad available on the next frame (the
// listener hears "available"), showing it gives the listener the states a real showing gives and
// uses it up. A test may take every ad away (Ads.available.Clear()) to reach the no-ad branches.
using System;
using System.Collections.Generic;
using UnityEngine;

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
		string name;
		string[] showStates;

		public HZAdKind(string name, params string[] states)
		{
			this.name = name;
			showStates = states;
		}

		// Test hook: a new scene starts with no listener, no ad ready and none shown.
		public void Reset()
		{
			listener = null;
			available.Clear();
			shown.Clear();
		}

		public void fetch(string tag)
		{
			StubEngine.Later(() =>
			{
				available.Add(tag);
				listener?.Invoke("available", tag);
			});
		}

		public void show(string tag)
		{
			if (!available.Remove(tag))
			{
				listener?.Invoke("failed", tag);
				return;
			}
			Debug.Log("[ad] " + name + " shown: " + tag);
			shown.Add(tag);
			foreach (string state in showStates) listener?.Invoke(state, tag);
		}
	}

	public static class HZVideoAd
	{
		public static HZAdKind Ads = new HZAdKind("video ad", "show", "audio_starting", "audio_finished", "hide");

		public static void setDisplayListener(Action<string, string> listener) { Ads.listener = listener; }
		public static void fetch(string tag) { Ads.fetch(tag); }
		public static bool isAvailable(string tag) { return Ads.available.Contains(tag); }
		public static void show(string tag) { Ads.show(tag); }
		// Test hook: the tags shown, in order.
		public static List<string> Shown { get { return Ads.shown; } }
	}

	public static class HZIncentivizedAd
	{
		public static HZAdKind Ads = new HZAdKind("rewarded ad", "show", "audio_starting", "audio_finished", "hide", "incentivized_result_complete");

		public static void setDisplayListener(Action<string, string> listener) { Ads.listener = listener; }
		public static void fetch(string tag) { Ads.fetch(tag); }
		public static bool isAvailable(string tag) { return Ads.available.Contains(tag); }
		public static void show(string tag) { Ads.show(tag); }
	}
}
