/*
 * Drives a sound-picking screen where the user chooses a clip from a built-in library, records one
 * from the microphone, or loads an audio file, and exposes that clip, its length, a pitch and an
 * optional mouth animation to the rest of the app. The private state property is the hub: each
 * button callback changes it, and its setter swaps button sprites and panels, while Selected()
 * makes one SoundClipSelection current and tells videoApp whether a clip is ready. The choice is
 * kept in PlayerPrefs under "SelectedClip" as a three-letter prefix plus data, and Start() reads
 * it back. Recording runs from AddMicPermissions() through Update() to StopRecording(), and
 * OnApplicationPause() writes an unsaved recording to a WAV file.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using UnityEngine;
using DRANEVIK;

public class RecordScreen : SubScreen
{
	public UISlider pitchSlider;

	public UISprite dranevikButton;
	public UISprite recordButton;
	public UISprite userButton;

	public GameObject dranevikLibraryPanel;

    public UISprite recordSpinner;

	public AnimationProvider animationProvider;

	public Color selectedColour;

	public SoundClipSelection recordedSelection;
	public SoundClipSelection loadedSelection;

	public SoundClipSelection[] dranevikSelections;
	public CustomButton prevButton;
	public CustomButton nextButton;
	public GameObject recordInfo;

	public UILabel filenameDisplay;

	/// <summary>
	/// Index into dranevikSelections of the library clip shown; it is also what gets written after
	/// "Vem" in the saved preference.
	/// </summary>
	private int currentDranevikSelection;
	private SoundClipSelection currentSelection;

	private Color unselectedColour;

	private AudioClip recordedClip;
	/// <summary>
	/// Set when a recording finishes and cleared once it is written to disk on pause, so each
	/// recording is saved at most once.
	/// </summary>
	private bool unsavedClip = false;

    /// <summary>
    /// Wall-clock seconds between starting and stopping the microphone, used to trim the
    /// fixed-length clip when saving.
    /// </summary>
    private float recordingLength;

	public int soundClipMaxLength = 12;
	public int soundClipFrequency = 44100;

	public float pitchCenterSnapRange = 0.05f;

	private static bool micPermision = false;

	public string dranevikNormalSprite;
	public string dranevikPressedSprite;
	public string recordNormalSprite;
	public string recordPressedSprite;
	public string userNormalSprite;
	public string userPressedSprite;

	public UISprite shareButton;
	public GameObject shareButtonGlow;
	public string shareButtonMessengerSpriteName;
	public string shareButtonMessengerSpritePressedName;

	private float oldPitch = -1f;
		
	private void Start()
	{
		base.Start ();

		CustomButton topLeft = recordButton.transform.parent.GetComponent<CustomButton>();

		topLeft.CallBack = CheckRecordPermissionsCB;
		topLeft.PressReleasedCallBack = RecordReleasedCallback;

		userButton.GetComponent<CustomButton>().PressReleasedCallBack = UserSoundsCallback;
		dranevikButton.transform.parent.GetComponent<CustomButton>().PressReleasedCallBack = DranevikCallback;

		if (CallNative.WasLaunchedFromFacebookMessenger()) {
			shareButton.spriteName = shareButtonMessengerSpriteName;
			shareButton.GetComponent<CustomButton>().onHoldSpriteName = shareButtonMessengerSpritePressedName;
		}

		prevButton.PressReleasedCallBack = PrevDranevikClip;
		nextButton.PressReleasedCallBack = NextDranevikClip;

		recordInfo.SetActive (false);
		dranevikLibraryPanel.SetActive (false);

		// The saved value is a three-letter tag plus data, for example "Vem3" for library clip 3
		// or "Usr" followed by a full file path; "Non" is the default when nothing was saved.
		var startingSelection = PlayerPrefs.GetString ("SelectedClip","Non");

		switch (startingSelection.Substring(0,3))
		{
		case "Non":
			break;
		case "Mic":
			state = State.Record;
			break;
		case "Vem":
			currentDranevikSelection = int.Parse(startingSelection.Substring(3));
			// Clamps a saved index that no longer fits, for example "Vem9" with 5 clips becomes
			// index 4.
			if (currentDranevikSelection >= dranevikSelections.Length){
				currentDranevikSelection = dranevikSelections.Length-1;
			}
			// Hides the first library entry before showing the restored one, since only one entry
			// is meant to be visible.
			dranevikSelections[0].gameObject.SetActive(false);
			dranevikSelections[currentDranevikSelection].gameObject.SetActive(true);
			Selected(dranevikSelections[currentDranevikSelection]);
			state = State.Dranevik;
			break;
		case "Usr":
			// Errors are suppressed here, so a missing file at startup shows no popup and leaves
			// the selection unchanged.
			StartCoroutine(UserSoundSelected(startingSelection.Substring(3),true, false));
			break;
		}
		// This always tries to reload the cached recording quietly, with no popup and no prefs
		// write. With recordedCache set, it fills recordedSelection, which becomes the current
		// selection only when the restored state is Record.
		StartCoroutine(UserSoundSelected(Path.Combine(Application.temporaryCachePath, "userRecording.wav"), true, true));
	}

	/// <summary>
	/// A dimmed share button uses alpha about 0.64 and hides its glow; the available state is full
	/// alpha with the glow on.
	/// </summary>
	public void ShareButtonAvailable(bool available){
		if(available){
			this.shareButton.alpha = 1f;
			this.shareButtonGlow.SetActive(true);
		}else{
			this.shareButton.alpha = 0.6431373f;
			this.shareButtonGlow.SetActive(false);
		}
	}

	private enum State
	{
		None,
		Dranevik,
		Record,
		File
	}

	private State _state;

	/// <summary>
	/// The setter first undoes the visuals of the old state, then applies those of the new one, so
	/// assigning the current state again resets and reapplies its visuals. In Record the record
	/// button allows drag-out and stops its colour animation, and leaving Record restores both.
	/// </summary>
	private State state
	{
		get{
			return _state;
		}
		set{
			switch(_state){
			case State.Dranevik:
				dranevikLibraryPanel.SetActive (false);
				dranevikButton.spriteName = dranevikNormalSprite;
				break;
			case State.File:
				userButton.spriteName = userNormalSprite;
				break;
			case State.Record:
				recordButton.spriteName = recordNormalSprite;
				recordInfo.SetActive (false);
				recordButton.transform.parent.GetComponent<CustomButton> ().dragOutDisable = true;
				recordButton.transform.parent.GetComponent<CustomButton> ().colourAnimate = true;
				break;
			}

			_state = value;

			switch(_state){
			case State.Dranevik:
				dranevikLibraryPanel.SetActive (true);
				dranevikButton.spriteName = dranevikPressedSprite;
				break;
			case State.File:
				userButton.spriteName = userPressedSprite;
				break;
			case State.Record:
				recordButton.spriteName = recordPressedSprite;
				recordInfo.SetActive (true);
				recordButton.transform.parent.GetComponent<CustomButton> ().dragOutDisable = false;
				recordButton.transform.parent.GetComponent<CustomButton> ().colourAnimate = false;
				break;
			}}
	}

	/// <summary>
	/// Hides the current library entry, advances with wrap-around, and shows and selects the next
	/// one; with 5 clips, index 4 goes to 0.
	/// </summary>
	public void NextDranevikClip(GameObject obj, string data)
	{
		dranevikSelections [currentDranevikSelection].gameObject.SetActive (false);

		currentDranevikSelection ++;
		if (currentDranevikSelection == dranevikSelections.Length) {
			currentDranevikSelection = 0;
		}

		dranevikSelections [currentDranevikSelection].gameObject.SetActive (true);

		Selected (dranevikSelections [currentDranevikSelection]);

		PlayerPrefs.SetString ("SelectedClip", "Vem"+currentDranevikSelection);
	}

	/// <summary>
	/// Mirror of NextDranevikClip; with 5 clips, index 0 wraps to 4.
	/// </summary>
	public void PrevDranevikClip(GameObject obj, string data)
	{
		dranevikSelections [currentDranevikSelection].gameObject.SetActive (false);

		currentDranevikSelection --;
		if (currentDranevikSelection == -1) {
			currentDranevikSelection = dranevikSelections.Length-1;
		}

		dranevikSelections [currentDranevikSelection].gameObject.SetActive (true);

		Selected (dranevikSelections [currentDranevikSelection]);

		PlayerPrefs.SetString ("SelectedClip", "Vem"+currentDranevikSelection);
	}

	/// <summary>
	/// Makes the given selection current and reports to videoApp whether it holds a clip; the
	/// filename label is cleared when there is no clip.
	/// </summary>
	public void Selected(SoundClipSelection selection)
	{
		currentSelection = selection;  
		if (currentSelection.clip == null) {
			videoApp.ClipReady (false);
		} else {
			videoApp.ClipReady (true);
		}
		
		if (currentSelection == null || currentSelection.clip == null) {
			filenameDisplay.text = string.Empty;
		} else {
			filenameDisplay.text = currentSelection.filename;
		}

	}

	protected override void OnEnter ()
	{			
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("RecordScreen:Opened");
	}

	protected override void OnExit ()
	{
	}

	/// <summary>
	/// Library clips are identified by their game object name, the other sources by fixed strings,
	/// and "Error" covers State.None.
	/// </summary>
	public string ClipString()
	{
		switch (state) {
		case State.File:
			return "UserSound";
		case State.Record:
			return "UserRecording";
		case State.Dranevik:
			return currentSelection.gameObject.name;
		default:
			return "Error";
		}
	}

	/// <summary>
	/// The coroutine starts only if write-storage permission is already granted when this runs, so
	/// the first press may only trigger the request.
	/// </summary>
	void UserSoundsCallback(GameObject obj, string data)
	{
		CallNative.RequestPermission(CallNative.Permission.WRITE_EXTERNAL_STORAGE);
		if(Messaging.gotWriteStorageP)
		StartCoroutine(UserSoundsPer());
	}

	/// <summary>
	/// Waits until the end of the frame, then opens the album picker if the File tab is already
	/// active or no file has been loaded yet; either way the loaded selection becomes current.
	/// </summary>
	IEnumerator UserSoundsPer()
	{

		Debug.Log ("----- USER SOUNDS -----");

		yield return new WaitForEndOfFrame();

		if (state == State.File) {
			CallNative.RequestSoundFromAlbum ();
		} else {
			if (loadedSelection.clip == null) {
				CallNative.RequestSoundFromAlbum ();
			}
		}

		Selected (loadedSelection);
		state = State.File;
		
	}

	public IEnumerator UserSoundSelected(string filename, bool suppressError = false, bool recordedCache = false)
	{
		// Start download
        string url = "file://" + filename; 
        WWW www = new WWW(url);

        // Wait for download to complete
        yield return www;

        // Assign to new AudioClip
        if (www.error != null) {
			if (!suppressError) {
				Debug.Log (url);
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "Could not find: " + filename);
				DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), String.Format (Localization.Get ("kCouldNotFind"), stripPath (filename)), Localization.Get ("kOK"), new DRANEVIK.CustomButtonCB (DismissCB), null, null);
				Debug.LogError (www.error);
			}
		} else {
			// Files over 2,000,000 bytes are rejected only when errors are not suppressed.
			if (www.size > 2000000 && !suppressError) {
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "File too large: " + filename + " " + www.size + " bytes");
				DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), Localization.Get ("kFileTooLarge"), Localization.Get ("kOK"), new DRANEVIK.CustomButtonCB (DismissCB), null, null);
				yield break;
			}
			AudioClip newClip = null;
			// The extension match is case-sensitive, so "song.MP3" gives "MP3", matches no case,
			// and falls back to the untyped load below.
			switch (stripFiletype(filename)) {
			case "aif":
				newClip = www.GetAudioClip (false, false, AudioType.AIFF);
				break;
			case "aiff":
				newClip = www.GetAudioClip (false, false, AudioType.AIFF);
				break;
			case "mp3":
				newClip = www.GetAudioClip (false, false, AudioType.MPEG);
				break;
			case "mpeg3":
				newClip = www.GetAudioClip (false, false, AudioType.MPEG);
				break;
			case "mpeg":
				newClip = www.GetAudioClip (false, false, AudioType.MPEG);
				break;
			case "ogg":
				newClip = www.GetAudioClip (false, false, AudioType.OGGVORBIS);
				break;
			case "oga":
				newClip = www.GetAudioClip (false, false, AudioType.OGGVORBIS);
				break;
			case "wav":
				newClip = www.GetAudioClip (false, false, AudioType.WAV);
				break;
			}
			if (newClip == null) {
				newClip = www.GetAudioClip (false, false);
			}
			// Clips shorter than 0.01 seconds count as failed loads, the same as a null clip.
			if (newClip == null || newClip.length < 0.01f) {
				if (!suppressError) {
					GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "Error loading " + filename);
					Debug.LogError(www.error);
					DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), String.Format (Localization.Get ("kErrorLoading"), stripPath (filename)), Localization.Get ("kOK"), new DRANEVIK.CustomButtonCB (DismissCB), null, null);
					Debug.LogError (newClip);
				}
			} else {
				newClip.name = stripPath (filename);
				if (!suppressError) {
					DRANEVIK.SingletonComponent<DRANEVIK.AudioManager>.Instance.PlaySound (newClip, 1f);
				}
				if (recordedCache) {
					recordedSelection.clip = newClip;
					recordedSelection.length = newClip.length; 
					// A cached recording becomes current only if the screen is already in Record
					// state, so a quiet reload does not override another selection.
					if (state == State.Record)
						Selected (recordedSelection);
				} else {
					loadedSelection.clip = newClip;
					loadedSelection.filename = stripPath (filename);
					state = State.File;
					Selected (loadedSelection);
				}
				if (!suppressError) {
					// The full path is stored, so Start() can pass Substring(3) of the saved value
					// straight back into this method.
					PlayerPrefs.SetString ("SelectedClip", "Usr" + filename);
				}
			}
		}
	
	}

	/// <summary>
	/// Keeps the text after the last backslash or slash, for example "C:\a/b\c.wav" gives "c.wav".
	/// </summary>
	private string stripPath(string filename)
	{
		var split = filename.Split ('\\');
		var name = split [split.Length - 1];

		split = name.Split ('/');
		return split [split.Length - 1];
	}

	/// <summary>
	/// Returns the text after the last dot, or the whole string if there is no dot.
	/// </summary>
	private string stripFiletype(string filename)
	{
		var split = filename.Split ('.');
		return split [split.Length - 1];
	}

	void DranevikCallback(GameObject obj, string data)
	{
		state = State.Dranevik;
		dranevikSelections [currentDranevikSelection].gameObject.SetActive (true);
		Selected (dranevikSelections [currentDranevikSelection]);

		PlayerPrefs.SetString ("SelectedClip", "Vem"+currentDranevikSelection);
	}

	/// <summary>
	/// Recording starts only if record-audio permission is already granted at this call.
	/// </summary>
	void CheckRecordPermissionsCB(GameObject obj, string data)
	{
		CallNative.RequestPermission(CallNative.Permission.RECORD_AUDIO);
		if(Messaging.gotRecordP){
			AddMicPermissions();
		}
	}

	/// <summary>
	/// Does nothing unless the screen is already in Record state, so the first press on the record
	/// button only switches tabs. The clip uses the default device (null), does not loop, and lasts
	/// soundClipMaxLength seconds at soundClipFrequency.
	/// </summary>
	public void AddMicPermissions(){
		if (state != State.Record) {
			return;
		}

		state = State.Record;

		if (Microphone.devices.Length > 0) {
			AudioClip clip = Microphone.Start (null, false, soundClipMaxLength, soundClipFrequency);
			if (clip == null) {
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent (GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "No microphone detected ");
				DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), Localization.Get ("kNoMicrophoneDetected"), Localization.Get ("kOK"), new DRANEVIK.CustomButtonCB (DismissCB), null, null);
			} else {
				recordedClip = clip;
				// Setting recording and audioTick hands control to Update(), which fills the
				// spinner and stops the recording at the time limit.
				recording = true;
				audioTick = Time.time;

				recordSpinner.gameObject.SetActive (true);
				recordSpinner.fillAmount = 0;

				if(AnimationScreen.animationSelectedString!="Talk_Selfie")
				animationProvider.SetListen (true);
			}
		} else {
			GameAnalyticsSDK.GameAnalytics.NewErrorEvent (GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "No microphone detected ");
			DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), Localization.Get ("kNoMicrophoneDetected"), Localization.Get ("kOK"), new DRANEVIK.CustomButtonCB (DismissCB), null, null);
		}
	}

	/// <summary>
	/// Handles the two buttons of a popup: Button1 sets micPermision to true, Button2 sets it to
	/// false, and both close the popup.
	/// </summary>
	void RecordCallback(GameObject obj, string data)
	{	
		if (obj.name == "Button1") {
			DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.PopOff ();
			micPermision = true;
		}
		if (obj.name == "Button2") {
			DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.PopOff ();
			micPermision = false;
		}
	}

	void DismissCB(GameObject obj, string data)
	{
		DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.PopOff ();
	}

	/// <summary>
	/// When the screen is not yet in Record state, the press only switches to Record and returns.
	/// When it is already in Record, StopRecording() ends any recording in progress; it does
	/// nothing if no recording is running.
	/// </summary>
	void RecordReleasedCallback(GameObject obj, string data)
	{
		Selected (recordedSelection);
		PlayerPrefs.SetString ("SelectedClip", "Mic");
		
		
		if (state != State.Record) {
			state = State.Record;

			return;
		}

		state = State.Record;


		StopRecording();
	}

    void Update()
    {
		// Polls the launch source every frame and swaps the share button sprites only when it
		// changes.
		if (wasLaunchedFromMessenger != CallNative.WasLaunchedFromFacebookMessenger ()) {
			bool newLaunchType = CallNative.WasLaunchedFromFacebookMessenger ();
			if (newLaunchType) {
				shareButton.spriteName = shareButtonMessengerSpriteName;
				shareButton.GetComponent<CustomButton> ().onHoldSpriteName = shareButtonMessengerSpritePressedName;
			} else {
				shareButton.spriteName = "Share-btn_normal";
				shareButton.GetComponent<CustomButton> ().onHoldSpriteName = "Share-btn_pressed";
			}
			wasLaunchedFromMessenger = newLaunchType;
		}

		if (recording) {
			float timepassed = Time.time - audioTick;

			// For example, 6 seconds into a 12-second limit the spinner is half full; past 12
			// seconds the recording stops.
			if (timepassed > soundClipMaxLength) {
				StopRecording ();
			} else {
				recordSpinner.fillAmount = timepassed / soundClipMaxLength;
			}
		}
	}

	void StopRecording()
	{
		if (recording) {
			recording = false;

			if (Microphone.devices.Length > 0) {
				Microphone.End (null);
			}
            // The length is measured by wall-clock time rather than read from the clip, so it can
            // be shorter than the clip buffer.
            recordingLength = Time.time - audioTick;
			audioTick = 0;

			recordSpinner.gameObject.SetActive (false);

			animationProvider.SetListen (false);

			recordedSelection.clip = recordedClip;
			recordedSelection.length = recordingLength;

			Selected (recordedSelection);

			PlayerPrefs.SetString ("SelectedClip", "Mic");
			unsavedClip = true;
		}
	}

	private bool wasLaunchedFromMessenger;

	public string tempAudioFileLocation;

	void OnApplicationPause (bool pauseStatus)
	{
		if (unsavedClip) {
			unsavedClip = false;
			// Runs on every pause or resume call, but the unsavedClip flag lets only the first one
			// write the file, trimmed to the measured length.
			SavWav.Save ("userRecording.wav", SavWav.TrimToLength (recordedClip, recordingLength));
		}
	}
		
	bool recording = false;

	float audioTick;

	[ContextMenu("LoadUserSound")]
	public void LoadUserSound()
	{
		StartCoroutine(UserSoundSelected (tempAudioFileLocation, false, false));
	}

	/// <summary>
	/// Plays the current clip with the pitch from the slider; currentSelection must be set by
	/// Selected() first.
	/// </summary>
	public void PlaybackClip()
	{
		var pitch = GetPitch ();

		DRANEVIK.SingletonComponent<DRANEVIK.AudioManager>.Instance.PlaySound(currentSelection.clip, pitch);
	}

	public void PitchChanged(){
		// oldPitch starts at -1, so the first call reports a change unless the slider reads -1.
		if (oldPitch != pitchSlider.value) {
			oldPitch = pitchSlider.value;
			videoApp.DataModified();
		}
	}

	/// <summary>
	/// Returns null when the clip has no custom animation. If the segment durations add up to less
	/// than the clip length, an error is logged, but the animation is still returned.
	/// </summary>
	public DranevikMouthAnimator.AnimSegment[] GetCustomAnimation()
	{
		if (currentSelection.customAnimation == null || currentSelection.customAnimation.Length == 0) {
			return null;
		}
		float total = 0f;
		foreach (var x in currentSelection.customAnimation) {
			total += x.duration;
		}
		if (total < currentSelection.length) {
			Debug.LogError ("Animation too short: " + total + " should be " + currentSelection.length);
		}
		return currentSelection.customAnimation;
	}

	public float GetLength()
	{
		return currentSelection.length;
	}

	/// <summary>
	/// Maps the slider to a pitch that is 1 at the midpoint. At or above 0.5 it is (s+0.5)², so 0.5
	/// gives 1 and 1 gives 2.25. Below 0.5 it is (s·0.585786+0.707107)², so 0 gives 0.5 and the two
	/// halves meet at 1.
	/// </summary>
	public float GetPitch()
	{
		if (pitchSlider == null) {
			Debug.LogError("Error, pitch slider not set");
		}

		float slider = pitchSlider.value;
	
		if (slider >= 0.5f) {
			slider += 0.5f;
			slider *= slider;
		} else {
			slider *= 0.585786f;
			slider += 0.707106781186548f;
			slider *= slider;
		}

		return slider;
	}
}
