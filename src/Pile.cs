/*
 * A stack of cards with its own quad on the table. Adds and removes act at once, except the queued
 * ones that undo and a restored save make: drawDeck takes the queued removals out first, then puts
 * the queued cards in at their positions, lowest first, so they can be queued in any order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Pile
{
	public GameObject gameobject;
	public float deltaCardYpositionSmall;
	public float deltaCardYpositionBig;

	protected List<Card> cards = new List<Card>();
	// Each card sits this much nearer the camera than the one below it.
	protected float deltaZposition = -0.01f;

	private string name;
	private List<Card> cardsToRemove = new List<Card>();
	private List<KeyValuePair<int, Card>> cardsQueue = new List<KeyValuePair<int, Card>>();

	public Pile(Vector3 position, string name)
	{
		this.name = name;
		gameobject = GameObject.CreatePrimitive(PrimitiveType.Quad);
		gameobject.name = name;
		gameobject.transform.position = position;
		gameobject.transform.localScale = Card.cardSize;
		gameobject.AddComponent<PileInfoDebug>().pileScript = this;
	}

	public string getPileName()
	{
		return name;
	}

	public int count()
	{
		return cards.Count;
	}

	public Card firstCard()
	{
		return cards.Count > 0 ? cards[0] : null;
	}

	public Card lastCard()
	{
		return cards.Count > 0 ? cards[cards.Count - 1] : null;
	}

	public Card getTopCard()
	{
		return lastCard();
	}

	public List<Card> getCardList()
	{
		return cards;
	}

	/// <summary>
	/// Takes the top card off the pile; null when the pile is empty.
	/// </summary>
	public Card getCard()
	{
		Card card = lastCard();
		if (card != null)
			cards.RemoveAt(cards.Count - 1);
		return card;
	}

	public void addCard(Card card)
	{
		card.pile = this;
		cards.Add(card);
	}

	public void addCards(List<Card> newCards)
	{
		foreach (Card card in newCards)
			addCard(card);
	}

	/// <summary>
	/// Queues the card to go in at pos when the pile is next drawn.
	/// </summary>
	public void addCardAtPos(Card card, int pos)
	{
		card.pile = this;
		cardsQueue.Add(new KeyValuePair<int, Card>(pos, card));
	}

	/// <summary>
	/// Takes the card out at once, or when the pile is next drawn if queued is set.
	/// </summary>
	public void removeCard(Card card, bool queued)
	{
		if (queued)
			cardsToRemove.Add(card);
		else
			cards.Remove(card);
	}

	/// <summary>
	/// Takes off the card and every card above it, and returns them bottom first.
	/// </summary>
	public List<Card> removeToEnd(Card card)
	{
		int index = cards.IndexOf(card);
		if (index < 0)
			return new List<Card>();
		List<Card> taken = cards.GetRange(index, cards.Count - index);
		cards.RemoveRange(index, cards.Count - index);
		return taken;
	}

	public void removeCards()
	{
		cards.Clear();
	}

	public void Clear()
	{
		cards.Clear();
		cardsToRemove.Clear();
		cardsQueue.Clear();
	}

	public void shuffle()
	{
		for (int i = cards.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			Card card = cards[i];
			cards[i] = cards[j];
			cards[j] = card;
		}
	}

	public virtual void drawDeck()
	{
		RemoveQueuedCards();
		ApplyCardsQueue();
		Vector3 position = gameobject.transform.position;
		foreach (Card card in cards) {
			position.z += deltaZposition;
			card.gameobject.transform.position = position;
		}
	}

	protected void RemoveQueuedCards()
	{
		foreach (Card card in cardsToRemove)
			cards.Remove(card);
		cardsToRemove.Clear();
	}

	protected void ApplyCardsQueue()
	{
		foreach (KeyValuePair<int, Card> entry in cardsQueue.OrderBy(entry => entry.Key))
			cards.Insert(System.Math.Min(entry.Key, cards.Count), entry.Value);
		cardsQueue.Clear();
	}
}
