/// <summary>
/// Records where a card was and how it looked at one move: its pile, its position, its visibility,
/// and its chain and scoring flags. CardDiffersFromState compares a live Card against such a
/// record.
/// </summary>
public class CardState
{
    public Pile pile;
    public int positionInPile;
    public bool breaksTheChain;
    public bool hasScored;
    public bool isVisible;
    public int move;
    public CardState(int move, Pile pile, int posInPile, bool isVisible, bool breaksTheChain = false, bool hasScored = false)
    {
        this.move = move;
        this.pile = pile;
        this.positionInPile = posInPile;
        this.isVisible = isVisible;
        this.breaksTheChain = breaksTheChain;
        this.hasScored = hasScored;
    }

    public override string ToString()
    {
        return "state: move - " + move + ", pile - " + pile.getPileName() + ", position in pile " + positionInPile + ", isVisible - " + isVisible +
            ", breaksTheChain - " + breaksTheChain + ", hasScored - " + hasScored;
    }

    /// <summary>
    /// Checks pile, visibility, chain and scoring, but not positionInPile or move, so a card moved
    /// within the same pile still matches.
    /// </summary>
    public static bool CardDiffersFromState(CardState state, Card card)
    {
        if(card.getPile() != state.pile || card.isVisible() != state.isVisible || card.breaksTheChain != state.breaksTheChain ||
            card.didCardScore() != state.hasScored)
            return true;

        return false;
    }
}
