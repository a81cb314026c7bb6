// Stand-in for the Everyplay screen recorder: nothing is captured. Initialize reports ready
// (Stubs.Settings.RecorderReady); a recording starts only when ready and supported
// (Stubs.Settings.RecordingSupported); stopping it leaves a new session folder
// temporaryCachePath/sessions/<n>/ with an empty screen-0.mp4, where the recorder keeps its video.
using System.IO;
using UnityEngine;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);
	public delegate void RecordingStartedDelegate();

	public static event ReadyForRecordingDelegate ReadyForRecording;
	public static event RecordingStartedDelegate RecordingStarted;

	static bool mReady;
	static bool mRecording;

	public static void Initialize()
	{
		mReady = Stubs.Settings.RecorderReady;
		Debug.Log("Everyplay: initialized, ready for recording: " + mReady);
		if (ReadyForRecording != null) ReadyForRecording(mReady);
	}

	public static bool IsRecordingSupported()
	{
		return Stubs.Settings.RecordingSupported;
	}

	public static void StartRecording()
	{
		if (!mReady || !IsRecordingSupported())
		{
			Debug.Log("Everyplay: not ready, recording not started");
			return;
		}
		mRecording = true;
		Debug.Log("Everyplay: recording started");
		if (RecordingStarted != null) RecordingStarted();
	}

	public static void StopRecording()
	{
		if (!mRecording) return;
		mRecording = false;
		string sessions = Path.Combine(Application.temporaryCachePath, "sessions");
		int n = 1;
		while (Directory.Exists(Path.Combine(sessions, n.ToString()))) ++n;
		string folder = Path.Combine(sessions, n.ToString());
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, "screen-0.mp4"), new byte[0]);
		Debug.Log("Everyplay: recording stopped, session " + folder);
	}

	public static void SetMetadata(string key, object value)
	{
		Debug.Log("Everyplay: metadata " + key + " = " + value);
	}

	public static void ShowSharingModal()
	{
		Debug.Log("Everyplay: sharing modal shown");
	}
}
