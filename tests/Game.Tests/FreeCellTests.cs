/*
 * Exercises FreeCell rules through a scripted Session and reads back piles, the move counter and
 * the shown text. The first test makes legal moves to a table pile, a suit pile and a free cell,
 * then fills all four free cells. It then expects a two-card drag to be refused with a tooltip
 * that later disappears. The second test lays out a nearly finished board and expects one drag to
 * end in an automatic finish and a recorded win.
 */
using System.Linq;
using Xunit;

public class FreeCellTests
{
    [Fact]
    public void CardsGoToFreeCellsSuitPilesAndPilesAndLongRunsAreRefused()
    {
        var session = new Session(GameScript.Game.FreeCell, 1).Play();
        // Three of these drags are expected to count; the second card dragged to the already
        // occupied WastePile1 is refused, which is why moveNumber is 3 and not 4.
        session.Run("drag TablePile8:top TablePile7:top", "drag TablePile6:top SuitPile1", "drag TablePile1:top WastePile1", "drag TablePile2:top WastePile1");
        // Skip(5) passes over the cards dealt beneath, so only the 10d and the 9c that landed on
        // it remain, seven cards in all as checked below.
        Assert.Equal(new[] { "10d", "9c" }, Session.Pile("TablePile7").getCardList().Skip(5).Select(Session.Label));
        Assert.Equal("As", Session.Label(Session.Pile("SuitPile1").lastCard()));
        Assert.Equal(new[] { "2h" }, Session.Pile("WastePile1").getCardList().Select(Session.Label));
        Assert.Equal(3, GameScript.moveNumber);

        // With WastePile2 to WastePile4 filled too, every free cell is occupied.
        session.Run("drag TablePile2:top WastePile2", "drag TablePile3:top WastePile3", "drag TablePile4:top WastePile4");
        // Index 5 of the seven cards picks up the top two, one more than may move with no free
        // cell.
        string shown = session.Run("drag TablePile7:5 TablePile5:top", "show");
        Assert.Contains("tooltip: \"you can move only 1 cards with 0 free cells.\"", shown);
        Assert.Equal(7, Session.Pile("TablePile7").count());
        // The refused drag moves nothing and is not counted: three earlier moves plus the three
        // free-cell moves give 6.
        Assert.Equal(6, GameScript.moveNumber);
        // The tooltip is temporary; six seconds later it no longer appears in the shown text.
        Assert.DoesNotContain("tooltip:", session.Run("wait 6", "show"));
    }

    [Fact]
    public void OrderedPilesFinishThemselvesAndTheWinIsRecorded()
    {
        var session = new Session(GameScript.Game.FreeCell) { Dump = "DeckPile" }.Play();
        string[] suits = { "d", "h", "s", "c" };
        // Each suit pile gets ace through ten of its suit, so each needs only J, Q and K, which
        // sit on the table in alternating colours.
        for (int s = 0; s < 4; s++)
            session.Lay("SuitPile" + (s + 1), new[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10" }.Select(r => r + suits[s]).ToArray());
        session.Lay("TablePile1", "Kh", "Qc", "Jd");
        session.Lay("TablePile2", "Kc", "Qh", "Js");
        session.Lay("TablePile3", "Kd", "Qs", "Jh");
        session.Lay("TablePile4", "Ks", "Qd", "Jc");
        for (int i = 5; i <= 8; i++) session.Lay("TablePile" + i);

        // The drag sets the finish off; the wait gives the twelve remaining cards time to reach
        // the suit piles, 10 + 3 = 13 each.
        session.Run("drag TablePile1:top TablePile2:top", "wait 15");
        Assert.Equal(GameScript.GameState.gamewon, GameScript.gameState);
        Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(13, Session.Pile("SuitPile" + i).count()));
        // The win is filed under FreeCell at easy difficulty, and a time above zero shows the
        // clock ran.
        Assert.Equal(1, Statistics.GetWins(GameScript.Game.FreeCell, GameScript.GameDifficulty.easy));
        Assert.True(Statistics.GetTime(GameScript.Game.FreeCell, GameScript.GameDifficulty.easy) > 0);
    }
}
