/*
 * Internal counterpart to the listener interfaces, raising load, failure, open, close,
 * leave-application and reward events through Fire methods.
 */
using AppodealAds.Unity.Api;
namespace AppodealAds.Unity.Common
{
	internal interface IAdListener
	{
		void FireRewardUser(int amount);

		void FireAdLoaded ();
		
		void FireAdFailedToLoad (string message);
		
		void FireAdOpened ();

		void FireAdClosing ();
		
		void FireAdClosed ();

		void FireAdLeftApplication ();
	}
}
