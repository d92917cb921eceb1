/*
 * Checks that a game in progress is saved and offered again at the next start. A second Session
 * built with the first one's Prefs stands for a restart, and Table renders every pile so the
 * layouts can be compared as one string. Accepting restores the table and the move count, while
 * declining deals anew and records a loss. The draw-three option and a four-digit move count also
 * carry over.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class ResumeTests
{
    /// <summary>
    /// Joins each live PileInfoDebug's pile name and card labels with "|"; face-down cards get a
    /// trailing "?" so faces are compared too.
    /// </summary>
    static string Table()
    {
        return string.Join("|", Engine.LiveObjects.Select(go => go.GetComponent<PileInfoDebug>()).Where(p => p != null)
            .Select(p => p.pileScript.getPileName() + ":" + string.Join(" ", p.pileScript.getCardList().Select(c => Session.Label(c) + (c.isVisible() ? "" : "?")))));
    }

    [Theory]
    [InlineData(GameScript.Game.Spider, "drag TablePile3:top TablePile10:top")]
    [InlineData(GameScript.Game.ClassicSolitaire, "tap PileDraw:top")]
    public void TheNextStartOffersToContinueTheSavedGame(GameScript.Game app, string move)
    {
        var first = new Session(app).Play();
        first.Run(move, "wait 1");
        string table = Table();

        // The table matches here but differs after declining below, so only the save can have set
        // these cards.
        var resumed = new Session(app, 99, first.Prefs);
        Assert.Contains("message box: \"do you want to continue previous game?\"", resumed.Run("tap Play", "wait 1", "show"));
        resumed.Run("tap yes", "wait 0.5");
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
        Assert.Equal(1, GameScript.moveNumber);
        Assert.Equal(table, Table());

        var dropped = new Session(app, 99, first.Prefs);
        dropped.Run("tap Play", "wait 1", "tap no", "wait 8");
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
        Assert.Equal(0, GameScript.moveNumber);
        Assert.NotEqual(table, Table());
        // Declining counts the saved game as one loss.
        Assert.Equal(1, Statistics.GetLosses(app, GameScript.GameDifficulty.easy));
    }

    [Fact]
    public void AGameOfAThousandMovesResumes()
    {
        var first = new Session(GameScript.Game.Spider).Play();
        // SetMove(999) puts the counter just below a thousand, so the next move reaches 1000.
        GameScript.instance.SetMove(999);
        first.Run("drag TablePile3:top TablePile10:top", "wait 1");
        string table = Table();

        new Session(GameScript.Game.Spider, 99, first.Prefs).Run("tap Play", "wait 1", "tap yes", "wait 0.5");
        Assert.Equal(1000, GameScript.moveNumber);
        Assert.Equal(table, Table());
    }

    [Fact]
    public void AGameGivenUpIsOneLossAndIsNotOfferedAgain()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire).Play();
        session.Run("tap PileDraw:top", "wait 1", "key escape", "tap yes", "wait 0.5");
        // Giving up removes the save, so Play starts without the prompt.
        Assert.DoesNotContain("message box", session.Run("tap Play", "wait 1", "show"));
        Assert.Equal(1, Statistics.GetLosses(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy));
    }

    [Fact]
    public void AResumedDrawThreeGameDrawsThree()
    {
        var first = new Session(GameScript.Game.ClassicSolitaire);
        first.Run("tap Options", "tap DrawThree", "tap Save");
        first.Play().Run("tap PileDraw:top", "wait 3");

        var resumed = new Session(GameScript.Game.ClassicSolitaire, 7, first.Prefs);
        resumed.Run("tap Play", "wait 3", "tap yes", "wait 2", "tap PileDraw:top", "wait 3");
        // Three cards at the deal plus three from the earlier tap make 6, and the tap after
        // resuming adds three more, 9.
        Assert.Equal(9, Session.Pile("PileWaste").count());
    }
}
