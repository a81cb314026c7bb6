using System.Collections.Generic;
using UnityEngine;
using DRANEVIK;
using GoogleMobileAds.Api;

/// <summary>
/// The row of screen icons under the header; icon i selects subscreen i. Also owns the ad banner.
/// </summary>
public class SelectionIterator : MonoBehaviour {

	public CustomButton[] icons;
	public UILabel header;
	public List<EventDelegate> onSelected = new List<EventDelegate>();

	public Color selectedColour = Color.white;
	public Color unselectedColour = Color.grey;

	public string adUnitId;

	static string bannerAdUnitId;
	static BannerView bannerView;

	int currentIndex = -1;

	void Awake() {
		bannerAdUnitId = adUnitId;
		for(int i = 0; i != icons.Length; i++) {
			icons[i].Data = i.ToString();
			icons[i].PressReleasedCallBack = Selected;
		}
	}

	public void Selected(GameObject obj, string data) {
		CurrentIndex = int.Parse(data);
		EventDelegate.Execute(onSelected);
	}

	/// <summary>
	/// Highlights that icon and saves it as "CurrentScreen", the screen the next start opens.
	/// </summary>
	public int CurrentIndex {
		get {
			return currentIndex;
		} set {
			currentIndex = value;
			for(int i = 0; i != icons.Length; i++) {
				icons[i].GetComponent<UISprite>().color = i == value ? selectedColour : unselectedColour;
			}
			PlayerPrefs.SetInt("CurrentScreen", value);
		}
	}

	public void ShowIcons(bool show) {
		foreach(CustomButton icon in icons) {
			icon.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// The banner is made and its ad requested the first time a screen shows it.
	/// </summary>
	public static void ShowBanner() {
		if(bannerView == null) {
			bannerView = new BannerView(bannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
			bannerView.LoadAd(new AdRequest.Builder().Build());
		}
		bannerView.Show();
	}

	public static void HideBanner() {
		if(bannerView != null) {
			bannerView.Hide();
		}
	}
}
