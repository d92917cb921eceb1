/*
 * Tests Pyramid pairing: free cards whose ranks total thirteen, or a lone king, go to the trash
 * pile, and covered cards stay. Other tests check that the empty deck turns the waste back, that
 * undo covers cards again, and that drawing or undoing drops the selection. The last checks that
 * clearing the pyramid wins.
 */
using System.Linq;
using Xunit;

public class PyramidTests
{
    [Fact]
    public void FreeCardsMakingThirteenOrAKingAreClearedAndCoveredOnesStay()
    {
        var session = new Session(GameScript.Game.Pyramid, 1) { Dump = "WastePile" }.Play();
        Pile table = Session.Pile("TablePile"), trash = Session.Pile("TrashPile");
        // In this deal the apex, index 0 and covered at first, is Kd.
        Assert.Equal("Kd", Session.Label(table.firstCard()));

        // None of these taps clears a card: the king at 0 is covered, and 22 with 25 are refused
        // as well.
        session.Run("tap TablePile:0", "tap TablePile:22", "tap TablePile:25");
        Assert.Equal(28, table.count());
        Assert.Equal(0, GameScript.moveNumber);

        // 3d and 10h total 13 and lie free in the bottom row, so both go to the trash in tap
        // order.
        session.Run("tap TablePile:21", "tap TablePile:24");
        Assert.Equal(new[] { "3d", "10h" }, trash.getCardList().Select(Session.Label));

        session.Run("tap PileDeck:top", "wait 1");
        Assert.Equal("7h", Session.Label(Session.Pile("WastePile").lastCard()));
        // Every stock card is laid onto the waste with Kh on top, leaving the stock empty and a
        // king free.
        session.Lay("WastePile", Session.Pile("PileDeck").getCardList().Select(Session.Label).Concat(new[] { "Kh" }).ToArray());
        session.Run("tap WastePile:top");
        Assert.Equal("Kh", Session.Label(trash.lastCard()));

        // Tapping the empty stock turns the waste back face down; one pair, one draw, the king and
        // this turn make 4 moves.
        session.Run("tap PileDeck");
        Assert.Equal(24, Session.Pile("PileDeck").count());
        Assert.All(Session.Pile("PileDeck").getCardList(), c => Assert.False(c.isVisible()));
        Assert.Equal(4, GameScript.moveNumber);
    }

    [Fact]
    public void AnUndoneMoveCoversItsCardsAgain()
    {
        var session = new Session(GameScript.Game.Pyramid, 18).Play();
        // Undoing the 26 and 27 pair brings both back and covers index 20 again, so tapping it
        // clears nothing.
        session.Run("tap TablePile:26", "tap TablePile:27", "tap UndoButton", "wait 1", "tap TablePile:20");
        Assert.Equal(28, Session.Pile("TablePile").count());
        Assert.Equal(0, Session.Pile("TrashPile").count());
    }

    [Fact]
    public void DrawingAndUndoingLetTheSelectedCardGo()
    {
        var session = new Session(GameScript.Game.Pyramid, 11).Play();
        // The card chosen on the waste is let go by the next draw, so tapping 24 afterwards pairs
        // with nothing.
        session.Run("tap PileDeck:top", "wait 1", "tap WastePile:top", "tap PileDeck:top", "wait 1", "tap TablePile:24");
        Assert.Equal(0, Session.Pile("TrashPile").count());

        // Undo also lets the selection go.
        session.Run("tap UndoButton", "tap WastePile:top");
        Assert.Equal(0, Session.Pile("TrashPile").count());
    }

    [Fact]
    public void ThePyramidGoneWinsTheGame()
    {
        var session = new Session(GameScript.Game.Pyramid, 1) { Dump = "TrashPile" }.Play();
        Pile table = Session.Pile("TablePile");
        // Every table card but the apex goes to the trash, leaving the lone Kd, which clears by
        // itself.
        session.Lay("TrashPile", table.getCardList().Skip(1).Select(Session.Label).ToArray());

        session.Run("tap TablePile:0", "wait 3");
        Assert.Equal(0, table.count());
        Assert.Equal(GameScript.GameState.gamewon, GameScript.gameState);
        Assert.Equal(1, Statistics.GetWins(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy));
        Assert.Equal(GameScript.moveNumber, Statistics.GetMoves(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy));
        Assert.Contains("TOTAL TIME:", session.Run("show"));
    }
}
