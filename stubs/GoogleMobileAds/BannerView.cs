// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): a banner that is shown or hidden; no ad is
// fetched (LoadAd only logs) and nothing is drawn.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdSize
	{
		SmartBanner,
	}

	public enum AdPosition
	{
		Bottom,
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		readonly string adUnitId;
		readonly AdPosition position;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.position = position;
		}

		public bool IsVisible { get; private set; }

		public void LoadAd(AdRequest request)
		{
			Debug.Log("Ad banner " + adUnitId + ": ad requested (nothing is fetched)");
		}

		public void Show()
		{
			if (!IsVisible) Debug.Log("Ad banner shown at the " + position.ToString().ToLowerInvariant());
			IsVisible = true;
		}

		public void Hide()
		{
			if (IsVisible) Debug.Log("Ad banner hidden");
			IsVisible = false;
		}
	}
}
