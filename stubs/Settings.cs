// Stand-in settings: what the device, the stores and the services would answer, read once from
// environment variables (the README lists them) and changeable by the start and the tests.
using System;
using System.IO;

namespace Stubs
{
	public static class Settings
	{
		static string Env(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		static bool Flag(string name, bool fallback)
		{
			string value = Env(name, fallback ? "1" : "0").ToLowerInvariant();
			return value == "1" || value == "true" || value == "yes";
		}

		/// <summary>RuntimePlatform name that Application.platform answers (DRANEVIK_PLATFORM).</summary>
		public static string Platform = Env("DRANEVIK_PLATFORM", "Android");
		/// <summary>Build.VERSION.SDK_INT on Android (DRANEVIK_SDK_INT).</summary>
		public static int SdkInt = int.Parse(Env("DRANEVIK_SDK_INT", "23"));
		/// <summary>Root of everything the app writes: saved data, caches, device storage, cloud (DRANEVIK_DATA).</summary>
		public static string DataRoot = Path.GetFullPath(Env("DRANEVIK_DATA", "dranevik-data"));
		/// <summary>Application.persistentDataPath (PlayerPrefs and the account cache live here).</summary>
		public static string PersistentDataPath { get { return Path.Combine(DataRoot, "persistent"); } }
		/// <summary>Application.temporaryCachePath (recordings and recorder sessions).</summary>
		public static string TemporaryCachePath { get { return Path.Combine(DataRoot, "cache"); } }
		/// <summary>The device's external storage; the activity's folders lie below it (DRANEVIK_STORAGE).</summary>
		public static string StorageRoot = Env("DRANEVIK_STORAGE", null);
		/// <summary>Android permission ids granted at start, comma separated: 0 camera, 1 storage, 2 microphone (DRANEVIK_GRANTED).</summary>
		public static string Granted = Env("DRANEVIK_GRANTED", "");
		/// <summary>The app was opened from Facebook Messenger (DRANEVIK_FROM_MESSENGER).</summary>
		public static bool LaunchedFromMessenger = Flag("DRANEVIK_FROM_MESSENGER", false);
		/// <summary>Network reachable, for the device and the cloud; off, every cloud call fails with NetworkException (DRANEVIK_NETWORK).</summary>
		public static bool Network = Flag("DRANEVIK_NETWORK", true);
		/// <summary>WAV file the microphone hears; unset, the device has no microphone (DRANEVIK_MIC_WAV).</summary>
		public static string MicrophoneWav = Env("DRANEVIK_MIC_WAV", null);
		/// <summary>The screen recorder can record on this device (DRANEVIK_RECORDING_SUPPORTED).</summary>
		public static bool RecordingSupported = Flag("DRANEVIK_RECORDING_SUPPORTED", true);
		/// <summary>The screen recorder reports ready at start (DRANEVIK_RECORDER_READY).</summary>
		public static bool RecorderReady = Flag("DRANEVIK_RECORDER_READY", true);
		/// <summary>Folder of the cloud replacement's users and buckets (DRANEVIK_KII_DIR).</summary>
		public static string KiiDir = Env("DRANEVIK_KII_DIR", null);

		public static string StorageDir { get { return StorageRoot ?? Path.Combine(DataRoot, "storage"); } }
		public static string KiiFolder { get { return KiiDir ?? Path.Combine(DataRoot, "kii"); } }
	}
}
