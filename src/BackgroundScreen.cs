using System.Collections;
using System.IO;
using UnityEngine;
using DRANEVIK;

/// <summary>
/// The background choice: a preset from the scroll view (each button's icon texture is the
/// background) or a picture from the album. Saved as "SelectedBackground": "Pre" plus the index,
/// or "Usr" plus the picture's path.
/// </summary>
public class BackgroundScreen : SubScreen {

	public static string backgroundSelectedString = "Default";

	public UIScrollView scrollView;
	public BackgroundImage backgroundImage;
	public CustomButton userImageButton;
	public Color selectedColour;

	private Color unselectedColour;
	private int currentSelection;

	void Start () {
		base.Start();

		unselectedColour = scrollView.transform.GetChild(0).GetComponent<UISprite>().color;
		ResetScrollView(scrollView);

		for(int i = 0; i != scrollView.transform.childCount; ++i) {
			Transform trans = scrollView.transform.GetChild(i);
			CustomScrollButton button = trans.GetComponent<CustomScrollButton>();
			button.PressReleasedCallBack = PresetCallback;
			button.Index = i;
			button.Data = trans.GetChild(0).GetComponent<UITexture>().mainTexture.name;
		}
		userImageButton.PressReleasedCallBack = UserImageCallback;

		StartCoroutine(Restore());
	}

	/// <summary>
	/// Waits a frame, so BackgroundImage has started.
	/// </summary>
	IEnumerator Restore() {
		yield return null;
		string saved = PlayerPrefs.GetString("SelectedBackground", "Pre0");
		if(saved.StartsWith("Usr")) {
			UserImageSelected(saved.Substring(3), true);
		} else {
			int index = int.Parse(saved.Substring(3));
			ShowPreset(index < scrollView.transform.childCount ? index : 0);
		}
	}

	void PresetCallback(int index, string data) {
		ShowPreset(index);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BackgroundScreen:Set:" + data);
		PlayerPrefs.SetString("SelectedBackground", "Pre" + index);
		videoApp.DataModified();
	}

	void ShowPreset(int index) {
		Highlight(index);
		Texture2D tex = scrollView.transform.GetChild(index).GetChild(0).GetComponent<UITexture>().mainTexture as Texture2D;
		backgroundImage.SetDranevikTexture(tex, tex.width, tex.height, true);
		backgroundSelectedString = tex.name;
	}

	/// <summary>
	/// index -1 clears the highlight, for a user picture.
	/// </summary>
	void Highlight(int index) {
		scrollView.transform.GetChild(currentSelection).GetComponent<UISprite>().color = unselectedColour;
		currentSelection = index < 0 ? 0 : index;
		if(index >= 0) {
			scrollView.transform.GetChild(currentSelection).GetComponent<UISprite>().color = selectedColour;
		}
	}

	void UserImageCallback(GameObject obj, string data) {
		CallNative.RequestPictureFromAlbum();
	}

	/// <summary>
	/// The album's answer (Messaging.PictureReturnedFromAlbum); suppressError is set when
	/// restoring at start, where a picture that is gone gives preset 0.
	/// </summary>
	public void UserImageSelected(string path, bool suppressError) {
		Texture2D tex = CallNative.LoadImageFromFile(path);
		if(tex == null) {
			if(!suppressError) {
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, "Could not find: " + path);
				SingletonComponent<UIManager>.Instance.CreateOneButtonPopUp(Localization.Get("kError"), string.Format(Localization.Get("kCouldNotFind"), Path.GetFileName(path)), Localization.Get("kOK"), DismissCB);
			} else {
				ShowPreset(0);
			}
			return;
		}
		Highlight(-1);
		backgroundImage.SetUserTexture(tex, 0);
		backgroundSelectedString = "UserImage";
		if(!suppressError) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BackgroundScreen:Set:UserImage");
			PlayerPrefs.SetString("SelectedBackground", "Usr" + path);
			videoApp.DataModified();
		}
	}

	void DismissCB(GameObject obj, string data) {
		SingletonComponent<UIManager>.Instance.PopOff();
	}

	protected override void OnEnter() {
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BackgroundScreen:Opened");
	}
}
