/*
 * Stand-in for the Appodeal ad SDK: the static API the game calls. Every call goes to the client
 * that AppodealAdsClientFactory returns.
 */
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int NONE = 0;
		public const int INTERSTITIAL = 1;
		public const int BANNER = 4;
		public const int BANNER_BOTTOM = 8;
		public const int VIDEO = 128;

		private static IAppodealAdsClient client;

		private static IAppodealAdsClient getInstance()
		{
			if (client == null)
				client = AppodealAdsClientFactory.GetAppodealAdsClient();
			return client;
		}

		public static void initialize(string appKey, int adTypes) { getInstance().initialize(appKey, adTypes); }
		public static void disableLocationPermissionCheck() { getInstance().disableLocationPermissionCheck(); }
		public static bool isLoaded(int adTypes) { return getInstance().isLoaded(adTypes); }
		public static bool show(int adTypes) { return getInstance().show(adTypes); }
		public static void hide(int adTypes) { getInstance().hide(adTypes); }
		public static void setBannerCallbacks(IBannerAdListener listener) { getInstance().setBannerCallbacks(listener); }
		public static void setInterstitialCallbacks(IInterstitialAdListener listener) { getInstance().setInterstitialCallbacks(listener); }
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { getInstance().setRewardedVideoCallbacks(listener); }
	}
}
