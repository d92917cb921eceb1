/*
 * Scene controller for one solitaire session. Awake reads the chosen game, and Start sets the
 * static instance, derives card spacing from the screen, builds the variant through
 * BaseGame.InstantiateGame and lays it out. Update forwards each frame's state to that variant.
 * The static gameState changes only through ChangeGameState, which calls ToggleInterface to switch
 * canvases, save wins and hide the banner. The static moveNumber and undoneMoves hold move counts
 * and undo/redo limits; the variant reads moveNumber when rewinding cards. Banner callbacks shift
 * the ObjectsToReposition group and recompute maxInterfaceYPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using AppodealAds.Unity.Api;

public class GameScript : MonoBehaviour
{
	public enum GameDifficulty
	{
		easy,
		medium,
		hard
	}

	public enum GameState
	{
		playing,
		pausing,
		gameover,
		gamewon,
		starting,
		animating
	}

    public enum Game
    {
        ClassicSolitaire,
        Spider,
        FreeCell,
        Pyramid,
		TriPeaks,
        Collection
    }

    /// <summary>
    /// The private setter forces every change through ChangeGameState, which keeps the interface in
    /// step with the state.
    /// </summary>
    public static GameState gameState { get; private set; }

	/// <summary>
	/// World Y of an interface edge, taken from a restart or undo button by SetMaxInterfacePoint.
	/// It is recomputed after each move and each banner change.
	/// </summary>
	public static float maxInterfaceYPoint;

	#region deltaY variables
	//начальное значение deltaY для карт заменённых на меньшие
	public static float initDeltaYSmall;
	//начальное значение deltaY для карт заменённых на большие
	public static float initDeltaYBig;

	//кран на deltaY для маленьких карт
	public static float minDeltaYSmall;
	//кран на deltaY для больших карт
	public static float minDeltaYBig;

	//шаг на который уменьшается deltaY, когда не помещается колода
	public static float deltaStep;
	#endregion

	/// <summary>
	/// Indexed by Game enum value: initGame activates only the entry whose index equals (int)game.
	/// </summary>
	public GameObject[] gameDependentObjects;

	[HideInInspector] public BaseGame currentGame;
	private bool isGameWon = false;

	public GameObject pauseCanvas;
	public GameObject playingCavnas;
	public GameObject gameWonCanvas;
	public GameObject wonEffects;
	public GameObject pauseButton;

	#region TriPeaks
	[Header("Для tri-peaks")]
	public Text dealsLeftText;
	public Text dealsFinishedText;
	public Text scoreText;
	public GameObject resetDealButton;
	#endregion

	public Text timeText;
	public Text movesText;

	public Transform timeDisplay;
	public Transform scoreDisplay;

	static public GameScript instance;

	#region game info variables
	[SerializeField]
	[Header("Описания игр. Номер соответствует игре")]
	private string[] gameInfos;
	[SerializeField]
	private GameObject gameInfoGO;
	[SerializeField]
	private Text gameInfoText;
	#endregion

    public List<Card> cardList = new List<Card>();
    public int deckSet = 1;

    public GameDifficulty difficulty;

	private static GameState previousState;

	public static Game game;

    /// <summary>
    /// Shown as "Moves: n". Undo lowers it and redo or a new move raises it. Cards rewind to the
    /// state stored for this value.
    /// </summary>
    public static int moveNumber;
    /// <summary>
    /// Number of moves currently undone. UndoRedo caps it at 9, and any new move resets it to 0.
    /// </summary>
    public static int undoneMoves;

    public Texture2D gamePaused;
    public Texture2D gameWon;

    public GameObject pauseTable;

    public GameObject optionsDialog;

    /// <summary>
    /// Shared flight speed; BreakAnimation switches it between 8 and a huge value.
    /// </summary>
    public static float cardAnimSpeed = 8;
    private bool redrawAllowed = true;

    /// <summary>
    /// Seconds of play counted toward requesting the banner again.
    /// </summary>
    private float adTimer = 0f;
    private bool adBannerShown = false;

    void Awake()
	{
		// Read in Awake because SetMaxInterfacePoint below switches on it.
		game = Initiation.game;

		SetMaxInterfacePoint ();
	}

    void Start()
	{
        // Set first, because ChangeGameState further down calls instance.ToggleInterface.
        instance = this;

		GameObject objectsToReposition = GameObject.Find ("ObjectsToReposition");
		// Kept so the banner callbacks can place the group relative to its starting height.
		objectsToRepositionInitY = objectsToReposition.transform.position.y;

        AdsManager.ShowAd(Appodeal.BANNER_BOTTOM);

		float minSide = Mathf.Min (Screen.width, Screen.height);

 		// Spacing grows with the shorter screen side. Example: minSide 1080 gives initDeltaYSmall
 		// -0.198 and initDeltaYBig -0.476, with minimums one tenth of those, and deltaStep 0.0005
 		// - 0.0108 = -0.0103.
 		initDeltaYSmall = -0.09f - minSide * 0.0001f;
		initDeltaYBig = -0.26f - minSide * 0.0002f;

		minDeltaYSmall = initDeltaYSmall * 0.1f;
		minDeltaYBig = initDeltaYBig * 0.1f;

		deltaStep = 0.0005f - minSide * 0.00001f;

        // noAnim is true, so UI animations are skipped while the scene builds. The move counters
        // are static and must be cleared for a fresh session.
        ChangeGameState(GameState.animating, true);
        moveNumber = 0;
        undoneMoves = 0;
        SetCardsSkin((SkinsManager.Skins)OptionsDialog.deck);
        // Only Spider uses the chosen difficulty; every other game is recorded as easy.
        difficulty = game == Game.Spider ? OptionsDialog.difficulty : GameDifficulty.easy;

		currentGame = BaseGame.InstantiateGame (game, this.gameObject);

        isGameWon = false;

        //change background images on the fly depending on the screen aspect ration
        float height = Camera.main.orthographicSize * 2;
        // Scales the pause table to cover the orthographic view: height is twice orthographicSize
        // and width follows the aspect. Example: size 5 at 1920×1080 gives 17.8 × 10.
        float width = height * Screen.width / Screen.height;
        pauseTable.transform.localScale = new Vector3(width, height, 1);

        pauseTable.GetComponent<MeshRenderer>().material.color = OptionsDialog.backColor;

		CalculatePositions(Input.deviceOrientation, true);
        
        initGame();
    }

    public void CalculatePositions(DeviceOrientation orientation, bool start = false)
    {
        float height = Camera.main.orthographicSize * 2;
        float width = height * Screen.width / Screen.height;
        pauseTable.transform.localScale = new Vector3(width, height, 1);

        currentGame.CalculatePositions(orientation, start);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Any press finishes running card flights at once; see BaseGame.BreakAnimation.
            currentGame.BreakAnimation();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (gameState == GameState.playing || gameState == GameState.animating) 
			{
                // Freezing time stops flights and timers while the exit prompt is open.
                // OnBackPressedHandler restores time for either answer.
                Time.timeScale = 0;
                MessageBoxBehaviour.Instance.OpenMessageBox("Exit to main menu?", MessageBoxBehaviour.MessageBoxType.YESNO, OnBackPressedHandler);
			} else if (gameState == GameState.pausing && pauseCanvas.activeInHierarchy) 
			{
				// Back while the pause canvas is open resumes play through Pause.
				Pause();
			}
		}

		currentGame.UpdateGame (gameState);

        if (gameState == GameState.playing)
        {
            // Time.deltaTime is 0 while timeScale is 0, so paused time does not count. The banner
            // is requested again after 30 playing seconds if it is not shown, and the timer
            // restarts only when that happens.
            adTimer += Time.deltaTime;
            if (adTimer >= 30 && !adBannerShown)
            {
                AdsManager.ShowAd(Appodeal.BANNER_BOTTOM);
                adTimer = 0;
            }
        }
	}

	private void OnBackPressedHandler(string result)
	{
        Time.timeScale = 1;
		if (result == "yes") {
			// Leaving mid-game counts as a loss and deletes the saved game.
			Statistics.SaveLose (game, difficulty);
			StateSaver.DeleteSave();
            AdsManager.HideAd(Appodeal.BANNER_BOTTOM);
			ToMainMenu ();
		}
    }

    private static float objectsToRepositionInitY;
	private void SetMaxInterfacePoint()
	{
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 is the
		// element's bottom edge and index 1 its top edge. Collection matches no case and keeps the
		// previous value.
		Vector3[] corners = new Vector3[4];
		switch (game)
		{
		case Game.ClassicSolitaire:
			GameObject.Find ("RestartButtonSolitaire").GetComponent<RectTransform> ().GetWorldCorners (corners);
			maxInterfaceYPoint = corners [0].y;//таймер
			break;
		case Game.Spider:
			GameObject.Find ("UndoButton").GetComponent<RectTransform> ().GetWorldCorners (corners);
			maxInterfaceYPoint = corners [1].y;//вверх кнопки undo
			break;
		case Game.FreeCell:
			GameObject.Find ("RestartButtonFreeCell").GetComponent<RectTransform> ().GetWorldCorners (corners);
			maxInterfaceYPoint = corners [0].y;//таймер
			break;
		case Game.Pyramid:
			GameObject.Find ("RestartButtonPyramid").GetComponent<RectTransform> ().GetWorldCorners (corners);
			maxInterfaceYPoint = corners [0].y;//таймер
			break;
		case Game.TriPeaks:
			GameObject.Find ("RestartButtonTriPeaks").GetComponent<RectTransform> ().GetWorldCorners (corners);
			maxInterfaceYPoint = corners [0].y;
			break;
		}
	}

    public void ToggleInterface(bool noAnim)
    {
		// noAnim only suppresses the UIAnimation show and hide calls; canvases and win effects
		// still switch.
		switch (gameState) 
		{
		case GameState.pausing:
			if (!noAnim) 
			{
				pauseCanvas.SetActive (true);
			}
			GameWonAnimationCanvas.Hide ();
			wonEffects.SetActive (false);
			break;
		case GameState.playing:
			pauseCanvas.SetActive (false);
			if (!noAnim) 
			{
                UIAnimation[] children = playingCavnas.GetComponentsInChildren<UIAnimation>();
                foreach (UIAnimation ch in children)
                {
                    ch.Show();
                }
			}
			GameWonAnimationCanvas.Hide ();
			wonEffects.SetActive (false);
			break;
		// Saving happens here, so entering gamewon through ChangeGameState is what records a win.
		// TriPeaks stores score, finished deals and longest streak instead of moves and time.
		case GameState.gamewon:
			switch (game) {
			case Game.Spider:
				Statistics.SaveWin (Game.Spider, difficulty, moveNumber);
				break;
            case Game.ClassicSolitaire:
                Statistics.SaveWin(Game.ClassicSolitaire, difficulty, moveNumber, ((Solitaire)currentGame).totalTime);
                break;
            case Game.FreeCell:
                Statistics.SaveWin(Game.FreeCell, difficulty, moveNumber, ((FreeCell)currentGame).totalTime);
                break;
            case Game.Pyramid:
                Statistics.SaveWin(Game.Pyramid, difficulty, moveNumber, ((Pyramid)currentGame).totalTime);
                break;
			case Game.TriPeaks:
				Statistics.SaveWin (Game.TriPeaks, difficulty, ((TriPeaks)currentGame).score, ((TriPeaks)currentGame).dealsFinished, ((TriPeaks)currentGame).longestStreak);
				break;
			}

			pauseCanvas.SetActive (false);
            if (!noAnim)
            {
                UIAnimation[] children = playingCavnas.GetComponentsInChildren<UIAnimation>();
                foreach (UIAnimation ch in children)
                {
                    ch.Hide();
                }
            }

            GameWonAnimationCanvas.Show ();
			wonEffects.SetActive (true);
            // The banner is hidden on a win; ResetGame shows it again.
            AdsManager.HideAd(Appodeal.BANNER_BOTTOM);
            break;
        case GameState.animating:
            pauseCanvas.SetActive(false);
            if (!noAnim)
            {
                UIAnimation[] children = playingCavnas.GetComponentsInChildren<UIAnimation>();
                foreach (UIAnimation ch in children)
                {
                    ch.Hide();
                }
            }
            GameWonAnimationCanvas.Hide();
            wonEffects.SetActive(false);
            break;
		}
    }

    public static void ChangeGameState(GameState newState, bool noAnim = false)
    {
        // Setting the current state again does nothing, so the interface toggles, and a win is
        // saved, once per real change. instance must already be set.
        if (gameState != newState)
        {
            previousState = gameState;
            gameState = newState;

            instance.ToggleInterface(noAnim);
        }
    }

    //функция вызываемая кнопкой паузы
    public void Pause()
    {
        // Works as a toggle between playing and pausing only; in any other state the call does
        // nothing.
        if (gameState == GameState.playing)
        {
            Time.timeScale = 0;
            ChangeGameState(GameState.pausing);
        }
        else if (gameState == GameState.pausing)
        {
            Time.timeScale = 1;
            ChangeGameState(GameState.playing);
        }
    }

    //функция сброса игры. Если перед сбросом игра не была закончена, показываем messagebox
    public void Restart()
	{
        // A finished game restarts without asking and turns music back on if it is enabled,
        // because the win screen stopped it.
        if (gameState != GameState.gamewon && gameState != GameState.gameover)
        {
            MessageBoxBehaviour.Instance.OpenMessageBox("restart the game?", MessageBoxBehaviour.MessageBoxType.YESNO, RestartMessageboxHandler);
        }
        else
        {
            this.RestartMessageboxHandler("yes");
            if(OptionsDialog.musicOn)
                SoundManager.ControlMusic(true);
        }
        
    }

    public void RestartMessageboxHandler(string result)
    {
        if (result == "yes")
        {
            // Starting and animating states ignore the request. Only an unfinished game (playing
            // or pausing) is saved as a loss and shows an interstitial.
            if (gameState == GameState.playing || gameState == GameState.pausing || gameState == GameState.gamewon || gameState == GameState.gameover)
            {
                if (gameState == GameState.playing || gameState == GameState.pausing)
                {
                    Statistics.SaveLose(game, difficulty);
                    AdsManager.ShowAd(Appodeal.INTERSTITIAL);
                }
                GameObject.Find("MovesText").GetComponent<Text>().text = "Moves: " + moveNumber;
                ResetGame();
            }
        }
    }

    //используется при запуске сцены. Создаёт или скрывает объекты, 
    //относящиеся к игровому процессу. Спайдер, например, тянет за собой кнопку redo,
    //а солитёру она ни к чему.
	private void initGame()
	{
        for(int i = 0; i < gameDependentObjects.Length; i++)
			gameDependentObjects[i].SetActive((int)game == i);
		
		currentGame.InitGame ();
    }

    //вызывается при вызове messageboxa на сброс игры
    private void ResetGame()
    {
        // Skin and difficulty are read again, so option changes made during play apply to the new
        // deal.
        SetCardsSkin((SkinsManager.Skins)OptionsDialog.deck);
        difficulty = game == Game.Spider ? OptionsDialog.difficulty : GameDifficulty.easy;

        // Entering animating also hides the win canvas and effects through ToggleInterface.
        ChangeGameState(GameState.animating);

		// Restores time in case the reset comes from a paused state.
		Time.timeScale = 1;

        isGameWon = false;

        // Counters and card histories are cleared before the variant deals, so the new deal starts
        // at move 0.
        ResetMoves();

		currentGame.ResetGame ();

        AdsManager.ShowAd(Appodeal.BANNER_BOTTOM);
    }

    public void ResetMoves()
    {
        moveNumber = 0;
        undoneMoves = 0;
        GameObject.Find("MovesText").GetComponent<Text>().text = "Moves: " + moveNumber;
        GameObject.Find("UndoButton").GetComponent<Button>().interactable = false;
        GameObject.Find("RedoButton").GetComponent<Button>().interactable = false;

		// Card state histories restart here. UndoRedo uses their count to tell when only the first
		// state remains.
		currentGame.InitCardStates();
    }

    public void allowRedraw(bool redraw)
    {
        redrawAllowed = redraw;
    }

    public bool isRedrawAllowed()
    {
        return redrawAllowed;
    }

    public void SetCardsSkin(SkinsManager.Skins skin)
    {
        SkinsManager.SetSkin(skin);
    }

	/// <summary>
	/// Objects whose name contains "Pile" resolve to a pile through the variant. Anything else must
	/// carry a DragCard and resolves to its card. The other out value stays null.
	/// </summary>
	public void getTargetPile(GameObject hitGameobject, out Pile destinationPile, out Card destinationCard)
    {
        destinationCard = null;
        destinationPile = null;

        if (hitGameobject.name.IndexOf("Pile", 0) >= 0)
        {
			destinationPile = currentGame.getPile (hitGameobject);
        }
        else
        {
			destinationCard = hitGameobject.GetComponent<DragCard> ().getCard ();
        }
    }

    public void fireUpdate()
    {
        this.currentGame.isUpdateNeccessary = true;
    }

    public void alterScore(int _score)
    {
    }

    public void showOptions()
    {
        pauseTable.transform.position = new Vector3(0, 0, -1);
        optionsDialog.SetActive(true);
        Time.timeScale = 0;
    }

    public void closeOptions()
    {
        pauseTable.transform.position = new Vector3(0, 0, 10);
        optionsDialog.SetActive(false);
        Time.timeScale = 1;
    }

    public void UndoRedo(bool undo)
    {
        if (undo)
        {
            //если это было самое первое состояние или достигнут предел отмен, выходим
            if (cardList[0].GetStateCount(true) == 1 || undoneMoves == 9)
                return;
            moveNumber--;
            undoneMoves++;
            GameObject.Find("RedoButton").GetComponent<Button>().interactable = true;            
        }
        else
        {
            if (undoneMoves == 0)
                return;
            moveNumber++;
            undoneMoves--;
            GameObject.Find("UndoButton").GetComponent<Button>().interactable = true;
        }

        GameObject.Find("MovesText").GetComponent<Text>().text = "Moves: " + moveNumber;

        // Counters change before rewinding, because each card reverts to the state for the new
        // moveNumber.
        currentGame.ProceedAcrossMoves(undo);

        // Buttons are checked again after the rewind. Example: after the ninth undo in a row, undo
        // is disabled, and redo stays enabled until undoneMoves returns to 0.
        if (cardList[0].GetStateCount(true) == 1 || undoneMoves == 9)
        {
            GameObject.Find("UndoButton").GetComponent<Button>().interactable = false;
        }
        if (undoneMoves == 0)
        {
            GameObject.Find("RedoButton").GetComponent<Button>().interactable = false;
        }
    }

    public void MadeMove()
    {
        // A new move discards the redo history, so redo is disabled.
        undoneMoves = 0;
        GameObject.Find("RedoButton").GetComponent<Button>().interactable = false;
        moveNumber++;
        GameObject.Find("MovesText").GetComponent<Text>().text = "Moves: " + moveNumber;
        GameObject.Find("UndoButton").GetComponent<Button>().interactable = true;

		SetMaxInterfacePoint ();
    }

    public void SetMove(int move)
    {
        moveNumber = move;
        GameObject.Find("MovesText").GetComponent<Text>().text = "Moves: " + moveNumber;
    }

    //для класической пасьянс
    public void UpdateTimeText(float newTime)
    {
        // Example: 125.7 s gives seconds 5 and minutes 2, shown as "Time: 2:05". Minutes are not
        // capped at 60.
        int seconds = (int)(newTime % 60);
        int minutes = (int)(newTime / 60);
        string secString = seconds < 10 ? "0" + seconds : seconds.ToString();
        string time = minutes + ":" + secString;
        timeText.text = "Time: " + time;
    }

	//для TriPeaks
	public void UpdateTriPeaksInterface(int dealsLeft, int dealsFinished, int score)
	{
		// The label shows one less than the deals-left value passed in.
		dealsLeftText.text = "Deals left: " + (dealsLeft - 1);
		dealsFinishedText.text = "Deals finished: " + dealsFinished;
		scoreText.text = "Score: " + score;
	}

    public void ToMainMenu()
    {
        Application.LoadLevel("menu");
    }

    public static void OnBannerShown()
    {
        Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(Vector2.zero);
        Vector3 topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        // The offset is 8.5% of the visible world height; for example, a view 10 units tall lifts
        // the group by 0.85. It is applied from the Y saved in Start, so repeated calls do not
        // stack.
        float factor = (topRight.y - bottomLeft.y) * 0.085f;

        GameObject go = GameObject.Find("ObjectsToReposition");
        go.transform.position = new Vector3(go.transform.position.x, objectsToRepositionInitY + factor, go.transform.position.z);

        instance.SetMaxInterfacePoint();

        instance.adBannerShown = true;
    }

    public static void OnBannerHidden()
    {
        // Returns the group to the Y saved in Start.
        GameObject go = GameObject.Find("ObjectsToReposition");
        go.transform.position = new Vector3(go.transform.position.x, objectsToRepositionInitY, go.transform.position.z);

        instance.SetMaxInterfacePoint();

        instance.adBannerShown = false;
    }

    public void ShowInfo()
    {
        // Pause toggles, so opening info during play pauses the game and CloseInfo's Pause call
        // resumes it.
        Pause();
        gameInfoText.text = gameInfos[(int)game];
        gameInfoText.fontSize = OptionsDialog.fontSize;
        gameInfoGO.SetActive(true);
    }

    public void CloseInfo()
    {
        gameInfoGO.SetActive(false);
        Pause();
    }

    #region TriPeaks

    public void ResetDealButtonOnClick()
    {
        // Other games ignore this button.
        if (game == Game.TriPeaks)
            ((TriPeaks)this.currentGame).ResetDealOnClick();
    }

	#endregion TriPeaks
}
