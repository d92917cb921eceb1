/*
 * Shows a statistics panel for the current card game, filling UI Text fields from Statistics and
 * offering a reset paid for by watching a video ad. Open pauses play in the "game" scene, hides the
 * objects listed for that game, refreshes the texts and applies the user's font size. Close undoes
 * the hiding and resumes play. Reset asks through a yes/no message box, MessageBoxHandler then
 * shows the video, and the static OnVideoFinished wipes and redraws the numbers through the instance
 * that Open stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AppodealAds.Unity.Api;

public class StatsDialog : MonoBehaviour
{
    /// <summary>
    /// Objects hidden while the dialog is open and reactivated by Close; the array may be left
    /// null.
    /// </summary>
    public GameObject[] turnOffOnOpen;

    [Header("Spider")]
    public UnityEngine.UI.Text[] winsSpider;
    public UnityEngine.UI.Text[] lossesSpider;
    public UnityEngine.UI.Text[] movesSpider;
    public UnityEngine.UI.Text[] successSpider;

    [Header("Solitaire")]
    public UnityEngine.UI.Text  winsSolitaire;
    public UnityEngine.UI.Text  lossesSolitaire;
    public UnityEngine.UI.Text  successRateSolaire;
    public UnityEngine.UI.Text  bestTimeSolitaire;
    public UnityEngine.UI.Text  bestMovesSolitaire;

    [Header("FreeCell")]
    public UnityEngine.UI.Text  winsFreeCell;
    public UnityEngine.UI.Text  lossesFreeCell;
    public UnityEngine.UI.Text  successRateFreeCell;
    public UnityEngine.UI.Text  bestTimeFreeCell;
    public UnityEngine.UI.Text  bestMovesFreeCell;

    [Header("Pyramid")]
    public UnityEngine.UI.Text  winsPyramid;
    public UnityEngine.UI.Text  lossesPyramid;
    public UnityEngine.UI.Text  successPyramid;
    public UnityEngine.UI.Text  bestTimePyramid;
    public UnityEngine.UI.Text  bestMovesPyramid;

    [Header("TriPeaks")]
    //tripeaks
    public UnityEngine.UI.Text scoreTriPeaks;
    public UnityEngine.UI.Text dealsFinishedTriPeaks;
    public UnityEngine.UI.Text longestStreakTriPeaks;

    /// <summary>
    /// Per-game lists of objects that Open deactivates when that game is the one in
    /// Initiation.game; Close does not turn them back on.
    /// </summary>
    public GameObject[] spiderOddObjects;
    public GameObject[] solitaireOddObjects;
    public GameObject[] freeCelloddObjects;
    public GameObject[] pyramidOddObjects;
    public GameObject[] triPeaksOddObjects;

    /// <summary>
    /// Set by Open so the static OnVideoFinished can reach the dialog; stays null until the dialog
    /// has been opened once.
    /// </summary>
    private static StatsDialog instance;

    public void Open()
    {
        instance = this;

        // In the game scene, opening goes ahead only while a game is being played; otherwise the
        // method returns before anything is hidden, paused or shown.
        if (SceneManager.GetActiveScene().name == "game")
        {
            if (GameScript.gameState != GameScript.GameState.playing)
                return;
            AdsManager.HideAd(Appodeal.BANNER_BOTTOM);
            GameScript.ChangeGameState(GameScript.GameState.pausing, false);
        }


        if (turnOffOnOpen != null)
        {
            foreach (var p in turnOffOnOpen)
                p.SetActive(false);
        }
        gameObject.SetActive(true);
        // Hides the objects listed for the selected game; Collection and any other value match no
        // case and hide nothing.
        switch (Initiation.game)
        {
            case GameScript.Game.Spider:
                foreach (var o in spiderOddObjects)
                    o.SetActive(false);
                break;

            case GameScript.Game.ClassicSolitaire:
                foreach (var o in solitaireOddObjects)
                    o.SetActive(false);
                break;

            case GameScript.Game.FreeCell:
                foreach (var o in freeCelloddObjects)
                    o.SetActive(false);
                break;

            case GameScript.Game.Pyramid:
                foreach (var o in pyramidOddObjects)
                    o.SetActive(false);
                break;

            case GameScript.Game.TriPeaks:
                foreach (var o in triPeaksOddObjects)
                    o.SetActive(false);
                break;
        }

        // Inside a game the stats follow the game being played; elsewhere they follow the one
        // chosen in Initiation.
        if (SceneManager.GetActiveScene().name == "game")
            UpdateInfo(GameScript.game);
        else
            UpdateInfo(Initiation.game);

        // Passing true includes inactive children, so texts on hidden panels also get the user's
        // font size; best fit is turned off because it would override fontSize.
        var texts = GetComponentsInChildren<Text>(true);
        foreach (var t in texts)
        {
            t.fontSize = OptionsDialog.fontSize;
            t.resizeTextForBestFit = false;
        }

        // The reset button is shown only if a video ad is already loaded; this is checked once per
        // Open and not updated while the dialog stays open.
        if (!AdsManager.IsAdLoaded(Appodeal.VIDEO))
            transform.Find("Reset").gameObject.SetActive(false);
        else
            transform.Find("Reset").gameObject.SetActive(true);
    }

    /// <summary>
    /// Callback for the reset confirmation box; any answer other than "yes" does nothing.
    /// </summary>
    private void MessageBoxHandler(string message)
    {
        if (message == "yes")
        {
            AdsManager.ShowAd(Appodeal.VIDEO);
        }
    }

    public static void OnVideoFinished()
    {
        // Resets only while the dialog is visible, then redraws using the same game choice as
        // Open.
        if (instance != null && instance.gameObject.activeInHierarchy)
        {
            Statistics.Reset();
            if (SceneManager.GetActiveScene().name == "game")
                instance.UpdateInfo(GameScript.game);
            else
                instance.UpdateInfo(Initiation.game);
        }
    }

    /// <summary>
    /// Writes the stored numbers for one game into its text fields; for Collection it calls itself
    /// once per game, so every game's fields must be assigned.
    /// </summary>
    void UpdateInfo(GameScript.Game game)
    {
        int wins, losses;
        string successRate = string.Empty;

        switch (game)
        {
            case GameScript.Game.Spider:
                for (int i = 0; i < winsSpider.Length; i++)
                {
                    wins = Statistics.GetWins(GameScript.Game.Spider, (GameScript.GameDifficulty)i);
                    losses = Statistics.GetLosses(GameScript.Game.Spider, (GameScript.GameDifficulty)i);
                    winsSpider[i].text = wins.ToString();
                    lossesSpider[i].text = losses.ToString();
                    movesSpider[i].text = Statistics.GetMoves(GameScript.Game.Spider, (GameScript.GameDifficulty)i).ToString();
                    // Success rate is wins over all finished games, truncated: 2 wins and 1 loss
                    // give 66.6, shown as 66%. With no losses the division is skipped: 100% if
                    // there are any wins, else 0%.
                    if (losses != 0)
                        successRate = (wins * 100 / (wins + losses)).ToString() + "%";
                    else if (wins != 0)
                        successRate = "100%";
                    else
                        successRate = "0%";

                    successSpider[i].text = successRate;
                }
                break;

            case GameScript.Game.ClassicSolitaire:
                wins = Statistics.GetWins(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy);
                losses = Statistics.GetLosses(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy);
                winsSolitaire.text = wins.ToString();
                lossesSolitaire.text = losses.ToString();
                bestMovesSolitaire.text = Statistics.GetMoves(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy).ToString();
                if (losses != 0)
                    successRate = (wins * 100 / (wins + losses)).ToString() + "%";
                else if (wins != 0)
                    successRate = "100%";
                else
                    successRate = "0%";
                successRateSolaire.text = successRate;
                // Best time in seconds becomes m:ss: 125.7 gives seconds 5 and minutes 2, printed
                // as 2:05; minutes are not wrapped at 60.
                float time = Statistics.GetTime(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy);
                int seconds = (int)(time % 60);
                int minutes = (int)(time / 60);
                string sec;
                if (seconds < 10)
                    sec = "0" + seconds;
                else
                    sec = seconds.ToString();
                bestTimeSolitaire.text = minutes + ":" + sec;
                break;
            case GameScript.Game.FreeCell:
                wins = Statistics.GetWins(GameScript.Game.FreeCell, GameScript.GameDifficulty.easy);
                losses = Statistics.GetLosses(GameScript.Game.FreeCell, GameScript.GameDifficulty.easy);
                winsFreeCell.text = wins.ToString();
                lossesFreeCell.text = losses.ToString();
                bestMovesFreeCell.text = Statistics.GetMoves(GameScript.Game.FreeCell, GameScript.GameDifficulty.easy).ToString();
                if (losses != 0)
                    successRate = (wins * 100 / (wins + losses)).ToString() + "%";
                else if (wins != 0)
                    successRate = "100%";
                else
                    successRate = "0%";
                successRateFreeCell.text = successRate;
                float timeFreeCell = Statistics.GetTime(GameScript.Game.FreeCell, GameScript.GameDifficulty.easy);
                int secondsFreeCell = (int)(timeFreeCell % 60);
                int minutesFreeCell = (int)(timeFreeCell / 60);
                string secFreeCell;
                if (secondsFreeCell < 10)
                    secFreeCell = "0" + secondsFreeCell;
                else
                    secFreeCell = secondsFreeCell.ToString();
                bestTimeFreeCell.text = minutesFreeCell + ":" + secFreeCell;
                break;
            case GameScript.Game.Pyramid:
                wins = Statistics.GetWins(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy);
                losses = Statistics.GetLosses(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy);
                winsPyramid.text = wins.ToString();
                lossesPyramid.text = losses.ToString();
                bestMovesPyramid.text = Statistics.GetMoves(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy).ToString();
                if (losses != 0)
                    successRate = (wins * 100 / (wins + losses)).ToString() + "%";
                else if (wins != 0)
                    successRate = "100%";
                else
                    successRate = "0%";
                successPyramid.text = successRate;
                float timePyramid = Statistics.GetTime(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy);
                int secondsPyramid = (int)(timePyramid % 60);
                int minutesPyramid = (int)(timePyramid / 60);
                string secPyramid;
                if (secondsPyramid < 10)
                    secPyramid = "0" + secondsPyramid;
                else
                    secPyramid = secondsPyramid.ToString();
                bestTimePyramid.text = minutesPyramid + ":" + secPyramid;
                break;
            // TriPeaks shows score, deals finished and longest streak instead of wins and losses,
            // all read at easy difficulty like the other single-difficulty games.
            case GameScript.Game.TriPeaks:
                scoreTriPeaks.text = Statistics.GetScore(GameScript.Game.TriPeaks, GameScript.GameDifficulty.easy).ToString();
                dealsFinishedTriPeaks.text = Statistics.GetDealsFinished(GameScript.Game.TriPeaks, GameScript.GameDifficulty.easy).ToString();
                longestStreakTriPeaks.text = Statistics.GetLongestStreak(GameScript.Game.TriPeaks, GameScript.GameDifficulty.easy).ToString();
                break;
            case GameScript.Game.Collection:
                // Walks the enum values from ClassicSolitaire to TriPeaks by integer, which relies on
                // those members being consecutive.
                for (int i = (int)GameScript.Game.ClassicSolitaire; i <= (int)GameScript.Game.TriPeaks; i++)
                    UpdateInfo((GameScript.Game)i);
                break;
        }
    }

    /// <summary>
    /// Only asks for confirmation; the statistics are cleared later in OnVideoFinished.
    /// </summary>
    public void Reset()
    {
        MessageBoxBehaviour.Instance.OpenMessageBox("Watch a video to reset your statistics.", MessageBoxBehaviour.MessageBoxType.YESNO, MessageBoxHandler);
    }

    public void Close()
    {
        // Reactivates everything Open hid from turnOffOnOpen, then in the game scene resumes play
        // and shows the banner, which Open hid.
        if (turnOffOnOpen != null)
        {
            foreach (var p in turnOffOnOpen)
                p.SetActive(true);
        }

        if (SceneManager.GetActiveScene().name == "game")
            GameScript.ChangeGameState(GameScript.GameState.playing, false);
        if (Application.loadedLevelName == "game")
            AdsManager.ShowAd(Appodeal.BANNER_BOTTOM);

        gameObject.SetActive(false);
    }

    void Update()
    {
        // Escape closes the dialog only while it is active in the hierarchy.
        if (Input.GetKeyDown(KeyCode.Escape) && gameObject.activeInHierarchy)
            Close();
    }
}
