// Stands for the app's Android activity and plug-in class com.DRANEVIK.VMV.DRANEVIKActivity, reached
// through AndroidJavaClass: folders under Stubs.Settings.StorageDir, permissions, launch source, network,
// the image loader (StbImageSharp reads the file) and the share/gallery/restart calls, which do nothing
// here (the bridge logs them); and for com.unity3d.player.UnityPlayer, whose currentActivity is that
// activity (the album pickers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;

namespace Stubs.Android
{
	/// <summary>The Java class name a stand-in answers for.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class JavaClassAttribute : Attribute
	{
		public readonly string Name;
		public JavaClassAttribute(string name) { Name = name; }
	}

	/// <summary>An image held by LoadImage until UnLoadImage (Android's loaded Bitmap).</summary>
	public class LoadedImage
	{
		readonly ImageResult image;
		internal LoadedImage(ImageResult image) { this.image = image; }
		public int getWidth() { return image.Width; }
		public int getHeight() { return image.Height; }
	}

	[JavaClass("com.DRANEVIK.VMV.DRANEVIKActivity")]
	public class DRANEVIKActivity
	{
		/// <summary>Every Java call the app made, as "Method(arg, ...)", in order.</summary>
		public static readonly List<string> Calls = new List<string>();
		/// <summary>Extras of the launch intent, read by GetApplicationParameter.</summary>
		public static readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();
		public static readonly DRANEVIKActivity Current = new DRANEVIKActivity();
		public static LoadedImage loadedImage;

		static readonly HashSet<int> granted = new HashSet<int>();

		static DRANEVIKActivity() { ResetPermissions(); }

		/// <summary>The device's permissions as a new process finds them: the ids of Settings.Granted.</summary>
		public static void ResetPermissions()
		{
			granted.Clear();
			foreach (string id in (Settings.Granted ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				granted.Add(int.Parse(id.Trim()));
		}

		/// <summary>The user allows a permission (the start then sends PermissionRequestGranted).</summary>
		public static void Grant(int permission) { granted.Add(permission); }

		static string Folder(params string[] parts)
		{
			string path = Path.Combine(new[] { Settings.StorageDir }.Concat(parts).ToArray());
			Directory.CreateDirectory(path);
			return path;
		}

		public static DRANEVIKActivity instance() { return Current; }

		public static string GetExternalStorageDir() { return Folder(); }
		public static string GetFilesDir() { return Folder("Android", "data", "com.DRANEVIK.VMV", "files"); }
		public static string GetCacheDir() { return Folder("Android", "data", "com.DRANEVIK.VMV", "cache"); }
		public static string GetPicturesDir() { return Folder("Pictures"); }
		public static string GetVideosDir() { return Folder("Movies"); }

		public static bool HasPermission(int permission) { return granted.Contains(permission); }
		public static void RequestPermission(int permission) { }

		public static bool WasLaunchedFromFacebookMessenger() { return Settings.LaunchedFromMessenger; }
		public static bool IsNetworkAvailable() { return Settings.Network; }
		public static bool IsWifiNetworkAvailable() { return Settings.Network; }
		public static bool IsMobileNetworkAvailable() { return false; }
		public static string GetCountryCode() { return "us"; }
		public static string GetPhoneNumber() { return "5555550100"; }
		public static int GetVersionCode() { return 1; }
		public static bool IsPackageInstalled(string packageName) { return packageName == "com.DRANEVIK.VMV"; }
		public static int GetMaxTextureSize() { return 4096; }
		public static string getGLErrorString() { return "GL_NO_ERROR"; }

		/// <summary>Reads the image file (a path or file:// URL); false when it is missing or not an image.</summary>
		public static bool LoadImage(string url)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			try {
				loadedImage = new LoadedImage(ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha));
				return true;
			} catch (Exception e) {
				Debug.LogError("LoadImage " + path + ": " + e.Message);
				loadedImage = null;
				return false;
			}
		}

		public static void BindImageToID(int width, int height, int textureID)
		{
			if (loadedImage == null)
				Debug.LogError("BindImageToID: no image loaded");
		}

		public static void UnLoadImage() { loadedImage = null; }

		public static void OpenFolder(string filename) { }
		public static void SendEmail(string address, string subject, string text) { }
		public static void SendEmailWithAttachment(string address, string subject, string text, string file) { }
		public static void SendSMSWithAttachment(string number, string text, string file) { }
		public static void SendToGooglePlusWithAttachment(string contact, string text, string file) { }
		public static void SendToGooglePlusWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToFacebookWithAttachment(string contact, string text, string file) { }
		public static void SendToFacebookWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToFacebookMessengerWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToTwitterWithAttachment(string contact, string text, string file) { }
		public static void SendToTwitterWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToVineWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToInstagramWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToYoutubeWithVideoAttachment(string contact, string text, string file) { }
		public static void SendToAnyShare(string contact, string text, string file) { }
		public static void SendToAnyShareVideo(string contact, string text, string file) { }
		public static void QuitBackToMessenger() { }
		public static void GetPicture() { }
		public static void RefreshGallery(string fileName) { }
		public static void ViewImage(string fileName) { }
		public static void RestartApp() { }
		public static void ClearApplicationData() { }
		public static void LaunchApp(string packageName) { }
		public static void LaunchAppWithParameters(string packageName, string[] names, string[] values) { }

		// Methods of the running activity (UnityPlayer.currentActivity): the pickers open; the pick comes
		// back as PictureReturnedFromAlbum / SoundReturnedFromAlbum, sent by the start.
		public void RequestPictureFromAlbum() { }
		public void RequestSoundFromAlbum() { }
		public string GetApplicationParameter(string paramName)
		{
			string value;
			return Parameters.TryGetValue(paramName, out value) ? value : null;
		}
	}

	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		public static DRANEVIKActivity currentActivity { get { return DRANEVIKActivity.Current; } }
	}
}
