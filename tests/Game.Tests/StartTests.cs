/*
 * Starts each app from a fresh Session, checks its menu and that Play deals its game onto the
 * expected pile, then picks a game from the collection and leaves it with escape, recording a
 * loss.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Theory]
    [InlineData(GameScript.Game.ClassicSolitaire, "PileTable7", 7)]
    [InlineData(GameScript.Game.Spider, "TablePile1", 5)]
    [InlineData(GameScript.Game.FreeCell, "TablePile1", 7)]
    [InlineData(GameScript.Game.Pyramid, "TablePile", 28)]
    [InlineData(GameScript.Game.TriPeaks, "TablePile", 28)]
    public void EachAppDealsItsGameFromTheMenu(GameScript.Game app, string pile, int cards)
    {
        var session = new Session(app);
        Assert.Contains("buttons: Play, Options, Stats, Exit", session.Run("show"));
        session.Play();
        Assert.Equal(app, GameScript.game);
        Assert.Equal(cards, Session.Pile(pile).count());
    }

    [Fact]
    public void CollectionPicksAGameAndEscapeReturnsToTheMenu()
    {
        // The collection app asks for a game after Play, so Pyramid is tapped as the pick.
        var session = new Session(GameScript.Game.Collection).Play("Pyramid");
        Assert.Equal(GameScript.Game.Pyramid, GameScript.game);
        Assert.Contains("message box: \"Exit to main menu?\"", session.Run("key escape", "show"));
        Assert.Contains("scene: menu, app Collection", session.Run("tap yes", "show"));
        // Leaving the unfinished Pyramid game through the message box counts as one loss.
        Assert.Equal(1, Statistics.GetLosses(GameScript.Game.Pyramid, GameScript.GameDifficulty.easy));
    }
}
