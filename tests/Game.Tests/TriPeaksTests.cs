/*
 * Plays TriPeaks under fixed seeds, checking streak scoring across a draw, undo and redo, the peak
 * bonus, the free redeal of a cleared table, and how ResetDeal spends the deals until the game is
 * won.
 */
using System.Linq;
using Xunit;

public class TriPeaksTests
{
    /// <summary>
    /// Reads the running game as TriPeaks so its score and deal counters can be asserted.
    /// </summary>
    static TriPeaks Game { get { return (TriPeaks)GameScript.instance.currentGame; } }

    [Fact]
    public void CardsNextToTheWasteScoreTheStreakAndADrawEndsIt()
    {
        var session = new Session(GameScript.Game.TriPeaks, 1).Play();
        Assert.Equal("7h", Session.Label(Session.Pile("WastePile").lastCard()));

        session.Run("tap TablePile:25", "tap TablePile:27", "wait 0.5");
        Assert.Equal("8d", Session.Label(Session.Pile("WastePile").lastCard()));
        Assert.Equal(10, Game.score);

        session.Run("tap PileDeck:top", "wait 1", "tap TablePile:18", "wait 0.5", "tap TablePile:23", "wait 0.5");
        // The undo below takes 40 to 20, so the last play was worth 20 and the one before 10: the
        // draw restarted the streak, 10 + 10 + 20 = 40.
        Assert.Equal(40, Game.score);
        Assert.Contains("Score: 40", session.Run("show"));

        session.Run("tap UndoButton", "wait 0.2");
        Assert.Equal(20, Game.score);
        session.Run("tap RedoButton", "wait 0.2");
        Assert.Equal(40, Game.score);
    }

    [Fact]
    public void AMoveAfterAnUndoScoresInPlaceOfTheUndoneOne()
    {
        var session = new Session(GameScript.Game.TriPeaks, 11).Play();
        // Replaying TablePile:22 takes the place of the undone play instead of adding to it, so
        // the total is 20 and one undo returns it to 10.
        session.Run("tap TablePile:21", "wait 1", "tap TablePile:22", "tap UndoButton", "tap TablePile:22", "wait 1");
        Assert.Equal(20, Game.score);
        session.Run("tap UndoButton");
        Assert.Equal(10, Game.score);
    }

    [Fact]
    public void PeaksScoreTheirBonusAndAClearedTableDealsAgainForFree()
    {
        var session = new Session(GameScript.Game.TriPeaks) { Dump = "PileDeck" }.Play();
        Pile table = Session.Pile("TablePile"), waste = Session.Pile("WastePile");
        Card[] peaks = table.getCardList().Take(3).ToArray();
        // Moving every table card except the first three onto the deck leaves only the peaks,
        // uncovered and face up.
        session.Lay("PileDeck", Session.Pile("PileDeck").getCardList().Concat(table.getCardList().Skip(3)).Select(Session.Label).ToArray());
        Assert.All(peaks, p => Assert.True(p.isVisible()));

        foreach (Card peak in peaks)
        {
            // The rank one above the peak, wrapping after the king: a king, 13, gives 13 % 13 + 1
            // = 1, the ace.
            int next = (int)peak.hasRang % 13 + 1;
            Card neighbour = Session.Pile("PileDeck").getCardList().First(c => (int)c.hasRang == next);
            session.Lay("WastePile", waste.getCardList().Select(Session.Label).Concat(new[] { Session.Label(neighbour) }).ToArray());
            session.Run("tap TablePile:0", "wait 0.5");
            if (peak == peaks[0]) session.Run("tap UndoButton", "wait 0.2", "tap TablePile:0", "wait 0.5");
        }
        Assert.Equal(600, Game.score);

        session.Run("wait 8");
        Assert.Equal(1, Game.dealsFinished);
        // The cleared table is dealt again without spending one of the three deals.
        Assert.Equal(3, Game.dealsLeft);
        Assert.Equal(28, table.count());
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
    }

    [Fact]
    public void ResetDealSpendsADealAndAfterTheLastTheScoreIsKept()
    {
        var session = new Session(GameScript.Game.TriPeaks) { Dump = "WastePile" }.Play();
        for (int deal = 3; deal > 0; deal--)
        {
            Assert.Equal(deal, Game.dealsLeft);
            Card open = Session.Pile("TablePile").lastCard();
            // OrderBy puts the cards one rank from the open table card last, so one of them ends
            // on top of the waste and the tap below can play the open card onto it.
            session.Lay("WastePile", Session.Pile("PileDeck").getCardList().Concat(Session.Pile("WastePile").getCardList())
                .OrderBy(c => System.Math.Abs(c.hasRang - open.hasRang) == 1).Select(Session.Label).ToArray());
            session.Run("tap TablePile:27", "tap ResetDeal", "wait 8");
        }
        Assert.Equal(GameScript.GameState.gamewon, GameScript.gameState);
        Assert.Equal(3, Game.dealsFinished);
        Assert.Equal(3, Statistics.GetDealsFinished(GameScript.Game.TriPeaks, GameScript.GameDifficulty.easy));
        Assert.Equal(1, Statistics.GetLongestStreak(GameScript.Game.TriPeaks, GameScript.GameDifficulty.easy));
        // One card is played per deal, giving a longest streak of 1 and a kept score of 3 × 10 =
        // 30.
        Assert.Contains("SCORE: 30", session.Run("wait 2", "show"));
    }
}
