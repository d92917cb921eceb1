/*
 * Checks Klondike (ClassicSolitaire) play: drawing from the stock in threes and turning the waste
 * back, table moves by alternating colour and falling rank, building suit piles from the ace, and
 * the automatic finish with its win records. Most tests use Dump and Lay to set out a known
 * position, then drive it with tap, drag and wait commands. Afterwards they inspect the piles, the
 * move counter and Statistics.
 */
using System.Linq;
using Xunit;

public class KlondikeTests
{
    /// <summary>
    /// Builds labels for consecutive ranks of one suit, mapping 1 to A and 11 to 13 onto J, Q, K;
    /// for example Run("d", 9, 12) gives 9d, 10d, Jd, Qd. Enumerable.Range takes a count, hence to
    /// - from + 1.
    /// </summary>
    static string[] Run(string suit, int from, int to)
    {
        return Enumerable.Range(from, to - from + 1).Select(r => (r == 1 ? "A" : r > 10 ? "JQK"[r - 11].ToString() : r.ToString()) + suit).ToArray();
    }

    [Fact]
    public void ThreeCardDrawsAndTheEmptyStockTurnsTheWasteBack()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire);
        // Draw three is chosen and saved before play, so the opening deal already shows three
        // waste cards.
        session.Run("tap Options", "tap DrawThree", "tap Save");
        session.Play();
        Pile deck = Session.Pile("PileDraw"), waste = Session.Pile("PileWaste");
        Assert.Equal(3, waste.count());

        while (deck.count() > 0) session.Run("tap PileDraw:top", "wait 2.5");
        // 52 cards less the 28 dealt to the seven table columns leaves 24, all now face up in the
        // waste.
        Assert.Equal(24, waste.count());
        Assert.All(waste.getCardList(), c => Assert.True(c.isVisible()));
        int move = GameScript.moveNumber;

        // Tapping the empty stock turns the whole waste back face down and counts as one move.
        session.Run("tap PileDraw");
        Assert.Equal(24, deck.count());
        Assert.Equal(0, waste.count());
        Assert.All(deck.getCardList(), c => Assert.False(c.isVisible()));
        Assert.Equal(move + 1, GameScript.moveNumber);
    }

    [Fact]
    public void ACardLetGoOnTheEmptyStockTurnsTheWasteAsOneMove()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire) { Dump = "PileWaste" }.Play();
        session.Lay("PileDraw");
        // A card let go on the emptied stock still turns the waste back, and that counts as the
        // single move.
        session.Run("drag PileTable2:0 PileDraw");
        Assert.Equal(0, Session.Pile("PileWaste").count());
        Assert.Equal(1, GameScript.moveNumber);
    }

    [Fact]
    public void TableMovesFollowColourAndRankAndRevealTheCardBelow()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire) { Dump = "PileDraw" }.Play();
        session.Lay("PileTable1", "(2c)", "8h");
        session.Lay("PileTable2", "9s");
        session.Lay("PileTable3");
        session.Lay("PileTable4", "(3c)", "Kd", "Qs");
        session.Lay("PileTable5", "9h");

        // Both drags are refused: 8h on 9h shares a colour, and Qs (index 2 of PileTable4) is not
        // one rank below 8h. Neither moves a card nor counts.
        session.Run("drag PileTable1:top PileTable5:top", "drag PileTable4:2 PileTable1:top");
        Assert.Equal(2, Session.Pile("PileTable1").count());
        Assert.Equal(0, GameScript.moveNumber);

        // 8h on 9s is red on black and one rank lower, so it is accepted and the card left below
        // it is turned up.
        session.Run("drag PileTable1:top PileTable2:top");
        Assert.Equal(new[] { "9s", "8h" }, Session.Pile("PileTable2").getCardList().Select(Session.Label));
        Assert.True(Session.Pile("PileTable1").lastCard().isVisible());

        // Index 1 takes Kd together with the Qs on it; a king may fill the empty PileTable3, and
        // the whole run moves as one move.
        session.Run("drag PileTable4:1 PileTable3");
        Assert.Equal(new[] { "Kd", "Qs" }, Session.Pile("PileTable3").getCardList().Select(Session.Label));
        Assert.True(Session.Pile("PileTable4").lastCard().isVisible());
        Assert.Equal(2, GameScript.moveNumber);
    }

    [Fact]
    public void AcesStartTheSuitPilesAndTheNextRankOfTheSuitFollows()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire) { Dump = "PileDraw" }.Play();
        session.Lay("PileTable1", "2h");
        session.Lay("PileTable2", "Ah");
        session.Lay("PileTable3", "2s");

        // 2h onto the empty PileHeart is refused, then Ah starts it; 2s of another suit is
        // refused, and finally 2h follows the ace.
        session.Run("drag PileTable1:top PileHeart", "drag PileTable2:top PileHeart", "drag PileTable3:top PileHeart:top", "drag PileTable1:top PileHeart:top");
        Assert.Equal(new[] { "Ah", "2h" }, Session.Pile("PileHeart").getCardList().Select(Session.Label));
        Assert.Equal("2s", Session.Label(Session.Pile("PileTable3").lastCard()));
    }

    [Fact]
    public void OnceAllCardsAreUpItFinishesItselfAndRecordsTheWin()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire) { Dump = "PileDraw" }.Play();
        // Ace to jack of each suit is already on its suit pile and the table holds only queens on
        // kings, so every card is face up and the stock is empty.
        session.Lay("PileDiamond", Run("d", 1, 11));
        session.Lay("PileHeart", Run("h", 1, 11));
        session.Lay("PileSpade", Run("s", 1, 11));
        session.Lay("PileClub", Run("c", 1, 11));
        session.Lay("PileTable1", "Kh", "Qc");
        session.Lay("PileTable2", "Kc", "Qh");
        session.Lay("PileTable3", "Kd", "Qs");
        session.Lay("PileTable4", "Ks", "Qd");
        Assert.Equal(0, Session.Pile("PileDraw").count());

        // The drag gives the game its cue; the wait lets the eight remaining cards travel to their
        // suit piles.
        string log = session.Run("drag PileTable1:top PileTable3:top", "wait 15");
        Assert.Equal(GameScript.GameState.gamewon, GameScript.gameState);
        Assert.Contains("interstitial shown", log);
        Assert.All(new[] { "PileDiamond", "PileHeart", "PileSpade", "PileClub" }, p => Assert.Equal(13, Session.Pile(p).count()));
        Assert.Equal(1, Statistics.GetWins(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy));
        // The best moves on record equal this game's move count, since it is the only win.
        Assert.Equal(GameScript.moveNumber, Statistics.GetMoves(GameScript.Game.ClassicSolitaire, GameScript.GameDifficulty.easy));
        // A won game leaves no save to resume.
        Assert.False(StateSaver.SaveExists());
        string shown = session.Run("show");
        Assert.Contains("TOTAL MOVES: " + GameScript.moveNumber, shown);
        Assert.Contains("TOTAL TIME:", shown);
        // The moves text on the win screen sits within 0.05 units of its local origin.
        Assert.InRange(UnityEngine.GameObject.Find("movesTextGameWon").transform.localPosition.magnitude, 0f, 0.05f);
    }
}
