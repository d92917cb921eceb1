/*
 * Shows a settings panel whose toggles edit private staging copies of sound, music, difficulty,
 * deck skin, background color and draw mode, and writes them to PlayerPrefs only when Close(true)
 * runs. Open loads the saved values into those fields, hides options the current game does not
 * use, syncs the toggles and pauses a running game. Close applies the staged values to the scene
 * and resumes play. A locked skin is unlocked through a chain: ChangeDeck asks for a video,
 * MessageBoxHandler shows it, and OnVideoReward marks the remembered skin index as unlocked. The
 * static properties are also the read path for other classes such as SoundManager.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AppodealAds.Unity.Api;

public class OptionsDialog : MonoBehaviour
{
    /// <summary>
    /// Deactivated by Open and reactivated by Close, whether or not settings were saved.
    /// </summary>
    public GameObject[] turnOffOnOpen;
    /// <summary>
    /// Indexed by deck number, so toggle i stands for skin i and its child named "lock" shows
    /// whether that skin is locked; index 1 is the default skin.
    /// </summary>
    public Toggle[] deckToggles;
    public Toggle[] difficultyToggles;
    public Toggle[] soundToggles;
    public Toggle[] backgroundColorToggles;
    public Toggle[] musicToggles;
    public Toggle[] drawCardsToggles;

    /// <summary>
    /// Only the array matching Initiation.game is hidden in Open, and Close never reactivates
    /// these.
    /// </summary>
    public GameObject[] spiderOddOptions;
    public GameObject[] solitaireOddOptions;
    public GameObject[] freeCellOddOptions;
    public GameObject[] pyramidOddOptions;
    public GameObject[] triPeaksOddOptions;

    /// <summary>
    /// Applied to every Text under the dialog, inactive ones included, each time Open shows it.
    /// </summary>
    public static int fontSize;

    private GameScript.GameDifficulty _difficulty;
    private int _deck;
    private bool _soundOn = true, _musicOn = true, _drawThreeCards;
    private bool _backColorGreen = true;

    /// <summary>
    /// Skin index remembered between ChangeDeck and OnVideoReward; it is static because the reward
    /// callback is static.
    /// </summary>
    private static int deckSkinToUnlock;
    /// <summary>
    /// Set in Open so the static UnlockDeckSkin and OnVideoReward can reach this dialog's toggles.
    /// </summary>
    private static OptionsDialog instance;

    public static bool soundOn
    {
        get
        {
            if (PlayerPrefs.GetInt("sound", 1) == 1)
                return true;
            return false;
        }
        set
        {
            if (value == true)
                PlayerPrefs.SetInt("sound", 1);
            else
                PlayerPrefs.SetInt("sound", 0);
        }
    }
	
	public static bool musicOn
	{
		get
		{
			if(PlayerPrefs.GetInt("music", 1) == 1)
				return true;
			return false;
		}
		set
		{
			if(value == true)
				PlayerPrefs.SetInt("music", 1);
			else
				PlayerPrefs.SetInt("music", 0);
		}
	}
	
	/// <summary>
	/// Stored as the enum's integer under "difficulty"; a missing key reads as value 0.
	/// </summary>
	public static GameScript.GameDifficulty difficulty
    {
        get
        {
            return (GameScript.GameDifficulty)PlayerPrefs.GetInt("difficulty", 0);
        }
        set
        {
            PlayerPrefs.SetInt("difficulty", (int)value);
        }
    }
	
	/// <summary>
	/// A missing key reads as 1, the skin that IsDeckUnlocked always treats as unlocked; the
	/// private setter means only this class changes the saved skin.
	/// </summary>
	public static int deck {
	    get
	    {
	        return PlayerPrefs.GetInt("deck", 1);
	    }
	    private set
	    {
	        PlayerPrefs.SetInt("deck", value);
	    }
	}
  
  /// <summary>
  /// Skin 1 needs no key; any other index counts as unlocked only when "deck_" plus the index, for
  /// example "deck_3", holds 1.
  /// </summary>
  public static bool IsDeckUnlocked(int deck) {
      if (deck == 1)
        return true;
      return PlayerPrefs.GetInt("deck_" + deck, 0) == 1;
  }

  /// <summary>
  /// Persists the unlock and hides the lock icon on the matching toggle, but does not select the
  /// skin.
  /// </summary>
  public static void UnlockDeckSkin(int deck) {
      PlayerPrefs.SetInt("deck_" + deck, 1);
      instance.deckToggles[deck].transform.Find("lock").gameObject.SetActive(false);
  }
	
	public static bool drawThreeCards {
	    get {
	        return PlayerPrefs.GetInt("drawThreeCards", 0) == 1;
	    }
	    set {
	        if (value == true)
	            PlayerPrefs.SetInt("drawThreeCards", 1);
	        else
	            PlayerPrefs.SetInt("drawThreeCards", 0);
	    }
	}

    /// <summary>
    /// Stored as "r,g,b,a" text; the invariant culture keeps '.' as the decimal mark, so a locale
    /// that writes decimals with commas cannot clash with the ',' separator. Color.red, for
    /// example, is saved as "1,0,0,1" and parsed back into four floats.
    /// </summary>
    public static Color backColor
    {
        get
        {
            string value = PlayerPrefs.GetString("backColor", "1.0,1.0,1.0,1.0");
            string[] rgba = value.Split(',');
            return new Color(float.Parse(rgba[0], CultureInfo.InvariantCulture), float.Parse(rgba[1], CultureInfo.InvariantCulture), float.Parse(rgba[2], CultureInfo.InvariantCulture), float.Parse(rgba[3], CultureInfo.InvariantCulture));
        }
        private set
        {
            float r = value.r;
            float g = value.g;
            float b = value.b;
            float a = value.a;

            string temp = r.ToString(CultureInfo.InvariantCulture) + "," + g.ToString(CultureInfo.InvariantCulture) + "," + b.ToString(CultureInfo.InvariantCulture) + "," + a.ToString(CultureInfo.InvariantCulture);

            PlayerPrefs.SetString("backColor", temp);
        }
    }

    public void Open()
    {
        // Set before anything else so the static unlock path reaches this dialog.
        instance = this;
        _soundOn = soundOn;
        _difficulty = difficulty;
        _deck = deck;
        _musicOn = musicOn;
        // The background choice is kept as a flag that is true when the saved color equals
        // Color.white.
        _backColorGreen = backColor == Color.white;
        _drawThreeCards = drawThreeCards;

        //hiding some options specifics of certain games
        switch (Initiation.game)
        {
            case GameScript.Game.Spider:
                foreach (GameObject go in spiderOddOptions)
                    go.SetActive(false);
                break;
            case GameScript.Game.ClassicSolitaire:
                foreach (GameObject go in solitaireOddOptions)
                    go.SetActive(false);
                break;
            case GameScript.Game.FreeCell:
                foreach (GameObject go in freeCellOddOptions)
                    go.SetActive(false);
                break;
            case GameScript.Game.Pyramid:
                foreach (GameObject go in pyramidOddOptions)
                    go.SetActive(false);
                break;
            case GameScript.Game.TriPeaks:
                foreach (GameObject go in triPeaksOddOptions)
                    go.SetActive(false);
                break;
            // Nothing is hidden here; instead two labels are changed to name the game each option
            // affects.
            case GameScript.Game.Collection:
                transform.FindChild("Scroll View/Viewport/Content/DrawThreeCards/Text").GetComponent<Text>().text = "Draw cards (Klondike)";
                transform.FindChild("Scroll View/Viewport/Content/Difficulty/Text").GetComponent<Text>().text = "Choose the level of difficulty (Spider)";
                break;
        }
        
        // Reads the saved values, except for the draw mode, which comes from _drawThreeCards
        // loaded above.
        UpdateToggles();
        
        //pausing the game if needed
        if (SceneManager.GetActiveScene().name == "game")
        {
            // In the game scene, if play is not running, Open returns here, so the dialog is not
            // activated, no objects are turned off and fonts are not set.
            if (GameScript.gameState != GameScript.GameState.playing)
                return;
            AdsManager.HideAd(Appodeal.BANNER_BOTTOM);
            GameScript.ChangeGameState(GameScript.GameState.pausing, false);
        }

        if (turnOffOnOpen != null)
            foreach (GameObject go in turnOffOnOpen)
                go.SetActive(false);

        gameObject.SetActive(true);

        //adjusting font size
        Text[] texts = GetComponentsInChildren<Text>(true);
        foreach (Text t in texts)
        {
            t.fontSize = fontSize;
            // Best fit is disabled so auto-sizing does not override the fixed size just set.
            t.resizeTextForBestFit = false;
        }
    }
    
    /// <summary>
    /// Updates the toggle values based on current settings.
    /// </summary>
    private void UpdateToggles()
    {
        // Whether a rewarded video is ready decides if locked skins are offered at all.
        bool adLoaded = AdsManager.IsAdLoaded(Appodeal.VIDEO);

        // Deck toggles
        for (int i = 0; i < deckToggles.Length; i++)
        {
            // If the skin is locked and the user does not have a way to unlock 
            // it, hide the skin.
            // The first skin is considered always unlocked.
            if (!adLoaded && !IsDeckUnlocked(i) && i != 1)
                deckToggles[i].gameObject.SetActive(false);
            else
            {
                // Reached when the skin is unlocked, or locked while a video is ready to unlock
                // it.
                deckToggles[i].gameObject.SetActive(true);
                if (IsDeckUnlocked(i))
                {
                    deckToggles[i].gameObject.transform.Find("lock").gameObject.SetActive(false);

                    // Compares with the saved deck, not _deck, so only the stored skin's toggle is
                    // switched on.
                    if (i == deck)
                        deckToggles[i].isOn = true;
                    else
                        deckToggles[i].isOn = false;
                }
                else
                {
                    // Show the lock on the toggle.
                    deckToggles[i].gameObject.transform.Find("lock").gameObject.SetActive(true);
                    // If this deck was once selected, revert to the first skin.
                    if (i == deck)
                        deck = 1;
                }
            }
        }

        // Difficulty toggles
        for (int i = 0; i < difficultyToggles.Length; i++)
        {
            // Toggle i stands for enum value i; toggle 2, for example, is on when the saved
            // difficulty casts to 2.
            if (i == (int)difficulty)
                difficultyToggles[i].isOn = true;
            else
                difficultyToggles[i].isOn = false;
        }

        // Background color toggles
        backgroundColorToggles[0].isOn = backColor == Color.white;
        // Each setting uses a pair of toggles in which index 1 is always the opposite of index 0.
        backgroundColorToggles[1].isOn = !backgroundColorToggles[0].isOn;

        // Sound toggles
        soundToggles[0].isOn = soundOn;
        soundToggles[1].isOn = !soundToggles[0].isOn;
        if (soundToggles[0].isOn)
            SetSound(true);
        else
            SetSound(false);

        // Music toggles
        musicToggles[0].isOn = musicOn;
        musicToggles[1].isOn = !musicToggles[0].isOn;

        // Draw three cards toggles
        drawCardsToggles[0].isOn = !_drawThreeCards;
        // Toggle 0 is single-card draw and toggle 1 is draw three, so a true _drawThreeCards turns
        // on toggle 1.
        drawCardsToggles[1].isOn = !drawCardsToggles[0].isOn;

        if (musicToggles[0].isOn)
            SetMusic(true);
        else
            SetMusic(false);
    }
	
	/// <summary>
	/// Stages the value only; Close(true) saves it.
	/// </summary>
	public void ChangeDifficulty(int difficulty)
	{
	    _difficulty = (GameScript.GameDifficulty)difficulty;
	}
	
	/// <summary>
	/// An unlocked skin is just staged. For a locked one the index is remembered, the player is
	/// asked to watch a video, and the visible selection moves back to toggle 1 while _deck keeps
	/// its earlier value.
	/// </summary>
	public void ChangeDeck(int deck)
	{
	    if (deck == 1 || IsDeckUnlocked(deck))
	        this._deck = deck;
	    else
	    {
	        Debug.Log("trying to open skin " + deck);
	        deckSkinToUnlock = deck;
	        MessageBoxBehaviour.Instance.OpenMessageBox("Please, watch a video to unlock this skin.",
	                                                    MessageBoxBehaviour.MessageBoxType.YESNO, MessageBoxHandler);
	        deckToggles[1].isOn = true;
	    }
	}

    private void MessageBoxHandler(string result)
    {
        // Only the exact answer "yes" plays the rewarded video; any other result leaves the skin
        // locked.
        if (result == "yes")
            AdsManager.ShowAd(Appodeal.VIDEO);
    }

  /// <summary>
  /// Invoked when a user successfully finishes watching a video.
  /// </summary>
  public static void OnVideoReward() {
      // A reward that arrives while the dialog is closed or never opened is ignored, so the skin
      // stays locked.
      if (instance != null && instance.gameObject.activeInHierarchy) {
          Debug.Log("unlocking skin");
          UnlockDeckSkin(deckSkinToUnlock);
      }
  }
	
	/// <summary>
	/// Like the other toggle callbacks, this changes only the staging field; nothing is persisted
	/// or played until Close(true).
	/// </summary>
	public void SetSound(bool on)
    {
        this._soundOn = on;
    }
	
	public void SetMusic(bool on)
    {
        this._musicOn = on;
    }
	
	public void SetDrawThreeCards(bool three) {
	    this._drawThreeCards = three;
	}
	
	public void SetBackground(bool green)
    {
        this._backColorGreen = green;
    }

    /// <summary>
    /// With save false the staged changes are dropped, but the restoring steps below still run.
    /// </summary>
    public void Close(bool save)
    {
        if(save)
        {
            //applying current settings
            soundOn = _soundOn;
            difficulty = _difficulty;
            deck = _deck;
			musicOn =_musicOn;
            // Reads the value just stored, so the music starts or stops at once.
            SoundManager.ControlMusic(musicOn);
            drawThreeCards = _drawThreeCards;
            // A true flag stores Color.white and false stores Color.red; the saved color then goes
            // to the table in the game scene or to the menu background elsewhere.
            if (_backColorGreen)
                backColor = Color.white;
            else
                backColor = Color.red;
            if (SceneManager.GetActiveScene().name == "game")
                GameObject.Find("pauseTable").GetComponent<MeshRenderer>().material.color = backColor;
            else
                GameObject.Find("mainCanvas").transform.FindChild("Main/background").GetComponent<Image>().color = backColor;
        }

        //putting turned off objects (if any) back on
        if (turnOffOnOpen != null)
            foreach (GameObject go in turnOffOnOpen)
                go.SetActive(true);

        //un-pausing the game if needed
        if (SceneManager.GetActiveScene().name == "game")
        {
            // Reads the saved deck, so after a cancel the skin shown is still the previously saved
            // one.
            SkinsManager.SetSkin((SkinsManager.Skins)deck);
            SkinsManager.UpdateCardSkins();
            
            // Runs in the game scene whether or not Open paused the game.
            GameScript.ChangeGameState(GameScript.GameState.playing, false);
        }
        
        if (Application.loadedLevelName == "game")
        {
            // Shows again the bottom banner that Open hid.
            AdsManager.ShowAd(Appodeal.BANNER_BOTTOM);
        }

        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Escape acts as cancel and closes without saving.
        if(Input.GetKeyDown(KeyCode.Escape) && gameObject.activeInHierarchy)
            Close(false);
    }

    public void Test() {
        // Deletes every PlayerPrefs key, so all settings, skin unlocks and anything else stored
        // there fall back to their defaults.
        PlayerPrefs.DeleteAll();
    }
}
