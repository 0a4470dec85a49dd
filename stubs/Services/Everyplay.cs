// Stand-in for the Everyplay screen-recording service; a plain stand-in, not the service.
// It acts as a device that records: a listener of ReadyForRecording hears on the next frame that
// recording is supported, the service records between StartRecording and StopRecording (printed;
// nothing is captured), and plays or shows the last recording. A test may make it unsupported.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	// The service reports whether it can record once it is ready, after the listener subscribes.
	public static event Action<bool> ReadyForRecording
	{
		add { StubEngine.Later(() => value(Supported)); }
		remove { }
	}
	public static event Action RecordingStarted;
	public static event Action RecordingStopped;

	public static bool IsRecording;
	public static bool HasRecording;
	public static int Plays, Shows;
	public static Dictionary<string, object> Metadata = new Dictionary<string, object>();
	// Test hook: false makes this a device that can't record (set after the scene is built, before
	// its first frame).
	public static bool Supported;

	// Test hook: a new scene starts with no listeners, nothing recorded and recording supported.
	public static void Reset()
	{
		RecordingStarted = RecordingStopped = null;
		IsRecording = HasRecording = false;
		Supported = true;
		Plays = Shows = 0;
		Metadata.Clear();
	}

	public static bool IsSupported() { return Supported; }
	public static bool IsRecordingSupported() { return Supported; }
	public static void SetMetadata(string key, object value) { Metadata[key] = value; }

	public static void Show()
	{
		Debug.Log("[recording] replays shown");
		Shows++;
	}

	public static void PlayLastRecording()
	{
		if (!HasRecording) return;
		Debug.Log("[recording] last recording played");
		Plays++;
	}

	public static void StartRecording()
	{
		if (!Supported || IsRecording) return;
		Debug.Log("[recording] started");
		IsRecording = true;
		Metadata.Clear();
		RecordingStarted?.Invoke();
	}

	public static void StopRecording()
	{
		if (!IsRecording) return;
		Debug.Log("[recording] stopped");
		IsRecording = false;
		HasRecording = true;
		RecordingStopped?.Invoke();
	}
}
