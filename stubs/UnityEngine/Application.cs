// Stand-in for Unity's application and device services: Application, Screen, Input, PlayerPrefs (a
// file under persistentDataPath, written on every set), Time, Debug (lines go to Stubs.Engine.Logs
// and the console), Resources (what the start registers), LayerMask, AudioSettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Stubs;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		/// <summary>From Stubs.Settings.Platform (a RuntimePlatform name).</summary>
		public static RuntimePlatform platform { get { return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Settings.Platform, true); } }
		public static string persistentDataPath { get { return Directory.CreateDirectory(Settings.PersistentDataPath).FullName; } }
		public static string temporaryCachePath { get { return Directory.CreateDirectory(Settings.TemporaryCachePath).FullName; } }
		public static int targetFrameRate = -1;
		/// <summary>Sets Stubs.Engine.QuitRequested; the start stops its loop.</summary>
		public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>A portrait phone screen.</summary>
	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>Set by the driver: Stubs.Engine.SetMousePosition and PressKey.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Menu = 319
	}

	/// <summary>Kept in persistentDataPath/PlayerPrefs.json, read on each get and written on each set, so a restart finds it.</summary>
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Load()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}

		static void Set(string key, string value)
		{
			Dictionary<string, string> all = Load();
			all[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
		}

		static string Get(string key, string prefix)
		{
			string v;
			return Load().TryGetValue(key, out v) && v.StartsWith(prefix) ? v.Substring(prefix.Length) : null;
		}

		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, "i:" + value); }
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v); }
	}

	/// <summary>Game time, advanced by Stubs.Engine.RunFrame.</summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log(Convert.ToString(message)); }
		public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
		public static void LogError(object message) { Engine.Log("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	/// <summary>Answers what the start registered with Stubs.Engine.RegisterResource.</summary>
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Engine.LoadResource(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
	}

	/// <summary>Unity's built-in layer names; a project adds its own from 8 on (none here).</summary>
	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtIn, layerName); }
	}

	public static class AudioSettings
	{
		/// <summary>The mixer's rate; setting it (as old Unity allowed) just records the value.</summary>
		public static int outputSampleRate = 44100;
	}
}
