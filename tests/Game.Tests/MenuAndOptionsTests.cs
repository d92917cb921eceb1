/*
 * Drives the menu and options screens through Session commands and reads the effects back from
 * shown text, Statistics, the skin and the scene. The tests cover opening and closing dialogs with
 * taps and the escape key, and the game picker of the collection build. They also cover options
 * saved to Prefs and read by a second Session, a skin unlocked by a rewarded video, and statistics
 * display and reset. The rest check the banner moving the bottom bar, the info panel pausing play,
 * and layouts redone when the screen turns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndOptionsTests
{
    [Fact]
    public void TheMenuOpensItsDialogsEscapeClosesThemAndExitQuits()
    {
        var session = new Session(GameScript.Game.FreeCell);
        // Before Play the main menu shows the logo of the game the Session was built for.
        Assert.Contains("logo: logo FreeCell", session.Run("show"));
        // Stats opens a dialog with its own Reset and Close buttons, and escape returns to the
        // four menu buttons.
        Assert.Contains("buttons: Reset, Close", session.Run("tap Stats", "show"));
        Assert.Contains("buttons: Play, Options, Stats, Exit", session.Run("key escape", "show"));
        Assert.Contains("toggles: ", session.Run("tap Options", "show"));
        Assert.DoesNotContain("toggles: ", session.Run("key escape", "show"));
        session.Run("tap Exit");
        // Exit is seen through Engine.QuitRequested.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheCollectionPicksGamesNamesItsOptionsAndFillsEveryGamesStatistics()
    {
        var session = new Session(GameScript.Game.Collection);
        // In the collection, Play leads to a game picker, and Back returns to the main menu.
        Assert.Contains("buttons: ClassicSolitaire, Spider, FreeCell, Pyramid, TriPeaks, Back", session.Run("tap Play", "show"));
        Assert.Contains("buttons: Play, Options, Stats, Exit", session.Run("tap Back", "show"));
        // The option texts name the game each option applies to, as one dialog holds options for
        // several games.
        string options = session.Run("tap Options", "show", "tap Cancel");
        Assert.Contains("DrawThreeCards/Text: Draw cards (Klondike)", options);
        Assert.Contains("Difficulty/Text: Choose the level of difficulty (Spider)", options);

        // Medium is saved before play, yet the loss recorded below still shows under
        // SolitaireStats.
        session.Run("tap Options", "tap Medium", "tap Save");
        session.Play("ClassicSolitaire");
        // Giving up through escape and yes records the game as a loss.
        session.Run("key escape", "tap yes", "wait 0.5");
        string stats = session.Run("tap Stats", "show");
        Assert.Contains("SolitaireStats/losses: 1", stats);
        // Even a game never played, such as TriPeaks, has its statistics filled, with a score of
        // 0.
        Assert.Contains("TriPeaksStats/score: 0", stats);
    }

    [Fact]
    public void SavedOptionsLastAcrossARestartAndCancelDropsChanges()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire);
        // Every option is changed and then saved, and the wait follows the save before the
        // background colour is read.
        session.Run("tap Options", "tap SoundOff", "tap MusicOff", "tap DrawThree", "tap Red", "tap Save", "wait 1.5");
        Assert.Contains("background colour RGBA(1.000, 0.000, 0.000, 1.000)", session.Run("show"));
        Assert.Contains("music: stopped, sound: none", session.Run("tap Stats", "show"));

        // A second Session given the first one's Prefs stands for a restart with the saved
        // options.
        var again = new Session(GameScript.Game.ClassicSolitaire, 7, session.Prefs);
        // Cancel drops the SoundOn tap, so the options read back still match what was saved.
        again.Run("tap Options", "tap SoundOn", "tap Cancel");
        string shown = again.Run("tap Options", "show");
        Assert.Contains("SoundOn off, SoundOff on, MusicOn off, MusicOff on, Green off, Red on, DrawOne off, DrawThree on", shown);
        again.Run("tap Cancel");
        again.Play();
        Assert.Contains("table colour RGBA(1.000, 0.000, 0.000, 1.000)", again.Run("show"));
        // The draw option also reaches the game object itself.
        Assert.True(((Solitaire)GameScript.instance.currentGame).threeCardsDraw);
    }

    [Fact]
    public void ALockedSkinOpensAfterTheVideoAndTheCardsTakeTheSkinOnSave()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire).Play();
        // Basic is locked, so tapping it asks for a video instead of selecting it.
        session.Run("tap Options", "tap Basic");
        Assert.Contains("message box: \"Please, watch a video to unlock this skin.\"", session.Run("show"));
        // Yes plays the rewarded video; afterwards the skin is unlocked but not yet chosen, so
        // Secondary stays on.
        Assert.Contains("rewarded video shown", session.Run("tap yes"));
        Assert.Contains("Basic off, Secondary on", session.Run("show"));

        // A second tap now selects Basic, and Save gives the cards already on the table textures
        // from Set0.
        session.Run("tap Basic", "tap Save");
        Assert.Equal(SkinsManager.Skins.Basic, SkinsManager.skin);
        Card top = Session.Pile("PileTable1").lastCard();
        Assert.StartsWith("Textures/Set0/", top.gameobject.GetComponent<Renderer>().material.mainTexture.name);
    }

    [Fact]
    public void StatisticsShowRatesAndBestTimesAndResetAfterTheVideo()
    {
        var session = new Session(GameScript.Game.Pyramid);
        // Two wins and one loss give 2 of 3, shown as 66%, so the rate is cut off rather than
        // rounded. 125.7 s shows as 2:05, dropping the fraction, and the lower 40 is kept as best
        // moves.
        Statistics.SaveWin(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy, 40, 125.7f);
        Statistics.SaveWin(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy, 50, 300f);
        Statistics.SaveLose(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy);

        string stats = session.Run("tap Stats", "show");
        Assert.Contains("PyramidStats/wins: 2", stats);
        Assert.Contains("PyramidStats/successRate: 66%", stats);
        Assert.Contains("PyramidStats/bestTime: 2:05", stats);
        Assert.Contains("PyramidStats/bestMoves: 40", stats);
        // 27 more wins and 20 more losses make 29 wins in 50 games, shown as 58%; the dialog is
        // reopened to read the new figures.
        for (int i = 0; i < 47; i++)
        {
            if (i < 27) Statistics.SaveWin(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy, 50);
            else Statistics.SaveLose(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy);
        }
        Assert.Contains("PyramidStats/successRate: 58%", session.Run("key escape", "tap Stats", "show"));
        // Reset is gated by a video, and yes clears the counters.
        Assert.Contains("message box: \"Watch a video to reset your statistics.\"", session.Run("tap Reset", "show"));
        Assert.Contains("PyramidStats/wins: 0", session.Run("tap yes", "show"));
    }

    [Fact]
    public void TheBannerLiftsTheBottomBarAndReturnsThirtySecondsAfterBeingHidden()
    {
        var session = new Session(GameScript.Game.Spider).Play();
        // With the banner hidden, the bar sits at -4.55 and stays there after 20 seconds. It rises
        // to -3.70 once 40 seconds have passed.
        AdsManager.HideAd(8);
        Assert.Contains("bottom bar at y -4.55", session.Run("show"));
        Assert.Contains("bottom bar at y -4.55", session.Run("wait 20", "show"));
        Assert.Contains("bottom bar at y -3.70", session.Run("wait 20", "show"));
    }

    [Fact]
    public void InfoShowsTheGameAndCloseResumes()
    {
        var session = new Session(GameScript.Game.TriPeaks).Play();
        // Opening info pauses the game, and closing it resumes play.
        string shown = session.Run("tap Info", "show");
        Assert.Contains("InfoText: TriPeaks:", shown);
        Assert.Equal(GameScript.GameState.pausing, GameScript.gameState);
        session.Run("tap CloseInfo");
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
        // Substring(9) drops the "gui: FPS:" prefix, and the value, parsed with the invariant
        // culture, must be close to 60.
        string fps = session.Run("show").Split('\n').First(l => l.StartsWith("gui: FPS:")).Substring(9);
        Assert.InRange(float.Parse(fps, System.Globalization.CultureInfo.InvariantCulture), 59f, 61f);
    }

    [Fact]
    public void TurningTheDeviceLaysOutTheMenuCardsAndKlondikeAgain()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire);
        // The scale of this menu card is taken in portrait and must change once the screen turns
        // to landscape.
        Transform menuCard = GameObject.Find("menuCard0").transform;
        Vector3 portraitCard = menuCard.localScale;
        session.Run("orient landscape", "wait 1.5");
        Assert.True(Screen.width > Screen.height);
        Assert.NotEqual(portraitCard, menuCard.localScale);

        var game = new Session(GameScript.Game.ClassicSolitaire).Play();
        Pile pile = Session.Pile("PileTable7");
        // The card size is read from Card.cardSize; turning the screen recomputes it and moves the
        // pile.
        Vector3 before = pile.gameobject.transform.position, size = Card.cardSize;
        game.Run("orient landscape", "wait 1.5");
        Assert.NotEqual(size, Card.cardSize);
        Assert.NotEqual(before, pile.gameobject.transform.position);
        // Every card takes the new size, and the first card lines up with its pile on x to three
        // decimal places.
        Assert.Equal(Card.cardSize, pile.lastCard().gameobject.transform.localScale);
        Assert.Equal(pile.gameobject.transform.position.x, pile.firstCard().gameobject.transform.position.x, 3);
        game.Run("orient portrait", "wait 1.5");
        Assert.True(Screen.width < Screen.height);
        // Turning back to portrait returns the pile exactly to its first position.
        Assert.Equal(before, pile.gameobject.transform.position);
    }
}
