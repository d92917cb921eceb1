/*
 * Checks StateSaver and Statistics round trips. A fresh deal's save is loaded back and compared
 * card by card with the live table, along with per-game header values, and then deleted.
 * Statistics is fed wins and losses to see which figures keep the best value and how difficulty
 * and game keep them apart.
 */
using System.Linq;
using Xunit;

public class SaveAndStatisticsTests
{
    /// <summary>
    /// TriPeaks stores level 3 in the header and the other games 0, while extra is 0 for all three.
    /// </summary>
    [Theory]
    [InlineData(GameScript.Game.ClassicSolitaire, 0, 0)]
    [InlineData(GameScript.Game.Spider, 0, 0)]
    [InlineData(GameScript.Game.TriPeaks, 0, 3)]
    public void ASaveReadsBackAsTheTableWasLeft(GameScript.Game app, int additional, int difficulty)
    {
        new Session(app).Play();
        int move, extra, level;
        SavedCard[] saved = StateSaver.LoadCardStates(out move, out extra, out level);

        Assert.Equal(0, move);
        Assert.Equal(additional, extra);
        Assert.Equal(difficulty, level);
        Assert.Equal(GameScript.instance.cardList.Count, saved.Length);
        // Saved records follow the order of cardList, so Zip pairs each card with its own record.
        foreach (var (card, save) in GameScript.instance.cardList.Zip(saved))
        {
            Assert.Equal((card.hasRang, card.hasSuit, card.getPile().getPileName()), (save.rank, save.suit, save.pile));
            Assert.Equal(card.getPile().getCardList().IndexOf(card), save.posInPile);
            Assert.Equal((card.isVisible(), card.breaksTheChain), (save.isVisible, save.breaksTheChain));
        }

        StateSaver.DeleteSave();
        Assert.False(StateSaver.SaveExists());
        // After deletion, loading returns null and sets move to -1.
        Assert.Null(StateSaver.LoadCardStates(out move, out extra, out level));
        Assert.Equal(-1, move);
    }

    [Fact]
    public void StatisticsKeepTheBestMovesAndTimeAndCountLosses()
    {
        new Session(GameScript.Game.FreeCell);
        var game = GameScript.Game.FreeCell;
        var easy = GameScript.GameDifficulty.easy;

        // Best moves keeps the lowest count, 80, and best time the lowest, 200, though they come
        // from different wins; wins counts all three.
        Statistics.SaveWin(game, easy, 90, 300f);
        Statistics.SaveWin(game, easy, 120, 200f);
        Statistics.SaveWin(game, easy, 80, 250f);
        Statistics.SaveLose(game, easy);
        // The hard loss is kept apart, so easy shows one loss.
        Statistics.SaveLose(game, GameScript.GameDifficulty.hard);

        Assert.Equal(3, Statistics.GetWins(game, easy));
        Assert.Equal(80, Statistics.GetMoves(game, easy));
        Assert.Equal(200f, Statistics.GetTime(game, easy));
        Assert.Equal(1, Statistics.GetLosses(game, easy));
        Assert.Equal(0, Statistics.GetWins(GameScript.Game.Pyramid, easy));

        // Reset clears every figure, whatever the difficulty.
        Statistics.Reset();
        Assert.Equal((0, 0, 0), (Statistics.GetWins(game, easy), Statistics.GetMoves(game, easy), Statistics.GetLosses(game, GameScript.GameDifficulty.hard)));
    }
}
