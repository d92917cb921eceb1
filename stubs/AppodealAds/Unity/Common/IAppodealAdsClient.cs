/*
 * Stand-in for the Appodeal ad SDK: the client interface that the Appodeal API hands every call to.
 */
namespace AppodealAds.Unity.Common
{
	public interface IAppodealAdsClient
	{
		void initialize(string appKey, int adTypes);
		void disableLocationPermissionCheck();
		bool isLoaded(int adTypes);
		bool show(int adTypes);
		void hide(int adTypes);
		void setBannerCallbacks(IBannerAdListener listener);
		void setInterstitialCallbacks(IInterstitialAdListener listener);
		void setRewardedVideoCallbacks(IRewardedVideoAdListener listener);
	}
}
