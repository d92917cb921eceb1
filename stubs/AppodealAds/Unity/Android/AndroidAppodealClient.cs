/*
 * Stand-in for the Appodeal ad network: no ad is fetched or drawn. Once initialized, the ad types
 * asked for count as loaded; show raises the listener calls a real ad would (banner shown;
 * interstitial shown and closed; rewarded video shown, finished and closed) and logs the ad.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Android
{
	public class AndroidAppodealClient : IAppodealAdsClient
	{
		/// <summary>Whether the bottom banner is on screen.</summary>
		public static bool bannerVisible;

		private int initializedTypes;
		private IBannerAdListener bannerListener;
		private IInterstitialAdListener interstitialListener;
		private IRewardedVideoAdListener videoListener;

		public void initialize(string appKey, int adTypes)
		{
			initializedTypes = adTypes;
			Debug.Log("Ad stand-in: initialized for " + appKey);
		}

		public void disableLocationPermissionCheck() { }

		public bool isLoaded(int adTypes)
		{
			int type = adTypes == Appodeal.BANNER_BOTTOM ? Appodeal.BANNER : adTypes;
			return (initializedTypes & type) != 0;
		}

		public bool show(int adTypes)
		{
			if (!isLoaded(adTypes))
				return false;
			switch (adTypes)
			{
				case Appodeal.BANNER_BOTTOM:
					bannerVisible = true;
					Debug.Log("Ad stand-in: banner shown");
					if (bannerListener != null) bannerListener.onBannerShown();
					break;
				case Appodeal.INTERSTITIAL:
					Debug.Log("Ad stand-in: interstitial shown and closed");
					if (interstitialListener != null)
					{
						interstitialListener.onInterstitialShown();
						interstitialListener.onInterstitialClosed();
					}
					break;
				case Appodeal.VIDEO:
					Debug.Log("Ad stand-in: rewarded video shown, finished and closed");
					if (videoListener != null)
					{
						videoListener.onRewardedVideoShown();
						videoListener.onRewardedVideoFinished(1, "reward");
						videoListener.onRewardedVideoClosed();
					}
					break;
			}
			return true;
		}

		public void hide(int adTypes)
		{
			if (adTypes == Appodeal.BANNER_BOTTOM && bannerVisible)
			{
				bannerVisible = false;
				Debug.Log("Ad stand-in: banner hidden");
			}
		}

		public void setBannerCallbacks(IBannerAdListener listener) { bannerListener = listener; }
		public void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }
		public void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { videoListener = listener; }
	}
}
