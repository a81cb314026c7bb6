/*
 * Share screen that finds the newest recorded video in the cache and either sends it to a share
 * target or saves a named copy. The GameObject name of each share button picks the target in
 * ShareButtonCB. The name field gives the file name, and an empty field becomes video. Saving goes
 * through Save, after an overwrite prompt when the file already exists. GetVideoFilename is static
 * and VideoApp also uses it for direct sharing.
 */
using UnityEngine;
using DRANEVIK;
using System.IO;

public class ShareScreen : SubScreen
{
	public GameObject[] shareButtons;
	public GameObject backButton;
	public CustomButton deleteTextButton;
	public UIInput nameField;
	public UILabel nameLabel;

	/// <summary>
	/// Set after a successful copy and cleared each time the screen is entered.
	/// </summary>
	bool saved = false;

	/// <summary>
	/// Video path handed to the share calls; it stays null until a share button other than Save or
	/// EveryPlay is pressed.
	/// </summary>
	string newAddress = null;
	string movedAddress = null;

	public static string appStoreUrl = "https://play.google.com/store/apps/details?id=com.DRANEVIK.VMV";

	void Start () {
	
		base.Start();
		// The first two child labels of every share button hold localisation keys in the editor,
		// and they are replaced with the translated text here.
		foreach (GameObject obj in shareButtons) {
			CustomButton button = obj.GetComponent<CustomButton>();
			button.PressReleasedCallBack = ShareButtonCB;
			UILabel headerLabel = obj.transform.GetChild (0).GetComponent<UILabel> ();
			headerLabel.text = Localization.Get (headerLabel.text);
			UILabel labelLabel = obj.transform.GetChild (1).GetComponent<UILabel> ();
			labelLabel.text = Localization.Get (labelLabel.text);
		}
		backButton.GetComponent<CustomButton>().PressReleasedCallBack = BackButtonCB;
		UILabel nameLabel = nameField.transform.GetChild (0).GetComponent<UILabel> ();
		string enterFilename = Localization.Get ("kEnterFilename");
		nameLabel.text = enterFilename;
		nameField.defaultText = enterFilename;
		deleteTextButton.CallBack = DeleteTextButtonCB;


	}

	protected override void OnEnter ()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ShareScreen:Opened");
		saved = false;
	}

	/// <summary>
	/// Called when the clip or model changes; it drops the path of the earlier video.
	/// </summary>
	public void DataModified() {

		newAddress = null;
	}

	protected override void OnExit ()
	{

	}

	public void FilenameEdited() {
	}
	void Update () {
	
	}

	void DeleteTextButtonCB(GameObject obj, string data) {
		nameField.value = string.Empty;
	}

	void ShareButtonCB(GameObject obj, string data) {
		string address = GetVideoFilename();

		// A missing recording stops here with an error popup before any target is contacted.
		if(address == null) {
			DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kError"), Localization.Get ("kVideoRecordError"), Localization.Get ("kOK"), DismissCB);
			return;
		} 
		string givenName = nameField.value;
		if(givenName == string.Empty) {
			givenName = "video";
		}
		Debug.Log ("Name: " + nameField.value);
		// Save logs its own analytics event inside Save, and only on success. EveryPlay is given
		// no file path, so newAddress is set only for the remaining targets.
		if(obj.name != "Save") {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ShareScreen:Exported:" + obj.name);
			if(obj.name != "EveryPlay") {
				newAddress = address;
			}
		}
		try {

			string dranevikLink = Localization.Get ("kDranevikVideoLinkAlias");
			
			string dranevikLinkHtmlTag = "<a href=\"" + appStoreUrl + "\" target=\"_blank\">" + dranevikLink + "</a>";
			string url = appStoreUrl;
		// The pressed button's GameObject name picks the target; an unknown name only logs an
		// error.
		switch(obj.name) {
		case "AnyShare":
			CallNative.SendToAnyShareVideo(string.Empty,
			                               string.Format(Localization.Get("kEmailHeader"), givenName), 
			                               	newAddress);
			break;
		case "EveryPlay":
			Everyplay.SetMetadata("Name", givenName);
			Everyplay.ShowSharingModal();
			break;
		case "Youtube":
			CallNative.SendToYoutubeWithVideoAttachment(string.Empty,
			                                            string.Format(Localization.Get("kEmailHeader"), givenName),
			                               	newAddress);
			break;
		case "Instagram":
			CallNative.SendToInstagramWithVideoAttachment(string.Empty,
			                                              string.Format(Localization.Get("kEmailHeader"), givenName),
			                               	newAddress);
			break;
		case "Email":
			// Email is the only target given a separate body argument, and that body is built from
			// the store link.
			CallNative.SendEmailWithAttachment(string.Empty,
			                                   string.Format(Localization.Get("kEmailHeader"), givenName),
			                               	string.Format(Localization.Get("kEmailBody"), url),
			                               	newAddress);
			break;
		case "GooglePlus":
			CallNative.SendToGooglePlusWithVideoAttachment(string.Empty, string.Format(Localization.Get("kEmailHeader"), givenName), newAddress);
			break;
		case "Facebook":
			int sdkLevel = DranevikScreen.GetSDKLevel();
			// At API level 22 or lower nothing extra happens; above it a warning popup is shown.
			// The video is sent to Facebook in both cases.
			if(sdkLevel <= 22) {
				// do nothing
			} else {
				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get ("kWarning"), string.Format(Localization.Get ("kFacebookAndroid6Warning")), Localization.Get("kOK"), DismissCB);
			}
			CallNative.SendToFacebookWithVideoAttachment(string.Empty,
			                               	string.Format(Localization.Get("kFacebookMessage"), givenName, url),
			                               	newAddress);
			break;
		case "FacebookMessenger":
			CallNative.SendToFacebookMessengerWithVideoAttachment(string.Empty,
			                               	string.Format(Localization.Get("kFacebookMessage"), givenName, url),
			                               	newAddress);
			break;
		case "Save":
			// Example: a videos dir ending in /Movies and the name clip give the target path
			// dir/clip.mp4 and the displayed path /Movies/clip.mp4, because Substring keeps the
			// last slash.
			string animDir = CallNative.GetVideosDir();
			string animLocation = animDir + "/" + givenName + ".mp4";
			string movedAddress = animDir.Substring(animDir.LastIndexOf("/")) + "/" + givenName + ".mp4";

			// An existing file triggers a yes/no prompt, and OverwriteCB saves only when Button1
			// is pressed.
			if(File.Exists(animLocation)) {
				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateTwoButtonPopUp (Localization.Get("kFileAlreadyExists"),
				                                                                   	string.Format(Localization.Get("kFileAlreadyExistsMessage"), movedAddress),
				                                                                   	Localization.Get ("kYes"), 
				                                                                   	Localization.Get("kNo"),
				                                                                   	OverwriteCB, null, DismissCB);
			} else {
				Save();
			}
			break;
		default:
			Debug.LogError("Unrecognised share type: " + obj.name);
			break;

		}
		} catch(System.NullReferenceException e) {

			Debug.LogError(e.ToString());

			DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp ("Unknown error", e.ToString(), "OK", DismissCB);
		}
		
	}

	/// <summary>
	/// Works out the source and target again from scratch, since OverwriteCB calls it with no
	/// arguments.
	/// </summary>
	void Save() {
		string cameraLocation = GetVideoFilename();

		string animDir = CallNative.GetVideosDir();
		string givenName = nameField.value;
		if(givenName == string.Empty) {
			givenName = "video";
		}
		string animLocation = animDir + "/" + givenName + ".mp4";
		string movedAddress = animDir.Substring(animDir.LastIndexOf("/")) + "/" + givenName + ".mp4";
		try {
			// Overwriting is allowed because an existing file was already confirmed at the prompt.
			// A null source from GetVideoFilename makes File.Copy throw, and that case ends in the
			// generic failure message.
			File.Copy(cameraLocation, animLocation, true);
			CallNative.RefreshGallery(animLocation);
			DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get("kVideoSaved"),
			                                                                   	string.Format(Localization.Get("kVideoSavedMessage"), movedAddress),
			                                                                   	Localization.Get ("kOK"), DismissCB);
			saved = true;

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ShareScreen:Exported:Save");
		} catch(System.Exception e) {
			Debug.LogError(e.Message);
			// Permission failures get their own message; every other error, including a missing
			// source, gets the generic one.
			if(e is System.UnauthorizedAccessException) {
				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get("kError"),
				                                                                   	Localization.Get("kSaveFailedUnauthorised"),
				                                                                   	Localization.Get ("kOK"), DismissCB);
			} else {
				DRANEVIK.SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp (Localization.Get("kError"),
				                                                                   	Localization.Get("kSaveFailedMessage"),
				                                                                   	Localization.Get ("kOK"), DismissCB);
			}
		} 
	}

	/// <summary>
	/// Closes the prompt first; Button1 is the confirming choice and runs Save.
	/// </summary>
	void OverwriteCB (GameObject obj, string data) {
		DRANEVIK.SingletonComponent<UIManager>.Instance.PopOff();
		if(obj.name == "Button1") {
			Save();
		}
	}

	void DismissCB (GameObject obj, string data) {
		DRANEVIK.SingletonComponent<UIManager>.Instance.PopOff();
	}

	void BackButtonCB(GameObject obj, string data) {
		videoApp.Back();
	}

	void BackButtonConfirmCB(GameObject obj, string data) {
		DRANEVIK.SingletonComponent<UIManager>.Instance.PopOff();
		if(obj.name == "Button1") {
			videoApp.Back();
		}
	}


	/// <summary>
	/// Returns the path of screen-0.mp4 inside the newest session folder, or null on any failure;
	/// all exceptions are caught and logged.
	/// </summary>
	public static string GetVideoFilename() {
		try{
			// Three locations are tried in turn: the Unity temporary cache, the directory from
			// CallNative.GetCacheDir, then a fixed sdcard path. If all three throw, the result is
			// null.
			string path = Application.temporaryCachePath + "/sessions";
			string[] dirs = null;
			try {
				dirs = Directory.GetDirectories(path);
			} catch (System.Exception ex){
				Debug.LogError("Could not open cachepath/sessions " + path);
				Debug.LogError(ex);

				try {
					dirs = Directory.GetDirectories(CallNative.GetCacheDir() + "/sessions");
				} catch (System.Exception ex2) {
					Debug.LogError("Could not open cache/sessions ");
					Debug.LogError(ex2);
					
					try{
						dirs = Directory.GetDirectories("./sdcard/Android/data/com.DRANEVIK.VMV/cache/sessions");
					} catch (System.Exception ex3) {
						Debug.LogError("Could not open cache ");
						Debug.LogError(ex3);
						return null;
					}
				}
			}

			if(dirs == null) {
				Debug.LogError ("Could not find folder " + path);
				return null;
			}
			
			if(dirs.Length == 0) {
				Debug.LogError ("There are " + dirs.Length + " directories in " + path);
				return null;
			}

			string sessionsAddress = null;
			// With several session folders, the one with the latest UTC last-write time wins;
			// ticks of 100 and 200 pick the second.
			if(dirs.Length != 1) {
				long latestTicks = 0;
				int latestIndex = -1;
				for(int i = 0; i != dirs.Length; i++) {
					long ticks = Directory.GetLastWriteTimeUtc(dirs[i]).Ticks;
					if(ticks > latestTicks) {
						latestTicks = ticks;
						latestIndex = i;
					}
				}

				sessionsAddress = dirs[latestIndex];

			} else {
				sessionsAddress = dirs[0];
			}

			
			sessionsAddress += "/screen-0.mp4";
			
			if(File.Exists(sessionsAddress) == true) {
				return sessionsAddress;
			} else {
				// For diagnosis, the failure log includes data.json from the first listed folder
				// when that file exists.
				string jsonLoc = dirs[0] + "/data.json";
				if(File.Exists(jsonLoc)) {
					Debug.LogError("File does not exist: " + sessionsAddress + " Json:" + File.ReadAllText(jsonLoc));
				} else {
					Debug.LogError ("File does not exist: " + sessionsAddress + " No json");
				}
				return null;
			}
			
		} catch (System.Exception ex) {
			Debug.LogError ("Get video threw error: " + ex.ToString());
			return null;
		}
	}
}
