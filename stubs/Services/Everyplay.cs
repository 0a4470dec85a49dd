// Stand-in for the Everyplay screen-recording service; a plain stand-in, not the service.
// This machine records nothing: unsupported until a test calls SetSupported(true). Unsupported,
// StartRecording and StopRecording do nothing and raise no events.
using System;
using System.Collections.Generic;

public static class Everyplay
{
	public static event Action<bool> ReadyForRecording;
	public static event Action RecordingStarted;
	public static event Action RecordingStopped;

	public static bool IsRecording;
	public static bool HasRecording;
	public static int Plays, Shows;
	public static Dictionary<string, object> Metadata = new Dictionary<string, object>();
	static bool supported;

	// Test hook: a new scene starts with no listeners, nothing recorded and recording unsupported.
	public static void Reset()
	{
		ReadyForRecording = null;
		RecordingStarted = RecordingStopped = null;
		IsRecording = HasRecording = supported = false;
		Plays = Shows = 0;
		Metadata.Clear();
	}

	// Test hook: the device reports whether it can record, as the service does once it is ready.
	public static void SetSupported(bool value)
	{
		supported = value;
		ReadyForRecording?.Invoke(value);
	}

	public static bool IsSupported() { return supported; }
	public static bool IsRecordingSupported() { return supported; }
	public static void SetMetadata(string key, object value) { Metadata[key] = value; }
	public static void Show() { Shows++; }

	public static void PlayLastRecording()
	{
		if (HasRecording) Plays++;
	}

	public static void StartRecording()
	{
		if (!supported || IsRecording) return;
		IsRecording = true;
		Metadata.Clear();
		RecordingStarted?.Invoke();
	}

	public static void StopRecording()
	{
		if (!IsRecording) return;
		IsRecording = false;
		HasRecording = true;
		RecordingStopped?.Invoke();
	}
}
