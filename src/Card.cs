/*
 * One playing card: its suit, rank, face and flags, the quad that shows it with a DragCard that
 * passes its mouse events on, and its history for undo and redo: one CardState per move number,
 * kept in a MovesHolder.
 */
using UnityEngine;

public class Card
{
	/// <summary>
	/// Diamond, heart, spade, club in this order; leer is the blank card.
	/// </summary>
	public enum Suit
	{
		diamond,
		heart,
		spade,
		club,
		leer
	}

	public enum Rang
	{
		Ace = 1,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		Ten,
		Jack,
		Queen,
		King
	}

	public static Vector3 cardSize;
	private static int cardsMade;

	public Suit hasSuit;
	public Rang hasRang;
	public bool breaksTheChain;
	public GameObject gameobject;

	internal Pile pile;
	private bool visible;
	private bool scored;
	private MovesHolder states = new MovesHolder();

	public Card(Suit suit, Rang rang, GameScript gameScript, Vector3 position) : this((int)suit, (int)rang, gameScript, position)
	{
	}

	public Card(int suit, int rang, GameScript gameScript, Vector3 position)
	{
		hasSuit = (Suit)suit;
		hasRang = (Rang)rang;

		// The name differs from every other card's and never holds "Pile", see GameScript.getTargetPile.
		gameobject = GameObject.CreatePrimitive(PrimitiveType.Quad);
		gameobject.name = "Card" + (++cardsMade) + "_" + hasRang + "_" + hasSuit;
		gameobject.transform.position = position;
		gameobject.transform.localScale = cardSize;
		gameobject.AddComponent<DragCard>().cardScript = this;
		setTexture();
	}

	public bool isVisible()
	{
		return visible;
	}

	public void flip()
	{
		visible = !visible;
		setTexture();
	}

	public void setTexture()
	{
		gameobject.GetComponent<Renderer>().material.mainTexture = visible ? SkinsManager.GetSkin(this) : SkinsManager.GetHide();
	}

	public bool isRed()
	{
		return hasSuit == Suit.diamond || hasSuit == Suit.heart;
	}

	public Pile getPile()
	{
		return pile;
	}

	public void hasScored(bool scored)
	{
		this.scored = scored;
	}

	public bool didCardScore()
	{
		return scored;
	}

	/// <summary>
	/// Forgets every earlier move and records the card as it is now.
	/// </summary>
	public void Init()
	{
		states.Clear();
		states.Add(GetCurrentState());
	}

	/// <summary>
	/// Records the card as it is now under the current move number.
	/// </summary>
	public void SaveCurrentStateToPrevious()
	{
		states.Add(GetCurrentState());
	}

	public CardState GetCurrentState()
	{
		return new CardState(GameScript.moveNumber, pile, pile.getCardList().IndexOf(this), visible, breaksTheChain, scored);
	}

	/// <summary>
	/// Counts the recorded moves, only those up to the current move when upToCurrentMove is set.
	/// </summary>
	public int GetStateCount(bool upToCurrentMove)
	{
		int count = 0;
		foreach (CardState state in states.getList()) {
			if (!upToCurrentMove || state.move <= GameScript.moveNumber)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Puts the card back as it was at the given move. A card that changed piles is queued into its
	/// old pile at its old position; the piles take it in when they are next drawn.
	/// </summary>
	public void ReverseToState(int move)
	{
		CardState state = states[move];
		if (state == null || !CardState.CardDiffersFromState(state, this))
			return;

		if (pile != state.pile) {
			pile.removeCard(this, true);
			state.pile.addCardAtPos(this, state.positionInPile);
		}
		if (visible != state.isVisible)
			flip();
		breaksTheChain = state.breaksTheChain;
		scored = state.hasScored;
	}
}
