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
		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			AdUnitId = adUnitId;
			Position = position;
		}

		public string AdUnitId { get; private set; }
		public AdPosition Position { get; private set; }
		public bool IsVisible { get; private set; }

		public void LoadAd(AdRequest request)
		{
			Debug.Log("Ad banner " + AdUnitId + ": ad requested (nothing is fetched)");
		}

		public void Show()
		{
			if (!IsVisible) Debug.Log("Ad banner shown at the " + Position.ToString().ToLowerInvariant());
			IsVisible = true;
		}

		public void Hide()
		{
			if (IsVisible) Debug.Log("Ad banner hidden");
			IsVisible = false;
		}
	}
}
