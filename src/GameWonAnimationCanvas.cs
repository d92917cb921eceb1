/*
 * Plays the win screen. Show stops the music and runs a coroutine that fades in the background,
 * reveals and animates the child elements, fills in the result text, shows an interstitial, then
 * restarts music once the win sound ends. Hide deactivates every descendant. Both are static and
 * go through the instance set in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using AppodealAds.Unity.Api;

public class GameWonAnimationCanvas : MonoBehaviour 
{

	public float delay;
    private float period;
    /// <summary>
    /// Number of fade steps. period = delay / 30, so the fade takes about delay seconds; for
    /// example, delay 1.5 gives 0.05 s per step.
    /// </summary>
    private float iterations = 30;
    private static GameWonAnimationCanvas instance;


    // Use this for initialization
    void Start() 
    {
        instance = this;
        period = delay / iterations;
    }

    public static void Show()
    {
        SoundManager.ControlMusic(false);
        instance.StartCoroutine(instance.ShowWinCanvas());
    }

    public static void Hide()
    {
        instance.HideWinCanvas();
    }

    private void HideWinCanvas()
    {
        Transform[] children = GetComponentsInChildren<Transform>(true);
        // Index 0 is this object itself, which stays active so Show can still start a coroutine on
        // it.
        for (int i = 1; i < children.Length; i++)
        {
            children[i].gameObject.SetActive(false);
        }
    }

    private IEnumerator ShowWinCanvas()
    {
        Image background = transform.Find("background").GetComponent<Image>();
        background.gameObject.SetActive(true);
        Color col = Color.clear;
        for (int i = 0; i < iterations; i++)
        {
            // Alpha rises by 0.03 per step and reaches 0.9 after 30 steps, so the background never
            // becomes fully opaque.
            col.a += 0.9f / iterations;
            background.color = col;
            yield return new WaitForSeconds(period);
        }
        SoundManager.PlaySound(SoundManager.Sound.GameWon);
        Transform[] children = GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children)
        {
            // The time line is shown only for the timed games: Solitaire, FreeCell and Pyramid.
            if (child.gameObject.name == "timeTextGameWon" && GameScript.game != GameScript.Game.ClassicSolitaire && GameScript.game != GameScript.Game.FreeCell && GameScript.game != GameScript.Game.Pyramid)
                continue;
            child.gameObject.SetActive(true);
            if (child.GetComponent<UIAnimation>() != null)
            {
                child.GetComponent<UIAnimation>().Show();
            }
        }

		Text text = transform.FindChild ("movesTextGameWon").GetComponent<Text> ();
		text.text = "TOTAL MOVES: " + GameScript.moveNumber;
        text.fontSize = OptionsDialog.fontSize;
        if (GameScript.game == GameScript.Game.TriPeaks)
        {
            // TriPeaks reuses the moves line to show its score.
            text.text = "SCORE: " + ((TriPeaks)GameScript.instance.currentGame).score;
        }

        if (GameScript.game == GameScript.Game.ClassicSolitaire || GameScript.game == GameScript.Game.FreeCell || GameScript.game == GameScript.Game.Pyramid)
        {
            text = transform.FindChild("timeTextGameWon").GetComponent<Text>();
            // Takes everything after the first colon of the in-game time label; for example,
            // "Time: 2:05" becomes " 2:05".
            text.text = "TOTAL TIME: " + GameScript.instance.timeText.text.Substring(GameScript.instance.timeText.text.IndexOf(":") + 1);
            text.fontSize = OptionsDialog.fontSize;
        }

        yield return new WaitForSeconds(0.5f);
        AdsManager.ShowAd(Appodeal.INTERSTITIAL);

        // Music resumes only after the win sound has had time to play, and only if music is
        // enabled.
        yield return new WaitForSeconds(SoundManager.GetClipLenght(SoundManager.Sound.GameWon));
        if(OptionsDialog.musicOn)
            SoundManager.ControlMusic(true);
    }
}
