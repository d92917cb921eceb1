/*
 * Covers the play controls: the undo limit and greyed buttons in Pyramid, the clock stopping
 * during a pause in FreeCell, and the restart dialog in Klondike, which records a loss and deals
 * again.
 */
using Xunit;

public class PlayControlsTests
{
    [Fact]
    public void UndoGoesBackNineMovesAtMostAndGreysItsButtons()
    {
        var session = new Session(GameScript.Game.Pyramid).Play();
        // Twelve draws, each given a second to finish before the next.
        for (int i = 0; i < 12; i++) session.Run("tap PileDeck:top", "wait 1");
        Assert.Equal(12, Session.Pile("WastePile").count());

        // Ten undos are asked for but only nine take effect, leaving 3 moves and 3 waste cards.
        // Undo is then greyed while redo stays live.
        for (int i = 0; i < 10; i++) session.Run("tap UndoButton");
        Assert.Equal(3, GameScript.moveNumber);
        Assert.Equal(3, Session.Pile("WastePile").count());
        Assert.Contains("UndoButton (greyed), RedoButton,", session.Run("show"));

        // Each redo replays one undone draw, so 3 becomes 5.
        session.Run("tap RedoButton", "tap RedoButton", "wait 0.1");
        Assert.Equal(5, Session.Pile("WastePile").count());
        Assert.Equal(5, GameScript.moveNumber);
    }

    [Fact]
    public void PauseStopsTheClockUntilResumed()
    {
        var session = new Session(GameScript.Game.FreeCell).Play();
        FreeCell game = (FreeCell)GameScript.instance.currentGame;
        session.Run("tap Pause");
        // totalTime read during the pause must not change over three seconds; after resuming,
        // three seconds add nearly 3.
        float paused = game.totalTime;
        Assert.Contains("PAUSED", session.Run("wait 3", "show"));
        Assert.Equal(paused, game.totalTime);

        session.Run("tap Resume", "wait 3");
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
        Assert.True(game.totalTime > paused + 2.9f);
    }

    [Fact]
    public void RestartAsksAndCountsTheGameUnderWayAsLost()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire).Play();
        session.Run("tap PileDraw:top", "wait 1");
        Assert.Contains("message box: \"restart the game?\"", session.Run("tap Restart", "show"));
        // No leaves the game as it was.
        session.Run("tap no");
        Assert.Equal(1, GameScript.moveNumber);

        // Yes records a loss, shows an interstitial and deals again; the new deal starts with one
        // card in the waste.
        string log = session.Run("tap Restart", "tap yes", "wait 5");
        Assert.Contains("interstitial shown", log);
        Assert.Equal(0, GameScript.moveNumber);
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
        Assert.Equal(1, Statistics.GetLosses(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy));
        Assert.Equal(1, Session.Pile("PileWaste").count());
    }
}
