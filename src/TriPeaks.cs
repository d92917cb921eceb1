/*
 * Runs a tri-peaks solitaire round. It lays out 28 table slots in four rows from the camera
 * bounds, deals them from a shuffled 52-card deck, and moves clicked cards to the waste pile.
 * CalculatePositions must run before InitGame, because the piles and the deal read the slot
 * positions it fills. Clicks arrive through OnEvent, which checks ranks, scores, saves and marks
 * the piles for redraw; UpdateGame then calls RedrawPiles, which puts table cards back in their
 * slots and sets their faces from the blocking flag. scoreList keeps the points of each move so
 * that undo and redo can adjust the score.
 */
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;
using System.Collections.Generic;

public class TriPeaks : BaseGame
{
	private pileDeck deckPile;
	private pileTable tablePile;
	private pileWaste wastePile;

	private Vector3 deckPilePosition;
	private Vector3 tablePilePosition;
	private Vector3 wastePilePosition;

	//4 rows of card positions forming the three peaks
	//includes row positions & distances between each position
	private Vector3[][] tablePileCardsPositions;

	//saves the position of cards in the pile forming the pyramid
	private Card[] initTableCards;

	/// <summary>
	/// Counts paid deal resets still available; clearing the table starts a new deal without using
	/// one.
	/// </summary>
	public int dealsLeft;
	public int dealsFinished;
	/// <summary>
	/// Counts the peaks (initTableCards 0 to 2) moved to the waste pile; it picks the peak bonus.
	/// </summary>
	private int peaksDone;
	public int score;
	//card streak without defaulting to waste pile
	private int currentStreak;
	public int longestStreak;

	private const int cardScore = 10;
	private const int peakScore = 150;

	/// <summary>
	/// True while the draw coroutine runs, so a second click on the deck is ignored.
	/// </summary>
	private bool drawingCard;
	/// <summary>
	/// Marks the single draw that opens a deal, which is not counted as a move and gets no
	/// scoreList entry.
	/// </summary>
	private bool gameStarting;
	//used to block updates while resetting deal
	private bool resetingDeal;

	/// <summary>
	/// One entry per counted move: the points for a table card, or 0 for a draw. Undo and redo read
	/// it by move number.
	/// </summary>
	public List<int> scoreList;

	[HideInInspector] public Card animatedCard;

    public override void CalculatePositions(DeviceOrientation orientation, bool start = false) {

		Vector3 p_min = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
		Vector3 p_max = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
		float cardZPos = -0.01f;
		// Adding the absolute values gives the full view width when the camera is centred on the
		// origin.
		float gameWidth = Mathf.Abs(p_min.x) + Mathf.Abs(p_max.x);
		


		float leftSideOfGameArea = p_min.x + gameWidth * 0.15f;
		float rightSideOfGameArea = p_max.x - gameWidth * 0.15f;
		float distance = Mathf.Abs(leftSideOfGameArea) + Mathf.Abs(rightSideOfGameArea);

		// The middle 70% of the width is split into ten card widths, one per bottom-row card; e.g.
		// a view 10 units wide gives cards 0.7 wide and 1.05 tall.
		float cardSizeRatio = distance / 10f;
		Card.cardSize = new Vector3(cardSizeRatio, cardSizeRatio * 1.5f, 1);

		deckPilePosition = new Vector3(p_max.x - (p_max.x - p_min.x) * 0.45f, p_max.y - (p_max.y - p_min.y) * 0.75f, cardZPos);
		// position for waste pile is one card beside the deck
		wastePilePosition = new Vector3(deckPilePosition.x - Card.cardSize.x - GameScript.initDeltaYBig * -1, deckPilePosition.y, cardZPos);
		//position for table pile
		tablePilePosition = new Vector3(p_max.x - (p_max.x - p_min.x) * 0.45f, p_max.y - (p_max.y - p_min.y) * 0.15f, cardZPos);

		// Rows run top to bottom: index 0 holds the three peaks and index 3 the ten bottom cards,
		// so 3+6+9+10 gives the 28 slots the deal fills.
		tablePileCardsPositions = new Vector3[4][];
		tablePileCardsPositions[0] = new Vector3[3];
		tablePileCardsPositions[1] = new Vector3[6];
		tablePileCardsPositions[2] = new Vector3[9];
		tablePileCardsPositions[3] = new Vector3[10];

		float startRowOneY = deckPilePosition.y + Card.cardSize.y + GameScript.initDeltaYBig * -1;
		// Starting 4.5 card widths left of centre places the ten bottom-row centres symmetrically
		// about the middle of the screen.
		float startRowXPos = p_max.x - (p_max.x - p_min.x) * 0.5f - Card.cardSize.x * 4.5f;
		float rowYDistanceMult = 0.45f;

		for (int j = 0; j < tablePileCardsPositions[3].Length; j++) {

			tablePileCardsPositions[3][j] = new Vector3(startRowXPos + Card.cardSize.x * j, startRowOneY, cardZPos);
		}

		// Each row-2 slot sits half a card right of a bottom-row slot and 0.45 card heights
		// higher, so it overlaps two bottom cards.
		for (int j = 0; j < tablePileCardsPositions[2].Length; j++) {

			tablePileCardsPositions[2][j] = new Vector3(tablePileCardsPositions[3][0].x + Card.cardSize.x * (j + 0.5f), startRowOneY + Card.cardSize.y * rowYDistanceMult, cardZPos);
		}

		// Row 1 holds three pairs, starting half a card right of row-2 slots 0, 3 and 6, so each
		// peak rises over its own three row-2 cards.
		tablePileCardsPositions[1][0] = new Vector3(tablePileCardsPositions[2][0].x + Card.cardSize.x * 0.5f, startRowOneY + Card.cardSize.y * rowYDistanceMult * 2, cardZPos);
		tablePileCardsPositions[1][1] = new Vector3(tablePileCardsPositions[1][0].x + Card.cardSize.x, startRowOneY + Card.cardSize.y * rowYDistanceMult * 2, cardZPos);

		tablePileCardsPositions[1][2] = new Vector3(tablePileCardsPositions[2][3].x + Card.cardSize.x * 0.5f, startRowOneY + Card.cardSize.y * rowYDistanceMult * 2, cardZPos);
		tablePileCardsPositions[1][3] = new Vector3(tablePileCardsPositions[1][2].x + Card.cardSize.x, startRowOneY + Card.cardSize.y * rowYDistanceMult * 2, cardZPos);

		tablePileCardsPositions[1][4] = new Vector3(tablePileCardsPositions[2][6].x + Card.cardSize.x * 0.5f, startRowOneY + Card.cardSize.y * rowYDistanceMult * 2, cardZPos);
		tablePileCardsPositions[1][5] = new Vector3(tablePileCardsPositions[1][4].x + Card.cardSize.x, startRowOneY + Card.cardSize.y * rowYDistanceMult * 2, cardZPos);

		// Each peak is centred over the pair below it.
		tablePileCardsPositions[0][0] = new Vector3(tablePileCardsPositions[1][0].x + Card.cardSize.x * 0.5f, startRowOneY + Card.cardSize.y * rowYDistanceMult * 3, cardZPos);
		tablePileCardsPositions[0][1] = new Vector3(tablePileCardsPositions[1][2].x + Card.cardSize.x * 0.5f, startRowOneY + Card.cardSize.y * rowYDistanceMult * 3, cardZPos);
		tablePileCardsPositions[0][2] = new Vector3(tablePileCardsPositions[1][4].x + Card.cardSize.x * 0.5f, startRowOneY + Card.cardSize.y * rowYDistanceMult * 3, cardZPos);
    }

    /// <summary>
    /// Pile objects are matched by GameObject name; any other object gives null.
    /// </summary>
    public override Pile getPile(GameObject hitGameobject) {
		if (hitGameobject.name == tablePile.getPileName() ) {
			return tablePile;
		} else if (hitGameobject.name == wastePile.getPileName()) {
			return wastePile;
		} else if (hitGameobject.name == deckPile.getPileName() ) {
			return deckPile;
		} else {
			return null;
		}
	}

	public Pile getPile(string name)
	{
		if (name == tablePile.getPileName())
		{
			return tablePile;
		}
		else if (name == wastePile.getPileName())
		{
			return wastePile;
		}
		else if (name == deckPile.getPileName())
		{
			return deckPile;
		}
		else
		{
			return null;
		}
	}

    public override void InitGame() {

		score = dealsFinished = 0;
		longestStreak = 0;
		dealsLeft = 3;

		GameScript.instance.UpdateTriPeaksInterface(dealsLeft, dealsFinished, score);

		deckPile = new pileDeck (deckPilePosition, "PileDeck");
		wastePile = new pileWaste (wastePilePosition, "WastePile");
		// The table pile is anchored at the first peak slot, so CalculatePositions must already
		// have run.
		tablePile = new pileTable (tablePileCardsPositions[0][0], "TablePile");

		GameScript.instance.dealsLeftText.gameObject.SetActive(true);
		GameScript.instance.dealsFinishedText.gameObject.SetActive(true);
		GameScript.instance.scoreText.gameObject.SetActive(true);

		GameInitSequence();
	}

	/// <summary>
	/// Handles the answer to the resume prompt. Yes rebuilds the saved layout; no records a loss
	/// and deals a fresh game.
	/// </summary>
	private void MessageBoxHandler(string result)
	{
		if (result.Equals("yes"))
		{
			int move;
			int deals;
			int dealsRemaining;

			var states = StateSaver.LoadCardStates(out move, out deals, out dealsRemaining);

			// If the save can't be read, it is deleted and a new game starts.
			if (states == null)
			{
				StateSaver.DeleteSave();
				GameInitSequence();
			}
			else
			{
				GameScript.instance.SetMove(move);
				dealsFinished = deals;
				dealsLeft = dealsRemaining;

				for (int i = 0; i < states.Length; i++)
				{
					Card newCard = new Card((int)states[i].suit, (int)states[i].rank, GameScript.instance, Vector3.zero);
					// Each card goes back to its stored pile and index; it is flipped only on a
					// mismatch, so it shows the face the save recorded.
					getPile(states[i].pile).addCardAtPos(newCard, states[i].posInPile);

					if (newCard.isVisible() != states[i].isVisible)
					{
						newCard.flip();
					}

					newCard.breaksTheChain = states[i].breaksTheChain;
					newCard.hasScored(states[i].hasScored);

					GameScript.instance.cardList.Add(newCard);
				}
				InitCardStates();
				RedrawPiles();
				SaveCardsState();
				GameScript.ChangeGameState (GameScript.GameState.playing);
			}
		}
		if (result.Equals("no"))
		{
			Statistics.SaveLose(GameScript.Game.TriPeaks, GameScript.GameDifficulty.easy);
			StateSaver.DeleteSave();
			GameInitSequence();
		}
	}

	/// <summary>
	/// Shared by new games, restarts and new deals. Because scoreList is cleared here, undo never
	/// reaches into a previous deal.
	/// </summary>
	private void GameInitSequence()
	{
		GameScript.instance.resetDealButton.SetActive(false);
		currentStreak = 0;
		peaksDone = 0;

		scoreList = new List<int>();

		gameStarting = true;

		generateCards();
		InitCardStates();
		shuffleCards();
		distributeCards();
	}

	private void distributeCards()
	{
		StartCoroutine(distributeCardsRoutine());
	}

	private IEnumerator distributeCardsRoutine()
	{
		SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);
		GameScript.ChangeGameState(GameScript.GameState.animating);

		int pileRowIndex = 0;
		int pileRowCardIndex = 0;
		
		// Filled in deal order, so indexes 0 to 2 are always the peaks; RedrawPiles and the peak
		// bonus rely on that.
		initTableCards = new Card[28];

		// Dealing stops once 24 cards remain in the deck, which is after 28 cards.
		while (tablePile.count() <= 28)
		{
			if (deckPile.count() == 24)
			{
				break;
			}

			// Counts 3, 9 and 18 are where rows 0, 1 and 2 end, so the slot moves to the start of
			// the next row.
			if (tablePile.count() == 3 || tablePile.count() == 9 || tablePile.count() == 18)
			{
				pileRowIndex++;
				pileRowCardIndex = 0;
			}

			Card newCard = deckPile.getCard();
			initTableCards[tablePile.count()] = newCard;
			Vector3 destination = tablePileCardsPositions[pileRowIndex][pileRowCardIndex];
			// Lifting the card 5 units toward the camera keeps it above the layout while it
			// travels.
			newCard.gameobject.transform.position = new Vector3 (newCard.gameobject.transform.position.x, newCard.gameobject.transform.position.y, newCard.gameobject.transform.position.z - 5);
			// Lower rows get a more negative z, so they are drawn over the row above; e.g. row 3
			// sits 0.045 in front of the base z.
			if (tablePile.count() == 0) {
				destination.z = tablePile.gameobject.transform.position.z - 0.01f;
			} else {
				destination.z = tablePile.gameobject.transform.position.z - 0.015f * pileRowIndex;
			}

			yield return MoveCardToPosRoutine(newCard, tablePile);

			newCard.gameobject.transform.position = destination;
			// The adjusted z is written back into the slot, so later redraws keep the same
			// layering.
			tablePileCardsPositions[pileRowIndex][pileRowCardIndex] = destination;

			tablePile.addCard(newCard);

			// Only the bottom row starts open; the other 18 cards are marked as blocking and stay
			// face down.
			if (pileRowIndex < 3)
				newCard.breaksTheChain = true;

			if (pileRowIndex == 3 && !newCard.isVisible()) {
				newCard.flip ();
			}
			pileRowCardIndex++;
			deckPile.drawDeck();
		}

		SoundManager.StopAllSounds();
		RedrawPiles();
		// Turns the first deck card onto the waste pile. gameStarting keeps this draw from
		// counting as a move.
		yield return CardMoveWithAnimation(1, false);

		SaveCardsState();
		StateSaver.SaveGameState();
		GameScript.ChangeGameState(GameScript.GameState.playing);
	}

	/// <summary>
	/// Makes two passes over initTableCards with the same row breaks. The first pass puts each card
	/// still on the table back in its slot; the second sets faces from the flags as they stand
	/// after tablePile.CheckCards. Cards already moved off the table still advance the slot index,
	/// so the remaining cards keep their places.
	/// </summary>
	private void RedrawPiles() {

		deckPile.drawDeck();
		wastePile.drawDeck();
		tablePile.drawDeck();

		int pileRowCardIndex = 0;
		int pileRowIndex = 0;

		for (int i = 0; i < initTableCards.Length; i++) {
			if (i == 3 || i == 9 || i == 18)
			{
				pileRowIndex++;
				pileRowCardIndex = 0;
			}

			if (initTableCards[i].getPile() != tablePile) {
				pileRowCardIndex++;
				continue;
			}

			initTableCards[i].gameobject.transform.position = tablePileCardsPositions[pileRowIndex][pileRowCardIndex];
			pileRowCardIndex++;
		}

		tablePile.CheckCards();
		
		pileRowCardIndex = 0;
		pileRowIndex = 0;

		for (int i = 0; i < initTableCards.Length; i++) {
			if (i == 3 || i == 9 || i == 18)
			{
				pileRowIndex++;
				pileRowCardIndex = 0;
			}

			if (initTableCards[i].getPile() != tablePile) {
				pileRowCardIndex++;
				continue;
			}

			// Flips whenever visibility disagrees with the blocking flag, so a table card ends up
			// face up exactly when breaksTheChain is false.
			if ((!initTableCards[i].breaksTheChain && !initTableCards[i].isVisible()) || (initTableCards[i].breaksTheChain && initTableCards[i].isVisible()))
			{
				initTableCards[i].flip();
			}

			pileRowCardIndex++;
		}

		isUpdateNeccessary = false;
	}

	/// <summary>
	/// True when any face-up table card is one rank from the waste top, with Ace and King wrapping.
	/// Blocking flags are not checked here.
	/// </summary>
	private bool CheckAvailableMoves()
	{
		bool canBeFlipped = false;

		foreach (Card cardToCheck in tablePile.getCardList())
		{
			if (!cardToCheck.isVisible())
			{
				continue;
			}

			//check ranks
			if (cardToCheck.hasRang == wastePile.lastCard().hasRang + 1 || cardToCheck.hasRang == wastePile.lastCard().hasRang - 1 ||
				(cardToCheck.hasRang == Card.Rang.King && wastePile.lastCard().hasRang == Card.Rang.Ace) ||
				(cardToCheck.hasRang == Card.Rang.Ace && wastePile.lastCard().hasRang == Card.Rang.King))
			{
				canBeFlipped = true;
				break;
			}
		}

		return canBeFlipped;
	}

	private void shuffleCards()
	{
		deckPile.shuffle();
	}

	/// <summary>
	/// Suits 0 to 3 and ranks 1 to 13 give 52 cards, all stacked on the deck.
	/// </summary>
	private void generateCards() {
		for (int i = 0; i < 4; i++) {
			for (int j = 1; j < 14; j++) {
				Card newCard = new Card (i, j, GameScript.instance, deckPilePosition);
				GameScript.instance.cardList.Add (newCard);
				deckPile.addCard (newCard);
			}
		}
		deckPile.drawDeck();
	}

	public override void OnEvent(EventType type, DragCard dragCard)
    {
		switch (type)
        {
			case EventType.OnMouseUp:
				// Clicks are ignored while cards animate or a deal is being reset.
				if (GameScript.gameState != GameScript.GameState.playing || resetingDeal) {
					return;
				}

				bool canProceed = false;
				Card cardToMove = dragCard.getCard();
			
				if (cardToMove.getPile() == tablePile)
				{
					// The card must be face up, not blocked, and one rank above or below the waste
					// top; e.g. on a 7 only a 6 or an 8 fits, and King and Ace go on each other.
					if (cardToMove.isVisible() && !cardToMove.breaksTheChain)
					{
						//check ranks
						if (cardToMove.hasRang == wastePile.lastCard().hasRang + 1 || cardToMove.hasRang == wastePile.lastCard().hasRang - 1 ||
							(cardToMove.hasRang == Card.Rang.King && wastePile.lastCard().hasRang == Card.Rang.Ace) ||
							(cardToMove.hasRang == Card.Rang.Ace && wastePile.lastCard().hasRang == Card.Rang.King))
						{
							SoundManager.PlaySound(SoundManager.Sound.CardDown);
							cardToMove.getPile().removeCard(cardToMove, false);
							wastePile.addCard(cardToMove);

							dragCard.MoveWithAnimation(wastePile.gameobject.transform.position);
							canProceed = true;
							animatedCard = cardToMove;
							// Peaks also extend the streak, even though their points do not use
							// it.
							currentStreak++;

							//calculate points
							int points = 0;
							// The first two peaks give 150 each and the third gives 300. Other
							// cards give 10 times the streak, so the third card in a row scores
							// 30.
							if (cardToMove == initTableCards[0] || cardToMove == initTableCards[1] || cardToMove == initTableCards[2])
							{
								peaksDone++;

								switch (peaksDone)
								{
									case 1:
										points = peakScore;
										break;
									case 2:
										points = peakScore;
										break;
									case 3:
										points = 300;
										break;
								}
							}
							else
							{
								points = cardScore * currentStreak;
							}

							score += points;
							VisualizeScore(points, cardToMove.gameobject.transform.position);
							AddScore(points);
							GameScript.instance.UpdateTriPeaksInterface(dealsLeft, dealsFinished, score);
						}
					}
				} else if (cardToMove.getPile() == deckPile) {
					// A click on the deck draws one card with animation; the coroutine records
					// that move itself.
					drawCard(1, true);
				}

				RedrawPiles();

				// An empty table ends the deal without costing a deal.
				if (tablePile.count () == 0) {
					ResetDeal(true);
				}

				// Only table moves are saved here; draws save at the end of their coroutine.
				if (canProceed)
				{
					GameScript.instance.MadeMove();
					SaveCardsState();
					StateSaver.SaveGameState();
				}

				// With the deck empty, the player can only reset the deal or end the game, so the
				// button appears.
				if (deckPile.count () == 0) {
					GameScript.instance.resetDealButton.SetActive (true);
				}
                break;
		}
	}

	/// <summary>
	/// Puts the points of the move about to be counted at its place, after dropping the entries of
	/// the moves undone.
	/// </summary>
	private void AddScore(int points)
	{
		scoreList.RemoveRange(GameScript.moveNumber, scoreList.Count - GameScript.moveNumber);
		scoreList.Add(points);
	}

	private void VisualizeScore(int amount, Vector3 pos)
	{
		string txt = "+" + amount;

		GameObject rising_text = (GameObject)Instantiate(Resources.Load("Prefabs/risingText"));
		rising_text.GetComponent<TextMesh>().text = txt;
		// Stepping z toward the camera keeps the text in front of the card.
		pos.z--;
		rising_text.transform.position = pos;
	}

	private void VisualizeText(string text, Vector3 pos)
	{
		GameObject rising_text = (GameObject)Instantiate(Resources.Load("Prefabs/risingText"));
		rising_text.GetComponent<TextMesh>().text = text;
		pos.z--;
		rising_text.transform.position = pos;
	}

	private void OnNoMovesLeft(string result)
	{
		// Ends the game as won, whatever answer is passed.
		GameScript.ChangeGameState(GameScript.GameState.gamewon);
	}

	public override void ResetGame()
	{
		// Clearing this flag lets clicks through again after a deal reset that ended the game.
		resetingDeal = false;
		StopAllCoroutines();
		drawingCard = false;

		score = dealsFinished = 0;
        longestStreak = 0;
        dealsLeft = 3;

        GameScript.instance.UpdateTriPeaksInterface(dealsLeft, dealsFinished, score);

		deckPile.Clear();
		wastePile.Clear();
		tablePile.Clear();

		foreach (Card card in GameScript.instance.cardList)
		{
			Object.Destroy(card.gameobject);
		}

		GameScript.instance.cardList.Clear();

		GameInitSequence();
	}

	private void ResetDeal(bool freeDeal = false)
	{
		// A second call while a reset runs is ignored; the flag also blocks clicks until the
		// coroutine finishes.
		if (resetingDeal) {
			return;
		}
		resetingDeal = true;
		longestStreak = Mathf.Max(longestStreak, currentStreak);
		
		string text = "Excellent!";
		if (!freeDeal)
		{
			text = "Nice work!";
		}
		VisualizeText(text, new Vector3(deckPilePosition.x, deckPilePosition.y + 2, deckPilePosition.z));

		SoundManager.PlaySound(SoundManager.Sound.GameWon);
		StartCoroutine(ResetDealCoroutine(freeDeal));
	}

	private IEnumerator ResetDealCoroutine(bool freeDeal)
	{
		// Fades the sound over 3 seconds in 20 steps of 0.15 s, each lowering the volume by 0.05,
		// then restores full volume.
		float iterations = 20f;
		float wait = 3.0f / iterations;

		AudioSource source = SoundManager.GetAudioSource();

		for (int i = 0; i < iterations; i++)
		{
			source.volume -= 1.0f / iterations;
			yield return new WaitForSeconds(wait);
		}
		SoundManager.StopAllSounds();
		source.volume = 1.0f;

		// A paid reset costs a deal, and every reset adds to dealsFinished; e.g. resetting with
		// one deal left ends the game as won.
		if (!freeDeal)
		{
			dealsLeft--;
		}
		dealsFinished++;

		if (dealsLeft == 0)
		{
			GameScript.ChangeGameState(GameScript.GameState.gamewon);
			// resetingDeal stays set here, so clicks stay blocked until ResetGame.
			yield break;
		}

		deckPile.Clear();
		wastePile.Clear();
		tablePile.Clear();

		foreach (Card card in GameScript.instance.cardList)
		{
			Object.Destroy(card.gameobject);
		}

		GameScript.instance.cardList.Clear();

		GameScript.instance.UpdateTriPeaksInterface(dealsLeft, dealsFinished, score);
		GameScript.instance.ResetMoves();
		GameInitSequence();
		resetingDeal = false;
	}

	public override void ProceedAcrossMoves(bool undo)
	{
		// Every card returns to its recorded state for the current move number, and the streak
		// restarts.
		currentStreak = 0;

		foreach (var card in GameScript.instance.cardList)
		{
			card.ReverseToState(GameScript.moveNumber);
		}
		// The peaks off the table at this move are the ones done.
		peaksDone = 0;
		for (int i = 0; i < 3; i++)
		{
			if (initTableCards[i].getPile() != tablePile)
				peaksDone++;
		}

		// scoreList has no entry for the opening draw, so entry k holds the points of move k+1.
		// Undo subtracts the entry at moveNumber and redo adds the entry at moveNumber minus 1;
		// e.g. with moves scoring [10, 20], undoing back to move 1 subtracts 20.
		if (undo)
		{
			score -= scoreList[GameScript.moveNumber];
		}
		else
		{
			score += scoreList[GameScript.moveNumber - 1];
		}

		GameScript.instance.UpdateTriPeaksInterface(dealsLeft, dealsFinished, score);

		isUpdateNeccessary = true;
	}

	public override void turnDeck(params int[] args)
	{

	}

	public void ResetDealOnClick()
	{
		// Uses a paid deal while any remain; with none left and the deck empty, it ends the game.
		if (dealsLeft > 0)
		{
			ResetDeal(false);
		}
		else if (deckPile.count() == 0)
		{
			OnNoMovesLeft ("yes");
		}
		GameScript.instance.resetDealButton.SetActive(false);
	}

	/// <summary>
	/// The animated path will not start while a draw is running. The direct path moves cards at
	/// once and leaves the redraw to UpdateGame.
	/// </summary>
	public void drawCard(int _cardsToDraw, bool animation = false) {
		if (animation) {
			if (!drawingCard)
				StartCoroutine(CardMoveWithAnimation(_cardsToDraw, animation));
		} else {
			for (int i = 0; i < _cardsToDraw; i++) {
				Card tempCard = deckPile.getCard ();
                if (tempCard != null) {
					wastePile.addCard(tempCard);
					wastePile.lastCard().flip();
				}
			}

			isUpdateNeccessary = true;
		}
	}

	private IEnumerator CardMoveWithAnimation(int _cardsToDraw, bool noAnim = false) {
		drawingCard = true;

		for (int i = 0; i < _cardsToDraw; i++) {
			Card tempCard = deckPile.getCard ();
			bool back = true;

			if (tempCard != null) {
				SoundManager.PlaySound(SoundManager.Sound.CardUp);
				tempCard.gameobject.transform.rotation = Quaternion.identity;
				Quaternion rotation = Quaternion.Euler(new Vector3(0, 90, 0));
				Vector3 targetPos = wastePile.gameobject.transform.position;
				// Each drawn card lands 0.1 nearer the camera for each waste card and each earlier
				// card in this batch, so it ends up on top.
				targetPos.z = tempCard.gameobject.transform.position.z - (0.1f * wastePile.count () + 0.1f * i);
				// Speed is 1.5 times the starting distance per second, so the card arrives in
				// about two thirds of a second from any distance.
				float step = Vector3.Distance(tempCard.gameobject.transform.position, targetPos) * 1.5f;

				while (Vector3.Distance(tempCard.gameobject.transform.position, targetPos) >= 0.1f) {
					tempCard.gameobject.transform.position = Vector3.MoveTowards(tempCard.gameobject.transform.position, targetPos, step * Time.deltaTime);

					// RotateTowards stops on 90 degrees when a step would overshoot, so this
					// catches the edge-on moment to swap the face and turn the card back. The
					// angle read back from the rotation can be a hair off 90.
					if (Mathf.Approximately(tempCard.gameobject.transform.rotation.eulerAngles.y, 90)) {
						tempCard.flip();
						back = false;
					}

					if (back) {
						tempCard.gameobject.transform.rotation = Quaternion.RotateTowards(tempCard.gameobject.transform.rotation, rotation, 250f * Time.deltaTime);
					} else {
						tempCard.gameobject.transform.rotation = Quaternion.RotateTowards(tempCard.gameobject.transform.rotation, Quaternion.identity, 250f * Time.deltaTime);
					}
					yield return new WaitForEndOfFrame();
				}
				yield return new WaitForEndOfFrame();

				tempCard.gameobject.transform.rotation = Quaternion.identity;

				wastePile.addCard(tempCard);
				wastePile.drawDeck();
			}
		}

		// The opening draw of a deal is not a move. Later draws count as moves, save, and add 0
		// points to keep scoreList in line with the moves.
		if (!gameStarting) {
			AddScore(0);
			GameScript.instance.MadeMove();
			SaveCardsState();
			StateSaver.SaveGameState();
		}
		SoundManager.PlaySound(SoundManager.Sound.CardDown);
        isUpdateNeccessary = true;
		drawingCard = false;
		gameStarting = false;

		// A draw ends the current streak, after recording it if it is the longest so far.
		if (currentStreak > longestStreak)
		{
			longestStreak = currentStreak;
		}
		currentStreak = 0;

		yield return new WaitForEndOfFrame();
    }

	public override void UpdateGame(GameScript.GameState state)
    {
		switch (state)
        {
			case GameScript.GameState.playing:
                // Redraws only while playing, and only after a move or undo has set the flag.
                if (isUpdateNeccessary) {
                    RedrawPiles();
                }

                break;
        }
    }
}
