/*
 * Checks history and the Pile container directly. One test draws a card and moves it back and
 * forward with undo and redo, reading the card's pile, face and stored states. The others call
 * Pile methods on a dealt Klondike column: queued inserts that land at their given positions once
 * drawDeck runs, and removeToEnd.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PileAndHistoryTests
{
    [Fact]
    public void UndoAndRedoMoveACardAlongItsHistory()
    {
        var session = new Session(GameScript.Game.ClassicSolitaire).Play();
        Pile deck = Session.Pile("PileDraw"), waste = Session.Pile("PileWaste");
        Card drawn = deck.lastCard();
        int below = deck.count() - 1;

        session.Run("tap PileDraw:top", "wait 1");
        Assert.Same(waste, drawn.getPile());
        Assert.True(drawn.isVisible());
        // GetStateCount(true) grows to two with the draw and falls back to one after undo.
        Assert.Equal(2, drawn.GetStateCount(true));

        session.Run("tap UndoButton", "wait 0.1");
        Assert.Same(deck, drawn.getPile());
        // Undo puts the card back at its old index, the top of the stock.
        Assert.Equal(below, deck.getCardList().IndexOf(drawn));
        Assert.False(drawn.isVisible());
        Assert.Equal(1, drawn.GetStateCount(true));
        Assert.Contains("UndoButton (greyed)", session.Run("show"));

        session.Run("tap RedoButton", "wait 0.1");
        Assert.Same(drawn, waste.lastCard());
        Assert.True(drawn.isVisible());
        Assert.Equal(1, GameScript.moveNumber);
    }

    [Fact]
    public void QueuedCardsGoBackToTheirPositionsInAnyOrder()
    {
        new Session(GameScript.Game.ClassicSolitaire).Play();
        Pile pile = Session.Pile("PileTable7");
        List<Card> before = pile.getCardList().ToList();

        // Removal with false takes effect at once: two cards leave the seven.
        pile.removeCard(before[5], false);
        pile.removeCard(before[1], false);
        // addCardAtPos only queues, so count stays 5; drawDeck then puts each card at its index
        // even though 5 was queued before 1.
        pile.addCardAtPos(before[5], 5);
        pile.addCardAtPos(before[1], 1);
        Assert.Equal(5, pile.count());
        pile.drawDeck();
        Assert.Equal(before, pile.getCardList());

        // Removal with true waits as well, so count stays 7 until drawDeck runs.
        pile.removeCard(before[0], true);
        Assert.Equal(7, pile.count());
        pile.drawDeck();
        Assert.Equal(before.Skip(1), pile.getCardList());
    }

    [Fact]
    public void RemoveToEndTakesTheCardAndAllAboveIt()
    {
        new Session(GameScript.Game.ClassicSolitaire).Play();
        Pile pile = Session.Pile("PileTable4");
        List<Card> before = pile.getCardList().ToList();

        // removeToEnd returns the given card and all above it and leaves the first two. A card no
        // longer in the pile yields an empty list, and an empty suit pile gives null from getCard
        // and lastCard.
        Assert.Equal(before.Skip(2), pile.removeToEnd(before[2]));
        Assert.Equal(before.Take(2), pile.getCardList());
        Assert.Empty(pile.removeToEnd(before[3]));
        Assert.Null(Session.Pile("PileDiamond").getCard());
        Assert.Null(Session.Pile("PileDiamond").lastCard());
    }
}
