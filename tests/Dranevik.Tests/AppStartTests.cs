// The start, the screen row, sharing, saving and Android's permissions,
// played from the start (Host.Session) as a player would; then the rules and error paths they rest
// on. Each test starts from a fresh data folder at API 22 (every permission held) unless it says otherwise.
using System;
using System.IO;
using System.Text;
using Host;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests start-up, the screen row, sharing, saving and Android permission handling end to end
/// through the same Start and Do session as the screen tests. PreviewAndShare brings the app to the
/// share screen with a recorded preview, which most share and save tests need before they can act.
/// Header and Movies read the current screen title and the folder that saved videos go to. Save
/// tests plant extra session folders and files under the temporary cache to control which recording
/// is copied.
/// </summary>
public class AppStartTests : AppTestBase
{
	string Header { get { return s.Find("App/Icons/Header").GetComponent<UILabel>().text; } }
	static string Movies { get { return Path.Combine(Settings.StorageDir, "Movies"); } }

	/// <summary>A library clip, a preview recorded by the screen recorder, then the share screen.</summary>
	string PreviewAndShare()
	{
		// Waiting 3 s lets the 2-second library clip and its recording finish, so Share is
		// accepted.
		return Do("tap Icons/Record", "tap Library", "tap Go", "wait 3", "tap Share");
	}

	// ---- start ----

	[Fact]
	public void StartOpensTheSavedScreenWithItsHeaderAndTheOthersOff()
	{
		Start();
		string screen = Do("show");
		Assert.Equal("Choose your Dranevik", Header);
		Assert.Contains("Ad banner: shown", screen);
		// Line endings are normalised so the indented screen line matches on any platform.
		Assert.Contains("  DranevikScreen\n", screen.Replace("\r", ""));
		foreach (string off in new[] { "RecordScreen", "AnimationScreen", "BackgroundScreen", "ShareScreen" })
		{
			Assert.Contains(off + " (hidden: off layer)", screen);
			// Off screens are hidden both ways: their panel is disabled and they sit on the Ignore
			// Raycast layer.
			Assert.False(s.Find("App/" + off).GetComponent<UIPanel>().enabled);
			Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), s.Find("App/" + off).layer);
		}
	}

	[Fact]
	public void SavedScreenOpensAndTheBannerShowsOnlyOnScreensWithOne()
	{
		// Screen index 2 is the animation screen.
		PlayerPrefs.SetInt("CurrentScreen", 2);
		Start();
		Assert.Equal("Choose an animation", Header);
		Assert.Contains("Ad banner: hidden", Do("show"));
		Assert.Contains("Ad banner shown", Do("tap Icons/Background"));
		Assert.Contains("Ad banner hidden", Do("tap Icons/Record"));
	}

	// ---- the icon row ----

	[Fact]
	public void IconRowSwitchesScreensAndTheNextStartOpensTheLastOne()
	{
		Start();
		string log = Do("tap Icons/Record");
		Assert.Contains("Design:RecordScreen:Opened", log);
		Assert.Equal("Choose a sound", Header);
		Assert.Null(Show.Hidden(s.Find("App/RecordScreen")));
		Assert.Equal("off layer", Show.Hidden(s.Find("App/DranevikScreen")));
		Assert.Contains("Record sprite=Icon-Record\n", Do("show App/Icons").Replace("\r", ""));
		// The Record screen's index, 1, is saved as soon as it opens.
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentScreen", -1));

		Start();
		Assert.Equal("Choose a sound", Header);
		// Taps on objects of hidden screens are refused.
		Assert.Contains("is not shown", Do("tap Ios1"));
	}

	// ---- share ----

	[Fact]
	public void ShareScreenOffersEveryTargetAndSendsTheVideoNamedVideoWhenBlank()
	{
		Start();
		PreviewAndShare();
		Assert.Equal("Share your video", Header);
		string screen = Do("show App/ShareScreen");
		foreach (string target in new[] { "AnyShare", "EveryPlay", "Youtube", "Instagram", "Email", "GooglePlus", "Facebook", "FacebookMessenger", "Save" })
			Assert.Contains("  " + target + " sprite=", screen);
		Assert.Contains("Info \"Upload to YouTube\"", screen);
		Assert.Null(s.Find("App/Icons/Record"));
		string log = Do("tap AnyShare");
		// A blank name is sent as "video", with the newest session's screen-0.mp4.
		Assert.Matches(@"SendToAnyShareVideo\(, My Dranevik video: video, .*sessions.1.screen-0\.mp4\)", log);
		Assert.Contains("Design:ShareScreen:Exported:AnyShare", log);
		Assert.Contains("Everyplay: metadata Name = video", Do("tap EveryPlay"));
	}

	[Fact]
	public void ShareIsRefusedBeforeAPreviewAndAgainAfterAChange()
	{
		Start();
		Assert.Contains("[pop-up] Nothing to share yet", Do("tap Share"));
		Do("tap Button1");
		PreviewAndShare();
		Assert.Equal("Share your video", Header);
		Do("tap Back");
		Assert.Equal("Choose a sound", Header);
		Assert.Null(Show.Hidden(s.Find("App/Icons/Record")));
		// A pitch change after the preview marks the data modified, so sharing is refused again.
		Assert.Contains("[pop-up] Nothing to share yet", Do("slide Pitch 0.8", "tap Share"));
	}

	[Fact]
	public void LaunchedFromMessengerTheVideoGoesStraightBack()
	{
		Settings.LaunchedFromMessenger = true;
		Start();
		Assert.Equal("Messenger-btn_normal", s.Find("App/Icons/Share").GetComponent<UISprite>().spriteName);
		string log = PreviewAndShare();
		// From Messenger, Share sends the video straight back and returns to the Record screen
		// without opening the share screen.
		Assert.Matches(@"SendToFacebookMessengerWithVideoAttachment\(,  Made with Dranevik https://\S+, .*screen-0\.mp4\)", log);
		Assert.Equal("Choose a sound", Header);
		Assert.Equal("off layer", Show.Hidden(s.Find("App/ShareScreen")));
	}

	[Fact]
	public void FacebookWarnsAboveApi22AndTheTextButtonsWork()
	{
		Start();
		PreviewAndShare();
		Assert.DoesNotContain("[pop-up]", Do("tap Facebook"));
		// The warning depends on the API level at the moment of the tap, not at start.
		Settings.SdkInt = 23;
		Do("type Name party");
		string log = Do("tap Facebook");
		Assert.Contains("[pop-up] Warning: Facebook may not show the video", log);
		Assert.Contains("SendToFacebookWithVideoAttachment(, party Made with Dranevik", log);
		Do("tap Button1", "tap DeleteText");
		// Clearing the name brings back the placeholder text.
		Assert.Equal("", s.Find("App/ShareScreen/Name").GetComponent<UIInput>().value);
		Assert.Equal("Enter a file name", s.Find("App/ShareScreen/Name/Label").GetComponent<UILabel>().text);
	}

	// ---- save ----

	[Fact]
	public void SaveCopiesTheNewestVideoToTheVideosFolder()
	{
		Start();
		PreviewAndShare();
		// A second session: the one listed first is made the older.
		string sessions = Path.Combine(Application.temporaryCachePath, "sessions");
		Directory.CreateDirectory(Path.Combine(sessions, "0"));
		string[] listed = Directory.GetDirectories(sessions);
		// Writing a file changes its folder's write time, so the older time is set after the
		// writes.
		File.WriteAllText(Path.Combine(listed[0], "screen-0.mp4"), "older");
		File.WriteAllText(Path.Combine(listed[1], "screen-0.mp4"), "");
		Directory.SetLastWriteTimeUtc(listed[0], new DateTime(2020, 1, 1));
		string log = Do("type Name beach day", "tap Save");
		Assert.Contains("[pop-up] Video saved: Your video was saved as /Movies/beach day.mp4.", log);
		Assert.Contains("RefreshGallery(" + Path.Combine(Movies, "beach day.mp4"), log.Replace("/", Path.DirectorySeparatorChar.ToString()));
		// The empty file shows the newer session was the one copied.
		Assert.Equal("", File.ReadAllText(Path.Combine(Movies, "beach day.mp4")));
		// With the name cleared the file is saved as video.mp4.
		Assert.Contains("saved as /Movies/video.mp4", Do("tap Button1", "tap DeleteText", "tap Save"));
		Assert.True(File.Exists(Path.Combine(Movies, "video.mp4")));
	}

	[Fact]
	public void AnExistingFileIsOnlyReplacedAfterYes()
	{
		Start();
		PreviewAndShare();
		Directory.CreateDirectory(Movies);
		string target = Path.Combine(Movies, "clip.mp4");
		File.WriteAllText(target, "older");
		Assert.Contains("[pop-up] File already exists: /Movies/clip.mp4 already exists. Replace it? [Button1: Yes] [Button2: No]", Do("type Name clip", "tap Save"));
		// No leaves the existing file as it was.
		Assert.DoesNotContain("Video saved", Do("tap Button2"));
		Assert.Equal("older", File.ReadAllText(target));
		Do("tap Save");
		// Escape dismisses the question without saving.
		Assert.DoesNotContain("Video saved", Do("key Escape"));
		Assert.Contains("[pop-up] Video saved", Do("tap Save", "tap Button1"));
		// Yes replaces the file with the newest recording, which is empty.
		Assert.Equal(0, new FileInfo(target).Length);
	}

	[Fact]
	public void SaveFailuresGiveTheirPopUps()
	{
		Start();
		PreviewAndShare();
		// A folder in place of the target file triggers the no-write error.
		Directory.CreateDirectory(Path.Combine(Movies, "folder.mp4"));
		Assert.Contains("[pop-up] Error: The app may not write there.", Do("type Name folder", "tap Save"));
		// A name with a slash points into a folder that does not exist.
		Assert.Contains("[pop-up] Error: The video could not be saved.", Do("tap Button1", "type Name no/such", "tap Save"));
		// With no session folders there is no recording to copy.
		Directory.Delete(Path.Combine(Application.temporaryCachePath, "sessions"), true);
		Assert.Contains("[pop-up] Error: The video could not be found.", Do("tap Button1", "type Name clip", "tap Save"));
		Assert.False(File.Exists(Path.Combine(Movies, "clip.mp4")));
	}

	// ---- Android permissions ----

	[Fact]
	public void StorageIsAskedForAndAGrantStartsTheRecorder()
	{
		Settings.SdkInt = 23;
		string log = Start();
		// Permission 1 is storage; the recorder waits until it is granted.
		Assert.Contains("DRANEVIKActivity.RequestPermission(1)", log);
		Assert.DoesNotContain("Everyplay: initialized", log);
		Assert.False(Messaging.gotWriteStorageP);
		log = Do("native PermissionRequestDenied 1");
		Assert.Contains("[pop-up] Permission needed: The app needs storage access to save your videos. [Button1: Give permission] [Button2: Cancel]", log);
		// Give permission asks again.
		Assert.Contains("RequestPermission(1)", Do("tap Button1"));
		log = Do("native PermissionRequestGranted 1");
		Assert.Contains("Everyplay: initialized, ready for recording: True", log);
		Assert.True(Messaging.gotWriteStorageP);
		Assert.False(s.Ended);
	}

	[Fact]
	public void BelowApi23EverythingIsGrantedAtOnce()
	{
		string log = Start();
		Assert.DoesNotContain("[pop-up]", log);
		Assert.Contains("Everyplay: initialized", log);
		Assert.True(Messaging.gotWriteStorageP && Messaging.gotRecordP && Messaging.gotCamP);
	}

	[Fact]
	public void ASecondAnswerOrCancelQuits()
	{
		Settings.SdkInt = 23;
		Start();
		// Denied twice: the second pop-up's Button1 quits instead of asking again.
		Do("native PermissionRequestDenied 1", "tap Button1", "native PermissionRequestDenied 1");
		Assert.False(s.Ended);
		Assert.Contains("Application.Quit", Do("tap Button1"));
		Assert.True(s.Ended);

		Start();
		Assert.False(s.Ended);
		// Cancel on the first denial also quits.
		Assert.Contains("[app quit]", Do("native PermissionRequestDenied 1", "tap Button2"));
		Assert.True(s.Ended);
	}

	[Fact]
	public void GrantsAndDenialsReachTheirListeners()
	{
		Settings.SdkInt = 23;
		// Permission 2, record, is held from the start, so its listener fires during Start.
		Settings.Granted = "2";
		Start();
		Assert.True(Messaging.gotRecordP);
		Assert.False(Messaging.gotCamP);
		// A grant for 0 reaches the camera listener and a denial of 2 clears record.
		Do("native PermissionRequestGranted 0", "native PermissionRequestDenied 2");
		Assert.True(Messaging.gotCamP);
		Assert.False(Messaging.gotRecordP);
		// With storage granted, Go gets as far as saying no sound is chosen.
		Assert.Contains("[pop-up] Not yet", Do("native PermissionRequestGranted 1", "tap Go"));
		// A later storage denial shows no pop-up, and Go then does nothing.
		Assert.DoesNotContain("[pop-up]", Do("tap Button1", "native PermissionRequestDenied 1", "tap Go"));
	}
}
