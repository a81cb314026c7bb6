// The native bridge (CallNative) reaches the Android side on Android and falls back elsewhere.
using System;
using System.IO;
using System.Reflection;
using Stubs;
using Stubs.Android;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks that each CallNative method behaves in one of two ways. When Settings.Platform is
/// "Android", it makes exactly one recorded call on the DRANEVIKActivity stub and returns that
/// stub's answer. On any other platform it returns a fixed fallback and never touches the stub. The
/// table holds each call with its expected call record, its Android answer and its fallback. Every
/// row is run twice, with the call log cleared each time and the cached plug-in class cleared
/// before the Android run. A second test loads a small TGA through LoadImageFromFile and checks the
/// texture size, the bind and unload calls, and the null results.
/// </summary>
public class CallNativeTests : TestBase
{
	/// <summary>As at a new launch: the plug-in class handle is not made yet.</summary>
	static void FirstPluginCall()
	{
		// The field is private and static, so reflection is the only way to reach it, and its
		// value would otherwise carry over between rows and tests. With it null, the next Android
		// call has to make the class handle again.
		typeof(CallNative).GetField("dranevikPluginJavaClass", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	[Fact]
	public void EachCallReachesTheActivityOnAndroidAndFallsBackElsewhere()
	{
		// HasPermission answers from this stub state: in the table, HasPermission(2) for
		// RECORD_AUDIO answers true and HasPermission(0) for CAMERA answers false.
		Settings.Granted = "2";
		DRANEVIKActivity.ResetPermissions();
		// Read back by the GetApplicationParameter("mode") row, and removed after the loop so it
		// does not leak into other tests.
		DRANEVIKActivity.Parameters["mode"] = "demo";
		// Each call, the Java call it makes on Android, its answer there, and its answer elsewhere.
		object[][] table = {
			new object[] { (Func<object>)(() => CallNative.GetCountryCode()), "GetCountryCode()", "us", "" },
			new object[] { (Func<object>)(() => CallNative.GetPhoneNumber()), "GetPhoneNumber()", "5555550100", "" },
			new object[] { (Func<object>)(() => CallNative.HasPermission(CallNative.Permission.RECORD_AUDIO)), "HasPermission(2)", true, false },
			new object[] { (Func<object>)(() => CallNative.HasPermission(CallNative.Permission.CAMERA)), "HasPermission(0)", false, false },
			new object[] { (Func<object>)(() => CallNative.WasLaunchedFromFacebookMessenger()), "WasLaunchedFromFacebookMessenger()", Settings.LaunchedFromMessenger, false },
			new object[] { (Func<object>)(() => CallNative.GetMaxTextureSize()), "GetMaxTextureSize()", 4096, 0 },
			new object[] { (Func<object>)(() => CallNative.GetGLErrorString()), "getGLErrorString()", "GL_NO_ERROR", "Not Implemented" },
			new object[] { (Func<object>)(() => CallNative.GetVideosDir()), "GetVideosDir()", Path.Combine(Settings.StorageDir, "Movies"), "" },
			new object[] { (Func<object>)(() => CallNative.GetExternalStorageDir()), "GetExternalStorageDir()", Settings.StorageDir, "" },
			new object[] { (Func<object>)(() => CallNative.IsNetworkAvailable()), "IsNetworkAvailable()", Settings.Network, false },
			new object[] { (Func<object>)(() => CallNative.IsPackageInstalled("com.DRANEVIK.VMV")), "IsPackageInstalled(com.DRANEVIK.VMV)", true, false },
			new object[] { (Func<object>)(() => CallNative.GetVersionCode()), "GetVersionCode()", 1, 0 },
			new object[] { (Func<object>)(() => CallNative.GetApplicationParameter("mode")), "GetApplicationParameter(mode)", "demo", null },
			new object[] { (Func<object>)(() => { CallNative.RequestPermission(CallNative.Permission.CAMERA); return null; }), "RequestPermission(0)", null, null },
			new object[] { (Func<object>)(() => { CallNative.SendToAnyShareVideo("to", "hi", "a.mp4"); return null; }), "SendToAnyShareVideo(to, hi, a.mp4)", null, null },
			new object[] { (Func<object>)(() => { CallNative.LaunchAppWithParameters("p", new[] { "k" }, new[] { "v" }); return null; }), "LaunchAppWithParameters(p, [k], [v])", null, null },
			new object[] { (Func<object>)(() => { CallNative.RequestSoundFromAlbum(); return null; }), "RequestSoundFromAlbum()", null, null },
			new object[] { (Func<object>)(() => { CallNative.RestartApp(); return null; }), "RestartApp()", null, null },
		};
		foreach (object[] row in table) {
			Settings.Platform = "Android";
			DRANEVIKActivity.Calls.Clear();
			FirstPluginCall();
			// Void calls are wrapped in lambdas that return null, so for them both expected
			// answers are null and only the call record is tested.
			Assert.Equal(row[2], ((Func<object>)row[0])());
			// The record must match exactly and be the only entry, so the lower-case
			// "getGLErrorString()" is what the stub must receive.
			Assert.Equal(new[] { (string)row[1] }, DRANEVIKActivity.Calls);

			Settings.Platform = "IPhonePlayer";
			DRANEVIKActivity.Calls.Clear();
			// The plug-in class is not cleared here, because off Android nothing may reach it at
			// all.
			Assert.Equal(row[3], ((Func<object>)row[0])());
			Assert.Empty(DRANEVIKActivity.Calls);
		}
		DRANEVIKActivity.Parameters.Remove("mode");
		Settings.Platform = "WindowsEditor";
		// The editor platform is a third case: GetExternalStorageDir answers "C:" there, where
		// IPhonePlayer gave "".
		Assert.Equal("C:", CallNative.GetExternalStorageDir());
	}

	[Fact]
	public void LoadImageFromFileSizesTheTextureToHalfTheMaxOnTheLongerSide()
	{
		Settings.Platform = "Android";
		Directory.CreateDirectory(root);
		string path = Path.Combine(root, "30x40.tga");
		// An uncompressed 24-bit TGA, 30 wide and 40 high.
		byte[] tga = new byte[18 + 30 * 40 * 3];
		// In the TGA header, byte 2 is the image type (2 means uncompressed true-colour), bytes 12
		// and 14 are the low bytes of width and height, and byte 16 is the bit depth. All pixel
		// bytes stay zero.
		tga[2] = 2; tga[12] = 30; tga[14] = 40; tga[16] = 24;
		File.WriteAllBytes(path, tga);
		DRANEVIKActivity.Calls.Clear();
		FirstPluginCall();

		// The stub reports a max texture size of 4096, so the longer side (height 40) becomes
		// 2048. The width keeps the aspect: 30/40 × 2048 = 1536.
		Texture2D tex = CallNative.LoadImageFromFile(path);

		Assert.Equal(1536, tex.width);
		Assert.Equal(2048, tex.height);
		// The last two calls must be the bind, carrying the size and the texture's native ID, and
		// then the unload. The stub's loadedImage is cleared afterwards.
		Assert.Equal("BindImageToID(1536, 2048, " + tex.GetNativeTextureID() + ")", DRANEVIKActivity.Calls[DRANEVIKActivity.Calls.Count - 2]);
		Assert.Equal("UnLoadImage()", DRANEVIKActivity.Calls[DRANEVIKActivity.Calls.Count - 1]);
		Assert.Null(DRANEVIKActivity.loadedImage);
		// A path that does not exist yields null instead of a texture.
		Assert.Null(CallNative.LoadImageFromFile(path + ".missing"));
		Settings.Platform = "IPhonePlayer";
		// Off Android the method yields null even for a file that exists.
		Assert.Null(CallNative.LoadImageFromFile(path));
	}
}
