/*
 * Runs the start-up of the menu scene: it picks the game variant from the inspector field, scales
 * every canvas text by screen size, sets the logo, starts the card animation, creates the music
 * object once and initializes ads. The game enum value indexes both gameLogosSprites and ads_id,
 * so both arrays must follow the enum's order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Initiation : MonoBehaviour {

    public GameScript.Game _game;
    /// <summary>
    /// Static copy of _game, reassigned on every Awake; the initializer value only holds until
    /// then.
    /// </summary>
    public static GameScript.Game game = GameScript.Game.ClassicSolitaire;

    public static bool isCollection = false;


    public Sprite[] gameLogosSprites;

    [Header("ID в соответствии с порядком enum'а игр")]
    public string[] ads_id;

    public Image logo;

	void Awake () {
        game = _game;
        isCollection = game == GameScript.Game.Collection;

        float max = 0;

        if (Screen.width > Screen.height)
        {
            max = Screen.width;
        }
        else
        {
            max = Screen.height;
        }

        // Thresholds use the longer screen side: 400 gives 10, 720 gives 20, and a 1280x720
        // screen, with longer side 1280, gives 30.
        if (max <= 400)
            OptionsDialog.fontSize = 10;
        else if (max <= 720)
            OptionsDialog.fontSize = 20;
        else
            OptionsDialog.fontSize = 30;


        Text[] texts = GameObject.Find("mainCanvas").GetComponentsInChildren<Text>(true);
        GameObject.Find("mainCanvas").transform.FindChild("Main/background").GetComponent<Image>().color = OptionsDialog.backColor;
        foreach (Text t in texts)
            t.fontSize = OptionsDialog.fontSize;

        logo.sprite = gameLogosSprites[(int)game];

        GameObject.Find("cardHolder").GetComponent<animationScript>().Init();

        // The clone name check means the music object, kept across loads by DontDestroyOnLoad, is
        // created only once when this scene is reloaded.
        if (GameObject.Find("BackgroundMusic(Clone)") == null)
            Instantiate(Resources.Load("Prefabs/BackgroundMusic"));

        // Although named for interstitials, this table is passed as the video argument, so its
        // handlers run when a rewarded video finishes.
        Dictionary<AdsManager.AdEventType, List < AdsManager.Handler> > interstitialHandlers = new Dictionary<AdsManager.AdEventType, List<AdsManager.Handler>>();
        List<AdsManager.Handler> interstitialHandlerList = new List<AdsManager.Handler>();
        interstitialHandlerList.Add(new AdsManager.Handler(OptionsDialog.OnVideoReward));
        interstitialHandlerList.Add(new AdsManager.Handler(StatsDialog.OnVideoFinished));
        interstitialHandlers.Add(AdsManager.AdEventType.ClickedOrFinished, interstitialHandlerList);

        Dictionary<AdsManager.AdEventType, List<AdsManager.Handler>> bannerHandlers = new Dictionary<AdsManager.AdEventType, List<AdsManager.Handler>>();
        List<AdsManager.Handler> bannerShown = new List<AdsManager.Handler>();
        bannerShown.Add(new AdsManager.Handler(GameScript.OnBannerShown));
        List<AdsManager.Handler> bannerClosed = new List<AdsManager.Handler>();
        bannerClosed.Add(new AdsManager.Handler(GameScript.OnBannerHidden));

        bannerHandlers.Add(AdsManager.AdEventType.Shown, bannerShown);
        // Closed is not an SDK event for banners; AdsManager keeps this list and runs it from
        // HideAd.
        bannerHandlers.Add(AdsManager.AdEventType.Closed, bannerClosed);

        string ad_id = ads_id[(int)game];
        // The interstitial table is null, so no interstitial listener is set.
        AdsManager.Init(ad_id, bannerHandlers, null, interstitialHandlers);
                
    }
}
