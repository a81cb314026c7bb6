// The avatar, sound, animation, background and preview, played from the start (Host.Session) as a
// player would, then the rules, branches and error paths they rest on. Each test starts from a fresh
// data folder at API 22 (every permission held) unless it says otherwise.
using System;
using System.IO;
using System.Text;
using DRANEVIK;
using Host;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the avatar, sound, animation, background and preview screens end to end: each test calls
/// Start, drives the app with Do command strings (taps, presses, slides, waits, gestures, native
/// messages), then checks scene objects, saved PlayerPrefs and the text the session printed. The
/// small accessors read live scene state, so each reads the value at the moment it is called.
/// WriteFile, WriteStorage, Wav and Bmp build real input files on disk. A second Start in the same
/// test is how each checks that a choice survives a restart.
/// </summary>
public class AppScreenTests : AppTestBase
{
	/// <summary>
	/// Looks the object up by its scene path on every call, so a property built on it never holds a
	/// stale component.
	/// </summary>
	T Get<T>(string path) where T : Component { return s.Find(path).GetComponent<T>(); }
	string FileName { get { return Get<UILabel>("RecordScreen/FileName").text; } }
	UITexture Background { get { return Get<UITexture>("Backdrop/Image"); } }
	static Model Avatar { get { return DranevikSelector.model; } }
	static bool Busy { get { return SingletonComponent<UIManager>.Instance.Busy; } }

	/// <summary>
	/// Puts test files under the test's data folder, creating any missing folders, and returns the
	/// full path so it can be sent in a native message or saved as a setting.
	/// </summary>
	string WriteFile(string name, byte[] data)
	{
		string path = Path.Combine(root, "files", name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
		return path;
	}

	/// <summary>A file on the device's external storage.</summary>
	static void WriteStorage(string name, string text)
	{
		// The storage folder may not exist yet in a fresh data folder, so it is made first.
		Directory.CreateDirectory(Settings.StorageDir);
		File.WriteAllText(Path.Combine(Settings.StorageDir, name), text);
	}

	/// <summary>A tone, 16-bit mono PCM at 8 kHz.</summary>
	static byte[] Wav(float seconds)
	{
		// Sample count at 8000 per second; 1.5 s gives 12000 samples, or 24000 data bytes.
		int n = (int)(seconds * 8000);
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		// The RIFF size is the file length minus its first 8 bytes: 36 header bytes after them
		// plus the data.
		w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
		// fmt chunk: size 16, format 1 (PCM), 1 channel, 8000 Hz, 16000 bytes per second (8000 ×
		// 2), block align 2, 16 bits.
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
		w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
		// Amplitude 8000 stays well inside a short's range; each sample steps the sine by 0.3
		// radians.
		for (int i = 0; i < n; i++) w.Write((short)(8000 * Math.Sin(i * 0.3)));
		return m.ToArray();
	}

	/// <summary>A black 24-bit BMP picture.</summary>
	static byte[] Bmp(int width, int height)
	{
		// BMP rows are padded to a multiple of 4 bytes: width 200 gives 600 bytes, width 201 gives
		// 603 rounded up to 604.
		int row = (width * 3 + 3) & ~3;
		// 54 header bytes (14 file + 40 info) then the rows; Bmp(200, 100) is 54 + 600 × 100 =
		// 60054 bytes, all pixels zero, so black.
		byte[] b = new byte[54 + row * height];
		b[0] = (byte)'B'; b[1] = (byte)'M';
		// File size at offset 2 and pixel data offset at 10.
		BitConverter.GetBytes(b.Length).CopyTo(b, 2);
		BitConverter.GetBytes(54).CopyTo(b, 10);
		BitConverter.GetBytes(40).CopyTo(b, 14);
		BitConverter.GetBytes(width).CopyTo(b, 18);
		BitConverter.GetBytes(height).CopyTo(b, 22);
		// One colour plane and 24 bits per pixel; compression stays zero.
		b[26] = 1; b[28] = 24;
		return b;
	}

	// ---- preset avatar ----

	[Fact]
	public void PresetAvatarLoadsBehindTheSpinnerFollowsItsSexAndIsRestored()
	{
		Start();
		Assert.Equal(Sex.Girl, Avatar.sex);
		Do("tap Cast/Ios1");
		// The load runs a frame later, so right after the tap the spinner is up and no model is
		// set.
		Assert.True(Busy);
		Assert.Null(Avatar);
		string shown = Do("frames 1", "show Avatar");
		Assert.False(Busy);
		Assert.Contains("PresetBoy model=Boy", shown);
		Assert.Contains("controller=male", shown);
		AnimationProvider provider = Get<AnimationProvider>("Avatar");
		// The Selfie icon must switch to the boy's version once the boy preset is loaded.
		Assert.Same(provider.GetIcon(1, Sex.Boy), Get<UITexture>("Anims/Talk_Selfie/Icon").mainTexture);
		// No sound has been chosen yet, so Go is refused with its pop-up.
		Assert.Contains("[pop-up] Not yet: Choose or record a sound first.", Do("tap Go"));
		Assert.Equal("Ios1", PlayerPrefs.GetString("SelectedDranevik"));

		Start();
		Assert.Equal(Sex.Boy, Avatar.sex);
	}

	[Fact]
	public void FailedAvatarLoadFallsBackToPresetZero()
	{
		Start();
		// Slot 3 is given text that is not a cast file, so loading it fails.
		Get<IOSCastMenu>("DranevikScreen").IOSCast[3] = new TextAsset(Encoding.UTF8.GetBytes("not a cast file"));
		string output = Do("tap Cast/Ios3", "frames 4");
		Assert.Contains("Tried to load null model.", output);
		Assert.Equal(Sex.Girl, Avatar.sex);
		// The fallback is also saved, so the next start opens preset zero rather than the bad one.
		Assert.Equal("Ios0", PlayerPrefs.GetString("SelectedDranevik"));
		Assert.False(Busy);
	}

	// ---- custom avatar ----

	[Fact]
	public void SavedCustomAvatarLoadsOnceStorageIsGranted()
	{
		// At API 23 storage must be granted first, so the saved custom avatar is not loaded at
		// start.
		Settings.SdkInt = 23;
		// The first line of the cast file gives the sex, here Boy.
		WriteStorage("Mine.cast", "Boy\n");
		PlayerPrefs.SetString("SelectedDranevik", "Mine.cast");
		Start();
		Assert.Null(Avatar);
		Do("native PermissionRequestGranted 1", "frames 2");
		Assert.Equal(Sex.Boy, Avatar.sex);
		Assert.Equal("CustomBoy", Avatar.name);
		Assert.Equal("Mine.cast", DranevikSelector.DranevikSelectedReadableString());
	}

	[Fact]
	public void CustomAvatarBelowApi23LoadsAtStartAndAMissingFileIsLogged()
	{
		// At the default API 22 storage is already held, so the missing custom file is looked up
		// during Start and logged there.
		PlayerPrefs.SetString("SelectedDranevik", "Later.cast");
		Assert.Contains("Could not find model", Start());
		Assert.Null(Avatar);
		Assert.Equal("None", DranevikSelector.DranevikSelectedReadableString());

		// The same saved name loads once the file exists, with no new choice needed.
		WriteStorage("Later.cast", "Girl\n");
		Start();
		Assert.Equal(Sex.Girl, Avatar.sex);
	}

	// ---- library clips ----

	[Fact]
	public void LibraryClipsWrapShowTheirNameAndAreRestored()
	{
		Start();
		// Opening the library selects its first clip.
		Do("tap Icons/Record", "tap RecordScreen/Library");
		Assert.Equal("Greeting.wav", FileName);
		// Prev from the first clip wraps to the last, saved as Vem2.
		Do("tap LibraryPanel/Prev");
		Assert.Equal("Birthday.wav", FileName);
		Assert.Equal("Vem2", PlayerPrefs.GetString("SelectedClip"));
		// Two Nexts from Vem2 reach Vem1 only by wrapping past the end.
		Do("tap LibraryPanel/Next", "tap LibraryPanel/Next");
		Assert.Equal("Laugh.wav", FileName);
		Assert.Equal("Vem1", PlayerPrefs.GetString("SelectedClip"));

		Start();
		Assert.Equal("Laugh.wav", FileName);
	}

	// ---- microphone ----

	[Fact]
	public void RecordingFillsTheSpinnerStopsOnReleaseAndIsReloadedTrimmed()
	{
		// The fake microphone reads this 12-second file.
		Settings.MicrophoneWav = WriteFile("voice.wav", Wav(12f));
		Start();
		Do("tap Icons/Record", "tap RecordScreen/Mic");
		Assert.True(s.Find("RecordScreen/RecordInfo").activeSelf);
		Do("press RecordScreen/Mic", "wait 3");
		UISprite spinner = Get<UISprite>("RecordScreen/Spinner");
		// Three seconds of a 12-second limit is a fill of about 0.25.
		Assert.InRange(spinner.fillAmount, 0.24f, 0.27f);
		Do("release RecordScreen/Mic");
		Assert.False(spinner.gameObject.activeSelf);
		// The take is as long as the press, about 3 s, not the 12-second source.
		Assert.InRange(Get<RecordScreen>("RecordScreen").GetLength(), 2.95f, 3.1f);
		// Pausing writes the take to the temporary cache, which the next start reads back.
		Do("pause");
		Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "userRecording.wav")));

		Start();
		Assert.InRange(Get<RecordScreen>("RecordScreen").recordedSelection.clip.length, 2.95f, 3.1f);
		Assert.Contains("AudioSource plays userRecording.wav", Do("tap Icons/Record", "tap Go", "wait 4"));	// the restored take is the current clip
	}

	[Fact]
	public void NoMicrophoneGivesItsPopUpAndRecordingStopsAtTheTimeLimit()
	{
		Start();
		Do("tap Icons/Record", "tap RecordScreen/Mic");
		// Without a microphone file set, pressing the button only gives the pop-up.
		Assert.Contains("[pop-up] Error: No microphone was found.", Do("press RecordScreen/Mic"));

		Settings.MicrophoneWav = WriteFile("voice.wav", Wav(1f));
		Start();
		Do("tap Icons/Record", "tap RecordScreen/Mic", "press RecordScreen/Mic", "wait 13");
		RecordScreen record = Get<RecordScreen>("RecordScreen");
		Assert.False(record.recordSpinner.gameObject.activeSelf);
		// The take stops at the 12-second limit even though the source file lasts only 1 s.
		Assert.InRange(record.GetLength(), 12f, 12.1f);
	}

	// ---- user sound ----

	[Fact]
	public void UserSoundFromTheAlbumLoadsIsSavedAndRestoredQuietly()
	{
		string song = WriteFile("song.wav", Wav(1.5f));
		Start();
		Assert.Contains("RequestSoundFromAlbum", Do("tap Icons/Record", "tap RecordScreen/User"));
		Do("native SoundReturnedFromAlbum " + song, "frames 2");
		Assert.Equal("song.wav", FileName);
		// A user sound is saved as "Usr" followed by its full path.
		Assert.Equal("Usr" + song, PlayerPrefs.GetString("SelectedClip"));

		// Restoring a user sound at start must not raise any pop-up.
		Assert.DoesNotContain("[pop-up]", Start());
		Assert.Equal("song.wav", FileName);
	}

	[Fact]
	public void UserSoundsLoadByExtensionOrContentAndBadFilesPopUp()
	{
		Start();
		Do("tap Icons/Record");
		// Each pick is a native message followed by two frames for the load; each error pop-up is
		// dismissed with Button1 before the next pick.
		string Pick(string path) { return Do("native SoundReturnedFromAlbum " + path, "frames 2"); }

		Assert.Contains("[pop-up] Error: Could not find gone.wav.", Pick(Path.Combine(root, "gone.wav")));
		Do("tap OneButton/Button1");
		// One byte more than 2,000,000 is refused before the file is read.
		Assert.Contains("[pop-up] Error: The file is too large", Pick(WriteFile("big.wav", new byte[2000001])));
		Do("tap OneButton/Button1");
		Assert.Contains("[pop-up] Error: Could not load empty.wav.", Pick(WriteFile("empty.wav", new byte[0])));
		Do("tap OneButton/Button1");
		Assert.Contains("[pop-up] Error: Could not load blip.wav.", Pick(WriteFile("blip.wav", Wav(0.005f))));	// under 0.01 s
		Do("tap OneButton/Button1");
		// The extension is matched without regard to case.
		Assert.DoesNotContain("[pop-up]", Pick(WriteFile("VOICE.WAV", Wav(1f))));
		Assert.Equal("VOICE.WAV", FileName);
		// An MP3 copied next to the test assembly, loaded by its content.
		Pick(Path.Combine(AppContext.BaseDirectory, "tone22k.mp3"));
		Assert.InRange(Get<RecordScreen>("RecordScreen").GetLength(), 1f, 1.1f);	// MPEG-2 decoded at its full length
	}

	// ---- pitch ----

	[Fact]
	public void PitchSliderMapsHalfToTwoAndAQuarterAndMarksTheDataModified()
	{
		Start();
		RecordScreen record = Get<RecordScreen>("RecordScreen");
		// A full preview makes the data sharable, so the share icon shows at full alpha.
		Do("tap Icons/Record", "tap RecordScreen/Library", "tap Go", "wait 3");
		UISprite share = Get<UISprite>("App/Icons/Share");
		Assert.Equal(1f, share.alpha);

		// Any pitch change marks the data modified and dims the share icon until the next preview.
		Do("slide RecordScreen/Pitch 0");
		Assert.Equal(0.5f, record.GetPitch(), 3);
		Assert.True(share.alpha < 1f);
		Do("slide RecordScreen/Pitch 0.25");
		Assert.Equal(0.7286f, record.GetPitch(), 3);
		// The slider's middle is normal pitch, its left end half pitch and its right end 2.25.
		Do("slide RecordScreen/Pitch 0.5");
		Assert.Equal(1f, record.GetPitch(), 3);
		Do("slide RecordScreen/Pitch 1");
		Assert.Equal(2.25f, record.GetPitch(), 3);
	}

	// ---- animations ----

	[Fact]
	public void AnimationAppliesOnReleaseWithItsPropAndTheSelfieCamera()
	{
		Start();
		Vector3 home = Camera.main.transform.position;
		// The animation applies on the tap's release, logs its analytics event, and adds the
		// Talk_Party prop.
		string party = Do("tap Icons/Animation", "tap Anims/Talk_Party", "show Avatar");
		Assert.Contains("GameAnalytics: Design:AnimationScreen:Set:Talk_Party", party);
		Assert.Contains("prop=PartyHat(Clone)", party);
		// The default avatar is the girl, so the female clip takes the place of Talk_Basic.
		Assert.Equal("Talk_Party_Female", ((AnimatorOverrideController)Avatar.animator.runtimeAnimatorController)["Talk_Basic"].name);
		Assert.Equal(2, PlayerPrefs.GetInt("Animation"));
		// The Talk_Party particles are turned off during a preview.
		Assert.Contains("particles off", Do("tap Icons/Record", "tap RecordScreen/Library", "tap Go", "wait 3", "show Avatar"));

		Do("tap Icons/Animation", "tap Anims/Talk_Selfie");
		// Talk_Selfie moves the main camera to SelfieAnchor, and another animation moves it back
		// to where it started.
		Assert.Equal(s.Find("SelfieAnchor").transform.position, Camera.main.transform.position);
		Do("tap Anims/Talk_Basic");
		Assert.Equal(home, Camera.main.transform.position);

		Do("tap Anims/Talk_Selfie");
		// Talk_Selfie is saved, so after a restart the camera starts at the anchor and gestures
		// stay locked.
		Start();
		Assert.Equal(s.Find("SelfieAnchor").transform.position, Camera.main.transform.position);
		Do("tap Icons/Animation", "gesture drag 100 50");
		Assert.Equal(Vector3.zero, Avatar.transform.localPosition);	// still locked
		// Restored without a swap: the base controllers play Talk_Selfie (animation 1) already.
		Assert.Same(Get<AnimationProvider>("Avatar").defaultAnimations[1].femaleClip, ((AnimatorOverrideController)Avatar.animator.runtimeAnimatorController)["Talk_Basic"]);
	}

	[Fact]
	public void AnimationPressHighlightsAndAReleaseAfterAScrollDoesNotApply()
	{
		Start();
		Do("tap Icons/Animation");
		Assert.Contains("colour=cyan", Do("press Anims/Talk_Angry", "show Anims/Talk_Angry"));
		// A drag of 80 pixels is treated as a scroll, so the release clears the highlight and does
		// not apply the animation.
		string output = Do("drag Anims/Talk_Angry 0 80", "release Anims/Talk_Angry", "show Anims/Talk_Angry");
		Assert.DoesNotContain("colour=cyan", output);
		Assert.DoesNotContain("Set:Talk_Angry", output);
		// Nothing was applied, so the saved animation stays at its default of 0.
		Assert.Equal(0, PlayerPrefs.GetInt("Animation", 0));
	}

	// ---- gestures ----

	[Fact]
	public void GesturesMoveTurnAndScaleTheAvatarWithinClampsAndResetRestores()
	{
		Start();
		Transform t = Avatar.transform;
		// Each drag pixel moves the avatar 1/200 of a unit: 100 by 50 gives (0.5, 0.25).
		Do("tap Icons/Animation", "gesture drag 100 50");
		Assert.Equal(new Vector3(0.5f, 0.25f, 0f), t.localPosition);
		// From (0.5, 0.25) this adds (5, -5), clamped to (1, -1).
		Do("gesture drag 1000 -1000");
		Assert.Equal(new Vector3(1f, -1f, 0f), t.localPosition);
		Do("gesture twist 30");
		Assert.Equal(30f, t.localEulerAngles.y, 3);
		// A pinch of 100 adds 0.5 to the scale; pinches of 1000 and -1000 are clamped to 2 and
		// 0.5.
		Do("gesture pinch 100 360 640");
		Assert.Equal(1.5f, t.localScale.x, 3);
		Do("gesture pinch 1000 360 640");
		Assert.Equal(2f, t.localScale.x, 3);
		Do("gesture pinch -1000 360 640");
		Assert.Equal(0.5f, t.localScale.x, 3);

		// Reset restores position, scale and turn together.
		Do("tap AnimationScreen/Reset");
		Assert.Equal(Vector3.zero, t.localPosition);
		Assert.Equal(Vector3.one, t.localScale);
		Assert.Equal(0f, t.localEulerAngles.y, 3);
	}

	[Fact]
	public void GesturesAreLockedForTheSelfieAnimationAndOffTheAnimationScreen()
	{
		Start();
		Transform t = Avatar.transform;
		// The app opens on the avatar screen, where gestures are ignored.
		Do("gesture twist 30");
		Assert.Equal(0f, t.localEulerAngles.y, 3);
		// Talk_Selfie locks drag, twist and pinch even on the animation screen.
		Do("tap Icons/Animation", "tap Anims/Talk_Selfie", "gesture drag 100 50", "gesture twist 30", "gesture pinch 100 360 640");
		Assert.Equal(Vector3.zero, t.localPosition);
		Assert.Equal(0f, t.localEulerAngles.y, 3);
		Assert.Equal(1f, t.localScale.x, 3);
	}

	// ---- background ----

	[Fact]
	public void BackgroundPresetOrAlbumPictureIsShownNamedAndRestored()
	{
		string picture = WriteFile("holiday.bmp", Bmp(200, 100));
		Start();
		// A preset is named after its texture, and that name is what is saved and restored.
		Assert.Contains("Design:BackgroundScreen:Set:City", Do("tap Icons/Background", "tap Presets/City"));
		Assert.Equal("City", Background.mainTexture.name);
		Assert.Equal("City", BackgroundScreen.backgroundSelectedString);
		Start();
		Assert.Equal("City", Background.mainTexture.name);

		Assert.Contains("RequestPictureFromAlbum", Do("tap BackgroundScreen/UserImage"));
		Do("native PictureReturnedFromAlbum " + picture);
		// The 200 × 100 picture is shown as a texture 2048 wide.
		Assert.Equal(2048, Background.mainTexture.width);
		// The widget keeps the picture's 2:1 shape: Screen.height + 2 high and twice Screen.height
		// + 2 wide.
		Assert.Equal(Screen.height + 2, Background.height);
		Assert.Equal(Screen.height * 2 + 2, Background.width);
		// An album picture is saved as UserImage, and the same picture comes back at the next
		// start.
		Assert.Equal("UserImage", BackgroundScreen.backgroundSelectedString);
		Start();
		Assert.Equal(2048, Background.mainTexture.width);
		Assert.Equal("UserImage", BackgroundScreen.backgroundSelectedString);
	}

	[Fact]
	public void MissingPicturePopsUpAndAGoneSavedPictureFallsBackQuietly()
	{
		Start();
		Assert.Contains("[pop-up] Error: Could not find gone.bmp.", Do("native PictureReturnedFromAlbum " + Path.Combine(root, "gone.bmp")));
		// A failed pick leaves the default Beach background in place.
		Assert.Equal("Beach", Background.mainTexture.name);

		// A saved album path whose file is gone falls back to Beach with no pop-up.
		PlayerPrefs.SetString("SelectedBackground", "Usr" + Path.Combine(root, "gone.bmp"));
		Assert.DoesNotContain("[pop-up]", Start());
		Assert.Equal("Beach", Background.mainTexture.name);
	}

	// ---- preview and record ----

	[Fact]
	public void PreviewPlaysTheClipWithTheMouthAnimationAndRecordsIt()
	{
		Start();
		// Go starts the screen recording and plays the chosen clip at its pitch.
		string go = Do("tap Icons/Record", "tap RecordScreen/Library", "tap Go");
		Assert.Contains("Everyplay: recording started", go);
		Assert.Contains("AudioSource plays Greeting (2.00 s, pitch 1)", go);
		Assert.Contains("Design:Preview:Dranevik:Ios0", go);
		Assert.True(s.Find("Go") == null && s.Find("Share") == null);	// hidden with the icons
		// The mouth animation runs only while the clip plays.
		Assert.Contains("body.IsActive face.IsActive face.eHappy", Do("show Avatar"));
		Assert.DoesNotContain("face.eHappy", Do("wait 2.1", "show Avatar"));
		// Recording stops between 2.3 and 2.6 s after Go, a little after the 2-second clip ends.
		Assert.DoesNotContain("recording stopped", Do("wait 0.2"));
		Assert.Contains("Everyplay: recording stopped", Do("wait 0.3"));
		// The finished preview makes the data sharable again.
		Assert.Equal(1f, Get<UISprite>("App/Icons/Share").alpha);
	}

	[Fact]
	public void PreviewAtHigherPitchEndsSoonerAndTalksThroughTheCustomSegments()
	{
		Start();
		// Laugh: 1.5 s in segments laid end to end (0-0.5, 0.5-0.8, 0.8-1.5); at pitch 2.25 it talks for 0.67 s.
		string go = Do("tap Icons/Record", "tap RecordScreen/Library", "tap LibraryPanel/Next", "slide RecordScreen/Pitch 1", "tap Go");
		Assert.DoesNotContain("Animation too short", go);
		// The face shows at 0.6 s and is gone by 0.7 s, matching the 0.67 s of talk.
		Assert.Contains("face.eHappy", Do("wait 0.6", "show Avatar"));
		Assert.DoesNotContain("face.eHappy", Do("wait 0.1", "show Avatar"));
		// Recording stops within 1.2 s of Go, well before the 1.5 s clip length.
		Assert.Contains("Everyplay: recording stopped", Do("wait 0.5"));
	}

	[Fact]
	public void GoButtonSaysWhatIsMissingAndNeedsStorage()
	{
		// A saved custom avatar whose file is missing leaves no avatar chosen.
		PlayerPrefs.SetString("SelectedDranevik", "Gone.cast");
		Start();
		Assert.Contains("[pop-up] Not yet: Choose a Dranevik and a sound first.", Do("tap Go"));
		// Once a sound is chosen, only the avatar is reported missing.
		Do("tap OneButton/Button1", "tap Icons/Record", "tap RecordScreen/Library");
		Assert.Contains("[pop-up] Not yet: Choose a Dranevik first.", Do("tap Go"));

		Settings.SdkInt = 23;
		PlayerPrefs.SetString("SelectedDranevik", "Ios0");
		// At API 23, with storage not yet granted, Go gives no pop-up and does not start
		// recording.
		Start();
		string go = Do("tap Go");
		Assert.DoesNotContain("[pop-up]", go);
		Assert.DoesNotContain("recording started", go);
	}

	[Fact]
	public void UnsupportedRecordingWarnsThenPlaysThePreview()
	{
		Settings.RecordingSupported = false;
		Start();
		Assert.Contains("[pop-up] Warning: Video recording is not supported", Do("tap Icons/Record", "tap RecordScreen/Library", "tap Go"));
		// Dismissing the warning goes on to play the preview without recording.
		Assert.Contains("AudioSource plays Greeting", Do("tap OneButton/Button1"));
		Assert.Contains("face.eHappy", Do("show Avatar"));
	}

	[Fact]
	public void RecorderNotReadyClearsDataAndOffersARestartAndARecordingThatNeverStartsIsAnError()
	{
		Settings.RecorderReady = false;
		Start();
		// The recorder check runs after start, within the first second.
		string late = Do("wait 1");
		Assert.Contains("ClearApplicationData", late);
		Assert.Contains("[pop-up] Warning: The video recorder is not ready", late);
		Assert.Contains("RestartApp", Do("tap TwoButtons/Button1"));

		Do("tap Icons/Record", "tap RecordScreen/Library");
		// Go starts no recording; the error appears only between 1.9 and 2.1 s after the tap.
		Assert.DoesNotContain("[pop-up]", Do("tap Go", "wait 1.9"));
		Assert.Contains("[pop-up] Error: The recording did not start.", Do("wait 0.2"));
		// After the error, the icon row is shown again.
		Assert.True(s.Find("App/Icons").activeSelf);
	}
}
