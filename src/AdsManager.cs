/*
 * Wraps the Appodeal SDK behind one static entry point. An Init overload is called once with
 * per-format handler tables, and the SDK listener classes below keep those tables and run every
 * handler registered for the event they receive. After that, ShowAd, HideAd and IsAdLoaded forward
 * to the SDK. The two convenience Init overloads only reshape their arguments into lists and end
 * in the list-based Init, which alone touches the SDK and sets the inited flag. Banner closing has
 * no SDK callback here; its handlers are kept in onBannerHiddenHandlers and run by HideAd instead.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System.Collections.Generic;
using UnityEngine;

public static class AdsManager {

	/// <summary>
	/// Event keys shared by all three formats. ClickedOrFinished is fired for a banner or
	/// interstitial click and for a rewarded video finishing. Closed is raised by the interstitial
	/// and video listeners and, for banners, by HideAd.
	/// </summary>
	public enum AdEventType {
		Loaded = 0,
		FailedToLoad = 1,
		Shown = 2,
		ClickedOrFinished = 3,
		Closed = 4
	}

	/// <summary>
	/// Parameterless callback, so event data such as the video reward amount never reaches it.
	/// </summary>
	public delegate void Handler();

	/// <summary>
	/// SDK banner listener; it has no close callback, so a Closed entry in its table is only used
	/// through onBannerHiddenHandlers.
	/// </summary>
	private class BannerCallbacks : IBannerAdListener	{
		/// <summary>
		/// Same dictionary instance the caller passed to Init, kept by reference, so lists edited
		/// after Init are what later events run.
		/// </summary>
		private Dictionary<AdEventType, List<Handler> > handlers;

		public BannerCallbacks (Dictionary<AdEventType, List<Handler>> handlers) {
			this.handlers = handlers;
		}

		public void onBannerClicked () {
			// Nothing is logged or run when no list is registered for the event; the null check
			// below also skips a key mapped to a null list.
			if (handlers.ContainsKey(AdEventType.ClickedOrFinished)) {
				Debug.Log("Appodeal banner clicked.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.ClickedOrFinished, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onBannerFailedToLoad () {
			// Failures are logged even when no handler is registered, unlike the other events.
			Debug.Log("Appodeal banner failed to load.");
			if (handlers.ContainsKey (AdEventType.FailedToLoad)) {
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.FailedToLoad, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onBannerLoaded () {
			if (handlers.ContainsKey (AdEventType.Loaded)) {
				Debug.Log ("Appodeal banner loaded.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Loaded, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onBannerShown () {
			if (handlers.ContainsKey (AdEventType.Shown)) {
				Debug.Log ("Appodeal banner shown.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Shown, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Interstitial listener with the same dispatch pattern as BannerCallbacks, plus a Closed
	/// event.
	/// </summary>
	private class InterstitialCallbacks : IInterstitialAdListener {
		private Dictionary<AdEventType, List<Handler> > handlers;

		public InterstitialCallbacks( Dictionary<AdEventType, List<Handler>> interstitialHandlers ) {
			this.handlers = interstitialHandlers;
		}

		public void onInterstitialClicked () {
			if (handlers.ContainsKey(AdEventType.ClickedOrFinished)) {
				Debug.Log("Appodeal interstitial clicked.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.ClickedOrFinished, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onInterstitialClosed () {
			if (handlers.ContainsKey(AdEventType.Closed)) {
				Debug.Log("Appodeal interstitial closed.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Closed, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onInterstitialFailedToLoad () {
			Debug.Log("Appodeal interstitial failed to load.");
			if (handlers.ContainsKey (AdEventType.FailedToLoad)) {
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.FailedToLoad, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onInterstitialLoaded () {
			if (handlers.ContainsKey (AdEventType.Loaded)) {
				Debug.Log ("Appodeal interstitial loaded.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Loaded, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onInterstitialShown () {
			if (handlers.ContainsKey(AdEventType.Shown)) {
				Debug.Log("Appodeal interstitial shown.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Shown, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewarded video listener; handlers run in list order, so with the table built in Initiation a
	/// finished video runs OptionsDialog.OnVideoReward before StatsDialog.OnVideoFinished.
	/// </summary>
	private class VideoCallbacks : IRewardedVideoAdListener	{
		private Dictionary<AdEventType, List<Handler> > handlers;

		public VideoCallbacks( Dictionary<AdEventType, List<Handler> > interstitialHandlers ) {
			Debug.Log ("video callbacks object created");
			this.handlers = interstitialHandlers;
		}

		public void onRewardedVideoClosed () {
			if (handlers.ContainsKey(AdEventType.Closed)) {
				Debug.Log("Appodeal video closed.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Closed, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onRewardedVideoFailedToLoad () {
			Debug.Log("Appodeal video failed to load.");
			if (handlers.ContainsKey (AdEventType.FailedToLoad)) {
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.FailedToLoad, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		/// <summary>
		/// The reward amount and name from the SDK are ignored; handlers only learn that the video
		/// finished.
		/// </summary>
		public void onRewardedVideoFinished (int amount, string name) {
			if (handlers.ContainsKey(AdEventType.ClickedOrFinished)) {
				Debug.Log("Appodeal video finished.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.ClickedOrFinished, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onRewardedVideoLoaded () {
			Debug.Log (handlers);
			if (handlers.ContainsKey (AdEventType.Loaded)) {
				Debug.Log ("Appodeal video loaded.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Loaded, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}

		public void onRewardedVideoShown () {
			if (handlers.ContainsKey(AdEventType.Shown)) {
				Debug.Log("Appodeal video shown.");
				List<Handler> hs;
				handlers.TryGetValue (AdEventType.Shown, out hs);
				if (hs != null) {
					foreach (Handler h in hs) {
						h ();
					}
				}
			}
		}
	}

    /// <summary>
    /// Takes one handler per event and wraps each in a one-element list. A null table stays null,
    /// so that format gets no listener.
    /// </summary>
    public static void Init(string ads_id, Dictionary<AdEventType, Handler> bannerHandlers = null,
        Dictionary<AdEventType, Handler> interstitialHandlers = null,
        Dictionary<AdEventType, Handler> videoHandlers = null) {
		
		Dictionary<AdEventType, List<Handler>> bannerB = null;
		if (bannerHandlers != null) {
			bannerB = new Dictionary<AdEventType, List<Handler>> ();
			foreach (AdEventType key in bannerHandlers.Keys) {
				List<Handler> value = new List<Handler> ();
				value.Add (bannerHandlers [key]);
				bannerB.Add (key, value);
			}
		}

		Dictionary<AdEventType, List<Handler>> interstitialB = null;
		if (interstitialHandlers != null) {
			interstitialB = new Dictionary<AdEventType, List<Handler>> ();
			foreach (AdEventType key in interstitialHandlers.Keys) {
				List<Handler> value = new List<Handler> ();
				value.Add (interstitialHandlers [key]);
				interstitialB.Add (key, value);
			}
		}

		Dictionary<AdEventType, List<Handler>> videoB = null;
		if (videoHandlers != null) {
			videoB = new Dictionary<AdEventType, List<Handler>> ();
			foreach (AdEventType key in videoHandlers.Keys) {
				List<Handler> value = new List<Handler> ();
				value.Add (videoHandlers [key]);
				videoB.Add (key, value);
			}
		}

		// Argument types now match the list-based overload, which does the actual SDK setup.
		Init (ads_id, bannerB, interstitialB, videoB);
	}


    /// <summary>
    /// Banner Closed handlers, run by HideAd when the bottom banner is hidden; null when none were
    /// registered.
    /// </summary>
    private static List<Handler> onBannerHiddenHandlers = null;
    /// <summary>
    /// Set only after a successful list-based Init; it blocks a second Init and makes ShowAd a
    /// no-op until then.
    /// </summary>
    private static bool inited = false;

	/// <summary>
	/// Registers the app key and listeners with the SDK; it must run before any ad is shown, and a
	/// second call throws.
	/// </summary>
	public static void Init ( string ads_id, Dictionary<AdEventType, List<Handler> > bannerHandlers = null,
		Dictionary<AdEventType, List<Handler> > interstitialHandlers = null,
		Dictionary<AdEventType, List<Handler> > videoHandlers = null ) {
        
		if (inited)
		{
			throw new System.Exception("Ads already initialized.");
		}
		if (ads_id == string.Empty) {
			throw new System.Exception ("Cannot initialize ads: ad id is empty.");
		}

		Appodeal.disableLocationPermissionCheck ();

		// All three formats are initialized whichever handler tables are supplied.
		Appodeal.initialize (ads_id, Appodeal.NONE | Appodeal.BANNER | Appodeal.INTERSTITIAL | Appodeal.VIDEO);
		
		// A listener is set only for a non-null, non-empty table.
		if (bannerHandlers != null && bannerHandlers.Count > 0) {
			Appodeal.setBannerCallbacks (new BannerCallbacks (bannerHandlers));
            if (bannerHandlers.ContainsKey(AdEventType.Closed))
            {
                // The stored list is the same instance as in the table, so HideAd sees any later
                // edits to it.
                onBannerHiddenHandlers = bannerHandlers[AdEventType.Closed];
            }
		}

		if (interstitialHandlers != null && interstitialHandlers.Count > 0) {
			Appodeal.setInterstitialCallbacks (new InterstitialCallbacks (interstitialHandlers));
		}

		if (videoHandlers != null && videoHandlers.Count > 0) {
			Appodeal.setRewardedVideoCallbacks (new VideoCallbacks (videoHandlers));
		}

        // Set last, so an exception from the SDK calls above leaves inited false.
        inited = true;
	}

    /// <summary>
    /// Positional overload: handlers[0] goes to banners under bannerEventType, handlers[1] to
    /// interstitials and handlers[2] to video, and any further handlers are ignored. For example,
    /// Init(id, AdEventType.Closed, AdEventType.Shown, AdEventType.Shown, a, b) registers a as the
    /// banner Closed handler and b as the interstitial Shown handler, with no video listener.
    /// </summary>
    public static void Init(string ads_id, AdEventType bannerEventType = AdEventType.Shown, AdEventType interstitialEventType = AdEventType.Shown,
        AdEventType videoEventType = AdEventType.Shown, params Handler[] handlers)
    {
        Dictionary<AdEventType, Handler> bannerHandlers = null;
        Dictionary<AdEventType, Handler> interstitialHandlers = null;
        Dictionary<AdEventType, Handler> videoHandlers = null;

        for (int i = 0; i < handlers.Length; i++)
        {
            switch (i)
            {
                case 0: bannerHandlers = new Dictionary<AdEventType, Handler>(); bannerHandlers.Add(bannerEventType, handlers[0]);
                            // The lookup finds a handler only when bannerEventType is Closed,
                            // since that is the single key just added.
                            Handler h; bannerHandlers.TryGetValue(AdEventType.Closed, out h);
                            if (h != null) { onBannerHiddenHandlers = new List<Handler>(); onBannerHiddenHandlers.Add(h); }
                            break;
                case 1: interstitialHandlers = new Dictionary<AdEventType, Handler>(); interstitialHandlers.Add(interstitialEventType, handlers[1]); break;
                case 2: videoHandlers = new Dictionary<AdEventType, Handler>(); videoHandlers.Add(videoEventType, handlers[2]); break;
            }
        }


        // Resolves to the single-handler dictionary overload, which converts to lists and calls
        // the list-based Init.
        Init(ads_id, bannerHandlers, interstitialHandlers, videoHandlers);
    }


	/// <summary>
	/// Accepts Appodeal.BANNER_BOTTOM, INTERSTITIAL or VIDEO, and any other value throws. Calling
	/// before Init only logs a warning.
	/// </summary>
	public static void ShowAd(int adType)
	{

        if (!inited)
        {
            Debug.LogWarning("Trying to show ad when not inited.");
            return;
        }

        if (adType != Appodeal.BANNER_BOTTOM && adType != Appodeal.INTERSTITIAL
            && adType != Appodeal.VIDEO)
        {
            throw new System.Exception("Wrong ad type.");
        }

        // Full-screen formats are shown only when already loaded; otherwise the call does nothing.
        // The bottom banner is hidden first, which also runs the banner Closed handlers through
        // HideAd.
        if (adType != Appodeal.BANNER_BOTTOM)
        {
            if (Appodeal.isLoaded(adType) )
            {
                HideAd(Appodeal.BANNER_BOTTOM);
                Appodeal.show(adType);
            }
        }
        else
        {
            // Banners are shown without a load check.
            Appodeal.show(adType);
        }
    }

	public static void HideAd(int adType)
	{
        // Banner Closed handlers run only for the bottom banner and only while the loaded level is
        // named "game"; the SDK hide call below runs in every case.
        if ((adType == Appodeal.BANNER_BOTTOM) && (onBannerHiddenHandlers != null) && (Application.loadedLevelName == "game"))
        {
            foreach (Handler h in onBannerHiddenHandlers)
            {
                h.Invoke();
            }
        }
		Appodeal.hide(adType);
	}

	/// <summary>
	/// Direct pass-through to the SDK that does not check inited.
	/// </summary>
	public static bool IsAdLoaded(int adType)
	{
		return Appodeal.isLoaded (adType);
	}
}
