/*
 * Drives Spider from its menu through Session, checking the deal, moving runs, dealing from the
 * stock with undo, gathering a full suit run into a win pile, and how the difficulty sets the
 * number of suits dealt. Later steps in a test read pile counts that earlier steps produced.
 */
using System.Linq;
using Xunit;

public class SpiderTests
{
    [Fact]
    public void RunsMoveOneRankDownAndTheStockDealsACardOntoEachPile()
    {
        var session = new Session(GameScript.Game.Spider).Play();
        Assert.Equal(54, Enumerable.Range(1, 10).Sum(i => Session.Pile("TablePile" + i).count()));
        Assert.All(Enumerable.Range(1, 5), i => Assert.Equal(10, Session.Pile("DeckPile" + i).count()));

        session.Run("drag TablePile4:top TablePile9:top", "drag TablePile3:top TablePile10:top");
        // Skip(5) yielding exactly two cards means TablePile10 now holds seven, the count the
        // stock checks below build on.
        Assert.Equal(new[] { "5c", "4c" }, Session.Pile("TablePile10").getCardList().Skip(5).Select(Session.Label));
        Assert.Equal(6, Session.Pile("TablePile9").count());
        Assert.Equal(1, GameScript.moveNumber);
        // Index 5 is the 5c, so the 5c and 4c move together as one run.
        session.Run("drag TablePile10:5 TablePile2:top");
        Assert.Equal(new[] { "6c", "5c", "4c" }, Session.Pile("TablePile2").getCardList().Skip(4).Select(Session.Label));
        session.Run("tap UndoButton", "wait 0.1");

        session.Run("tap DeckPile5:top", "wait 3");
        Assert.Equal(2, GameScript.moveNumber);
        // With the run undone TablePile10 is back to seven cards, and the deal adds one: 7 + 1 =
        // 8.
        Assert.Equal(8, Session.Pile("TablePile10").count());
        Assert.True(Session.Pile("TablePile1").lastCard().isVisible());
        Assert.False(Session.Pile("DeckPile5").gameobject.activeSelf);

        // After undoing the deal, the same tap deals from DeckPile5 again and leaves DeckPile4 at
        // ten.
        session.Run("tap UndoButton", "wait 0.1", "tap DeckPile5:top", "wait 3");
        Assert.Equal(0, Session.Pile("DeckPile5").count());
        Assert.Equal(10, Session.Pile("DeckPile4").count());
        Assert.Equal(8, Session.Pile("TablePile10").count());
    }

    [Fact]
    public void AFullRunFliesToAWinPileAndAnEmptyTableWins()
    {
        // Lay sends every card it does not place to DeckPile1.
        var session = new Session(GameScript.Game.Spider) { Dump = "DeckPile1" }.Play();
        session.Lay("TablePile1", "Kc", "Qc", "Jc", "10c", "9c", "8c", "7c", "6c", "5c", "4c", "3c", "2c");
        session.Lay("TablePile2", "Ac");
        for (int i = 3; i <= 10; i++) session.Lay("TablePile" + i);

        // The Ac completes Kc down to Ac, thirteen cards, and Lay left piles 3 to 10 empty, so
        // nothing stays on the table.
        session.Run("drag TablePile2:top TablePile1:top", "wait 6");
        Assert.Equal(13, Session.Pile("winPile1").count());
        Assert.Equal(1, ((Spider)GameScript.instance.currentGame).pilesGathered);
        Assert.Equal(GameScript.GameState.gamewon, GameScript.gameState);
        Assert.Equal(1, Statistics.GetWins(GameScript.Game.Spider, GameScript.GameDifficulty.easy));
        Assert.False(StateSaver.SaveExists());

        // The gathered count is read after a restart, a deal and its undo, and must be back at
        // zero.
        session.Run("tap WonRestart", "wait 8", "tap DeckPile5:top", "wait 3", "tap UndoButton", "wait 0.1");
        Assert.Equal(0, ((Spider)GameScript.instance.currentGame).pilesGathered);
    }

    [Theory]
    [InlineData("Easy", 1)]
    [InlineData("Medium", 2)]
    [InlineData("Hard", 4)]
    public void TheDifficultySetsHowManySuitsAreDealt(string level, int suits)
    {
        var session = new Session(GameScript.Game.Spider);
        session.Run("tap Options", "tap " + level, "tap Save");
        session.Play();
        Assert.Equal(104, GameScript.instance.cardList.Count);
        Assert.Equal(suits, GameScript.instance.cardList.Select(c => c.hasSuit).Distinct().Count());
    }
}
