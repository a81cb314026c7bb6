/*
 * Top-level controller that switches sub-screens, runs the preview recording and gates sharing.
 * The first Update calls SetUp, which restores the saved screen and wires the selector and the go
 * button. Finish starts an Everyplay recording. Once RecordingStarted fires, the clip, the mouth
 * animation and the particles play while playbackTimer counts down. ClipReady and ModelChosen feed
 * DataModified, which recomputes readiness and blocks sharing until a fresh preview has run.
 */
using UnityEngine;
using DRANEVIK;

[RequireComponent(typeof(AudioSource))]
public class VideoApp : MonoBehaviour {

	public UIPanel mPanel;

	private UIManager mUiMan;

	private int _currentScreen = -1;

	public SelectionIterator selectionIterator;

	public SubScreen[] subScreens;
	public ShareScreen shareScreen;
	public AnimationProvider animationProvider;

	bool inited = false;

	public int startingIndex;

	public UISprite goButton;
	public TextAsset localisation;

	public string onLayer, offLayer;
	public int onLayerValue, offLayerValue;

	/// <summary>
	/// playbackTimer is -1 when idle; playbackEnding records that the last animationEndTime seconds
	/// have begun.
	/// </summary>
	private bool playbackEnding = false;
	private float playbackTimer = -1;
	public float animationEndTime = 0.5f;

	public RecordScreen recordScreen;

	/// <summary>
	/// Set when Everyplay reports it is not ready; after one second, Update clears the app data and
	/// offers a restart.
	/// </summary>
	bool readyForRecordingFalseCalled = false;
	float readyForRecordingTimer = 0f;

	public UISprite shareButton;

	int selectionChanged = -1;

	bool ready = false;

	bool clipRecorded = false;

	bool modelChosen = false;

	float waitingForEveryplayRecordingStartedTimer = -1f;

	/// <summary>
	/// True only after a preview has started since the last data change; the share button checks
	/// it.
	/// </summary>
	bool shareReady = false;

	public UISprite recordScreenSpinner;

	public GameObject kamcordObject;

	void Awake() {

		Application.targetFrameRate = 60;

		GameAnalyticsSDK.GameAnalytics.SettingsGA.VerboseLogBuild = false;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Localization.LoadCSV(localisation, false);

		onLayerValue = LayerMask.NameToLayer(onLayer);
		offLayerValue = LayerMask.NameToLayer(offLayer);

		// Each screen is activated so that its Start runs and hides it through IsCurrent.
		foreach(SubScreen subScreen in subScreens) {
			subScreen.gameObject.SetActive(true);
		}
		shareScreen.gameObject.SetActive(true);

		shareButton.GetComponent<CustomButton>().PressReleasedCallBack = ShareButtonCallback;

		readyForRecordingFalseCalled = false;
		Everyplay.ReadyForRecording += ReadyForRecording;
		AudioSettings.outputSampleRate = 44100;
	}


	void OnDestroy() {
		Everyplay.ReadyForRecording -= ReadyForRecording;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// SetUp waits for the first frame so that every component's Awake and Start have already
		// run.
		if(!inited) {
			inited = true;
			SetUp();
		}


		if(selectionChanged != -1) {
			CurrentScreen = selectionChanged;
			selectionChanged = -1;
		}

		// Example: length 4, pitch 2 and animationEndTime 0.5 give a 2.5 s timer. When 0.5 s
		// remain, the animation and mouth stop once. At zero, the recording stops and the screen
		// and selector come back.
		if(playbackTimer >= 0) {
			playbackTimer -= Time.deltaTime;
			if(playbackTimer <= animationEndTime) {
				if(!playbackEnding) {
					playbackEnding = true;
					animationProvider.SetActive(false);
					Model.Instance.mouthAnimator.End();
				}
				if(playbackTimer <= 0) {
					playbackTimer = -1;
					StopRecording();
					selectionIterator.gameObject.SetActive(true);
					subScreens[_currentScreen].IsCurrent = true;
				}
			}
		}

		// If Everyplay has not confirmed the start within the 2 s set by StartRecording, the
		// attempt is abandoned, the UI is restored and an error is shown.
		if(waitingForEveryplayRecordingStartedTimer != -1) {
			waitingForEveryplayRecordingStartedTimer -= Time.deltaTime;
			if(waitingForEveryplayRecordingStartedTimer <= 0) {
				Everyplay.StopRecording();

				Everyplay.RecordingStarted -= RecordingStarted;

				waitingForEveryplayRecordingStartedTimer = -1;
				StopRecording();
				selectionIterator.gameObject.SetActive(true);
				subScreens[_currentScreen].IsCurrent = true;

				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), Localization.Get ("kNoEveryPlay3"), Localization.Get ("kOK"), DismissCB);

			}
		}


		// Runs once per false report: after a full second with no true report, the app data is
		// cleared, a restart is offered and an error event is logged.
		if(readyForRecordingFalseCalled) {
			readyForRecordingTimer += Time.deltaTime;
			if(readyForRecordingTimer >= 1f) {

				CallNative.ClearApplicationData();

				readyForRecordingFalseCalled = false;
				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateTwoButtonPopUp (Localization.Get("kWarning"), Localization.Get ("kNoEveryPlay2"), Localization.Get ("kRestartNow"), Localization.Get ("kLater"), RestartAppCallback);
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "Everyplay is not supported!");
			}
		}

	}

	void RestartAppCallback(GameObject obj, string data) {
		DRANEVIK.SingletonComponent<UIManager>.Instance.PopOff();

		if(obj.name == "Button1") {
			CallNative.RestartApp();
		}

	}

	

	void ShareButtonCallback(GameObject obj, string data) {
		// Sharing needs a started preview. When the app was launched from Facebook Messenger, the
		// video is sent straight back there and the share screen is skipped.
		if(shareReady == true) {
			if(CallNative.WasLaunchedFromFacebookMessenger()) {
				string address = ShareScreen.GetVideoFilename();
				if(address == null) {
					DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), Localization.Get ("kVideoRecordError"), Localization.Get ("kOK"), DismissCB);
					return;
				} 
				CallNative.SendToFacebookMessengerWithVideoAttachment(string.Empty,
				                                               	string.Format(Localization.Get("kFacebookMessage"), string.Empty, ShareScreen.appStoreUrl),
				                                               	address);
			} else {
				// Swaps the current sub-screen for the share screen and hides the selector icons;
				// Back reverses these steps.
				selectionIterator.ShowIcons(false);
				shareScreen.IsCurrent = true;
				selectionIterator.header.text = Localization.Get(shareScreen.headerStringKey);
				subScreens[_currentScreen].IsCurrent = false;
				
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Share:Clip:" + recordScreen.ClipString());
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Share:Background:" + BackgroundScreen.backgroundSelectedString);
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Share:Animation:" + AnimationScreen.animationSelectedString);
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Share:Dranevik:" + DranevikSelector.DranevikSelectedReadableString());
			}
		} else {
			DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kCantShare"), Localization.Get ("kCantShareMsg"), Localization.Get("kOK"), DismissCB);
		}
	}

	public void SetUp() {
		mUiMan = SingletonComponent<Manager>.Instance.uiMan;
		
		mPanel.ResetAndUpdateAnchors();
		selectionIterator.onSelected.Add(new EventDelegate(OnSelectionChanged));
		
		// The screen index saved in PlayerPrefs wins over the inspector value when present.
		startingIndex = PlayerPrefs.GetInt("CurrentScreen", startingIndex);
		selectionIterator.Selected(null, startingIndex.ToString());

		goButton.GetComponent<CustomButton>().PressReleasedCallBack = Finish;
	}

	public void OnSelectionChanged() {

		CurrentScreen = selectionIterator.CurrentIndex;
	}

	public void GoNext() {
		CurrentScreen ++;
	}

	public void ClipReady(bool ready) {
		clipRecorded = ready;

		DataModified();
	}

	public void ModelChosen()
	{
		modelChosen = true;

		DataModified();
	}

	/// <summary>
	/// Any change to the clip or the model revokes sharing, so a new preview must run before the
	/// share screen is offered.
	/// </summary>
	public void DataModified() {
		
		CheckReady();

		shareReady = false;
		recordScreen.ShareButtonAvailable(false);
		shareScreen.DataModified();
	}

	void CheckReady()
	{
		// The go button turns white only when both a model and a clip are present, and grey
		// otherwise.
		if(modelChosen && clipRecorded) {
			ready = true;

			goButton.color = Color.white;

		} else {
			ready = false;
			goButton.color = Color.grey;
		}
	}

	void DismissCB (GameObject obj, string data) {
		DRANEVIK.SingletonComponent<UIManager>.Instance.PopOff();
	}

	void Finish(GameObject obj, string data) {

		// Without write-storage permission, nothing happens at all.
		if(Messaging.gotWriteStorageP) {
		if(ready) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Preview:Clip:" + recordScreen.ClipString());
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Preview:Background:" + BackgroundScreen.backgroundSelectedString);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Preview:Animation:" + AnimationScreen.animationSelectedString);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Preview:Dranevik:" + DranevikSelector.DranevikSelectedReadableString());

			// Without Everyplay support, both the popup's button and its dismissal call
			// RecordingStarted, so the preview still plays but no recording is started.
			if(Everyplay.IsRecordingSupported()) {
				Debug.Log("l: " + recordScreen.GetLength() + " p: " + recordScreen.GetPitch());
				PreRecording();
				StartRecording();
			} else {
				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kWarning"), Localization.Get ("kNoEveryPlay"), Localization.Get ("kOK"), RecordingStarted, null, RecordingStarted);
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "Everyplay is not supported!");
			}
			
		} else {
			
			// If the model is chosen, the clip is missing; if the clip is recorded, the model is
			// missing; if neither, both are missing.
			string msg = "kNoClipOrDranevik";
			
			if(modelChosen) {
				msg = "kNoSoundClipRecorded";
			} else if(clipRecorded) {
				msg = "kNoDranevikSelected";
			}
			
			mUiMan.CreateOneButtonPopUp (Localization.Get ("kNotYet"), Localization.Get (msg), Localization.Get ("kOK"), DismissCB);
		}
		}
	}

	public void Back() {
		shareScreen.IsCurrent = false;
		selectionIterator.ShowIcons(true);
		subScreens[_currentScreen].IsCurrent = true;
		selectionIterator.header.text = Localization.Get(subScreens[_currentScreen].headerStringKey);
		
	}

	/// <summary>
	/// Rejects indexes past the array, and null slots, with a logged error. On success, the old
	/// screen is hidden before the new one is shown and the header is updated.
	/// </summary>
	int CurrentScreen {
		get {
			return _currentScreen;
		} set {
			if(_currentScreen == value) {
				return;
			}

			if(value >= subScreens.Length || subScreens[value] == null)
			{
				Debug.LogError("Invalid index: " + value);
				return;
			}

			if(_currentScreen != -1) {
				subScreens[_currentScreen].IsCurrent = false;
			}
			selectionIterator.CurrentIndex = value;
			selectionIterator.header.text = Localization.Get(subScreens[value].headerStringKey);
			subScreens[value].IsCurrent = true;
			_currentScreen = value;
		}
	}

	void PreRecording()
	{
		subScreens[_currentScreen].IsCurrent = false;
		selectionIterator.gameObject.SetActive(false);
	}

	void RecordingStarted (GameObject obj, string data) {
		DRANEVIK.SingletonComponent<UIManager>.Instance.PopOff();
		PreRecording();
		RecordingStarted();
	}

	/// <summary>
	/// Also reached directly when recording is unsupported. Clearing the timer and the handler
	/// keeps the 2 s timeout from aborting this run.
	/// </summary>
	void RecordingStarted() {
		Debug.Log(recordScreen.ClipString());
		Debug.Log (BackgroundScreen.backgroundSelectedString);
		Debug.Log (AnimationScreen.animationSelectedString);
		Debug.Log (DranevikSelector.DranevikSelectedReadableString());

		waitingForEveryplayRecordingStartedTimer = -1;
		Everyplay.RecordingStarted -= RecordingStarted;
		recordScreen.PlaybackClip();
		animationProvider.SetActive(true);
		AnimationProvider.ActiveParticles(true);
		Model.Instance.mouthAnimator.Start(recordScreen.GetLength(), recordScreen.GetPitch(), AnimationProvider.GetAnimation(), recordScreen.GetCustomAnimation());
		// Playback lasts length divided by pitch, plus animationEndTime for the closing animation.
		playbackTimer = recordScreen.GetLength()/recordScreen.GetPitch() + animationEndTime;
		playbackEnding = false;

		// Sharing is unlocked as soon as the preview starts, not when it ends.
		recordScreen.ShareButtonAvailable(true);
		shareReady = true;

	}

	void StartRecording() {
		Everyplay.RecordingStarted += RecordingStarted;
		waitingForEveryplayRecordingStartedTimer = 2f;
		Everyplay.StartRecording();

	}

	/// <summary>
	/// A true report unsubscribes for good and cancels a pending false one; a false report restarts
	/// the one-second countdown in Update.
	/// </summary>
	void ReadyForRecording(bool enabled) {
		if(enabled) {
			Everyplay.ReadyForRecording -= ReadyForRecording;
			readyForRecordingFalseCalled = false;
		} else {
			readyForRecordingFalseCalled = true;
			readyForRecordingTimer = 0f;
		}


		Debug.Log ("Ready or not: " + enabled);
	}

	void StopRecording() {
		Everyplay.StopRecording();
		AnimationProvider.ActiveParticles(false);
	}

	string output;
	/// <summary>
	/// Builds a recursive listing of the files under location in output and logs it as one message.
	/// </summary>
	void OutputDirectory(string location) {
		Debug.Log("Outputting: " + location);
		output = string.Empty;
		PrintDirectory(location);
		Debug.Log (output);
	}

	/// <summary>
	/// Files are listed before subfolders are descended into. Failures are appended to the listing
	/// instead of thrown, so one unreadable folder does not stop the walk.
	/// </summary>
	void PrintDirectory(string location) {
		try {
		foreach(string str in System.IO.Directory.GetFiles(location)) {
			output += "\n" + str;
		}
		} catch(System.Exception ex) {
			output += "\nexception while looking for files in " + location + " " + ex.Message;
		}
		try{
		foreach(string str in System.IO.Directory.GetDirectories(location)) {
			PrintDirectory(str);
		}
		} catch(System.Exception ex) {
			output += "\nexception while looking for directories in " + location + " " + ex.Message;
		} 
	}

}
