/*
 * Runs one game of one-deck solitaire on top of BaseGame: it computes screen positions, builds
 * thirteen piles, deals 52 cards and turns mouse drag events into legal moves between piles. A new
 * game goes from InitGame or ResetGame into an animated deal coroutine, which draws the first
 * waste cards and only then switches the game state to playing. During play, OnEvent moves cards
 * through the drag pile of a DragCard, and each accepted move bumps the move counter and saves
 * state. The isUpdateNeccessary flag is shared: many methods raise it, UpdateGame redraws every
 * pile while it is set, and RedrawPiles clears it. InitGame builds piles at the positions from
 * CalculatePositions, so those positions must be computed first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Solitaire : BaseGame {
	/// <summary>
	/// Seconds spent in the playing state. It grows only in UpdateGame and goes back to zero on
	/// every new deal.
	/// </summary>
	public float totalTime;
	/// <summary>
	/// Copied from OptionsDialog.drawThreeCards at the start of each deal and on a resume;
	/// cardsToDraw is derived from it as 3 or 1.
	/// </summary>
	public bool threeCardsDraw;
	[HideInInspector]
	public int cardsToDraw = 1;
	
	/// <summary>
	/// After the deal, index i holds i+1 cards with only the last one face up, e.g. index 6 holds
	/// seven cards. The piles are named PileTable1 to PileTable7.
	/// </summary>
	private pileTable[] tablePile = new pileTable[7];
	/// <summary>
	/// Fixed order of diamond, heart, spade, club; getPile and IsPileComplete checks rely on these
	/// indices.
	/// </summary>
	private pileSuit[] suitPile = new pileSuit[4];
	private pileDeck deckPile;
	private pileWaste wastePile;
	
	private Vector3 deckPilePosition, wastePilePosition;
	private Vector3[] tablePilePositions = new Vector3[7];
	private Vector3[] suitPilePositions = new Vector3[4];
	
	/// <summary>
	/// True while the animated draw coroutine runs; drawCard ignores animated requests meanwhile,
	/// so two draws never interleave on the waste pile.
	/// </summary>
	private bool drawingCard;
	/// <summary>
	/// True from the start of a deal until the first animated draw ends, so that draw is not
	/// counted as a player move or saved as one.
	/// </summary>
	private bool gameStarting = false;
	
	public override void InitGame()
	{
		//initialize all piles
		deckPile = new pileDeck(deckPilePosition, "PileDraw");
		wastePile = new pileWaste(wastePilePosition, "PileWaste");
		
		tablePile[6] = new pileTable(tablePilePositions[6], "PileTable7");
		tablePile[5] = new pileTable(tablePilePositions[5], "PileTable6");
		tablePile[4] = new pileTable(tablePilePositions[4], "PileTable5");
		tablePile[3] = new pileTable(tablePilePositions[3], "PileTable4");
		tablePile[2] = new pileTable(tablePilePositions[2], "PileTable3");
		tablePile[1] = new pileTable(tablePilePositions[1], "PileTable2");
		tablePile[0] = new pileTable(tablePilePositions[0], "PileTable1");
		
		suitPile[0] = new pileSuit(suitPilePositions[0], "PileDiamond", "frameDiamond", 0);
		suitPile[1] = new pileSuit(suitPilePositions[1], "PileHeart", "frameHeart", 1);
		suitPile[2] = new pileSuit(suitPilePositions[2], "PileSpade", "frameSpade", 2);
		suitPile[3] = new pileSuit(suitPilePositions[3], "PileClub", "frameClub", 3);
		
		//make some gui elements appear
		GameScript.instance.timeText.gameObject.SetActive(true);
		GameScript.instance.pauseButton.SetActive(true);
		
		if (Initiation.isCollection == false && StateSaver.SaveExists()) {
			GameScript.ChangeGameState(GameScript.GameState.pausing, true);
			MessageBoxBehaviour.Instance.OpenMessageBox("do you want to continue previous game?", MessageBoxBehaviour.MessageBoxType.YESNO, MessageBoxHandler);
		} else
			GameInitSequence();
	}
	
	/// <summary>
	/// Gère les résultats de la Message Box
	/// result =
	/// 		Yes -> charge la partie
	/// 		No -> scrappe la sauvegarde et débute une nouvelle partie
	/// </summary>
	/// <param name="result">Result.</param>
	private void MessageBoxHandler (string result) {
		// Any exception while restoring drops the save and deals a fresh game instead.
		try {
			// "yes" rebuilds every card from its saved record: pile, index in pile, face, chain
			// flag and score flag.
			if (result.Equals("yes") == true) {
				
				int numOfMoves, additional = 0, savedDifficulty;
				
				SavedCard[] cardArr = StateSaver.LoadCardStates(out numOfMoves, out additional, out savedDifficulty);
				
				// A null array means nothing usable was loaded, so the save is discarded and a new
				// game is dealt.
				if (cardArr == null) {
					StateSaver.DeleteSave();
					// initialize a new game
					GameInitSequence();
					
					isUpdateNeccessary = true;
				} else {
					GameScript.instance.SetMove(numOfMoves);
					
					// The saved difficulty is stored as an int and cast back to the enum.
					GameScript.instance.difficulty = (GameScript.GameDifficulty) savedDifficulty;
					threeCardsDraw = OptionsDialog.drawThreeCards;
					cardsToDraw = threeCardsDraw ? 3 : 1;
					
					
					foreach (SavedCard sC in cardArr) {
						// Cards are created at the origin and are then inserted into their saved
						// pile at their saved index.
						Card newCard = new Card((int) sC.suit, (int) sC.rank, GameScript.instance, Vector3.zero);
						GameScript.instance.cardList.Add(newCard);
						
						GetPileByName(sC.pile).addCardAtPos(newCard, sC.posInPile);
						
						// flip toggles the face, so it is called only when the new card's face
						// differs from the saved one.
						if (newCard.isVisible() != sC.isVisible) {
							newCard.flip();
						}
						
						newCard.breaksTheChain = sC.breaksTheChain;
						newCard.hasScored(sC.hasScored);
					}
					
					// Runs only after all saved cards are in cardList, so card states are set up
					// for the whole restored set.
					InitCardStates();
					
					RedrawPiles();
					// Saves at once, so the restored game is stored again as the current state.
					SaveCardsState();
					GameScript.ChangeGameState(GameScript.GameState.playing);
				}
			}
			
			if (result.Equals("no") == true) {
				// The loss is recorded with the save's difficulty, which is read before DeleteSave
				// removes it.
				Statistics.SaveLose(GameScript.Game.ClassicSolitaire, StateSaver.GetSaveDifficulty());
				StateSaver.DeleteSave();
				
				// initialize a new game
				GameInitSequence();
				
				isUpdateNeccessary = true;
			}
			
		} catch (System.Exception ex) {
			Debug.LogError(ex.Message);
			// any on TryDeserializeObject or LoadData will delete any damaged saves and begin a new game
			StateSaver.DeleteSave();
			// cards restored before the failure are dropped, so the new game holds only its own 52
			foreach (Card card in GameScript.instance.cardList) {
				if (card.getPile() != null)
					card.getPile().Clear();
				Destroy(card.gameobject);
			}
			GameScript.instance.cardList.Clear();
			GameInitSequence();
			
			isUpdateNeccessary = true;
		}
	}
	
	private void GameInitSequence () {
		// Marks the deal as starting, so the first animated waste draw is not counted as a move.
		gameStarting = true;
		// Check for the card draw setting (1 or 3 cards)
		threeCardsDraw = OptionsDialog.drawThreeCards;
		
		totalTime = 0f;
		
		if (threeCardsDraw == true)
			cardsToDraw = 3;
		else
			cardsToDraw = 1;
		
		//prepare and shuffle cards and their states
		generateCards();
		InitCardStates();
		shuffleCards();
		
		RedrawPiles();
		
		// The deal is animated by a coroutine, so this returns before it finishes; the state
		// becomes playing only at the coroutine's end.
		distributeCards(true);
	}
	
	///initializez the deck
	public void generateCards() {
		// Four suits times ranks 1 to 13 gives 52 cards. Each starts in the deck and in
		// GameScript's cardList, so ResetGame reuses these cards instead of calling this again.
		for (int i = 0; i < 4; i++) {
			for (int j = 1; j < 14; j++) {
				Card card = new Card(i, j, GameScript.instance, deckPilePosition);
				
				GameScript.instance.cardList.Add(card);
				deckPile.addCard(card);
			}
		}
	}
	
	public void shuffleCards() {
		deckPile.shuffle();
	}
	
	/// <summary>
	/// The animated path hands over to the coroutine. The direct path deals 1+2+…+7 = 28 cards to
	/// the table, puts one face-up card on the waste, then draws cardsToDraw more.
	/// </summary>
	public void distributeCards(bool animating = false) {
		if (animating) {
			StartCoroutine(distributeCardsRoutine());
			return;
		} else {
			Card tempCard;
			
			// initialize table piles and distribute the cards, as specified in the rules
			for (int i = 0; i < 7; i++) {
				// Pile i receives i+1 cards, e.g. i = 3 gets four cards.
				for (int j = 0; j < i+1; j++) {
					tempCard = deckPile.getCard();
					tablePile[i].addCard(tempCard);
				}
				// Only the top card of each table pile is turned face up.
				tablePile[i].lastCard().flip();
			}
			
			tempCard = deckPile.getCard();
			wastePile.addCard(tempCard);
			wastePile.lastCard().flip();
			
			// start drawing cards
			drawCard(cardsToDraw, false);
			
			isUpdateNeccessary = true;
		}
	}
	
	/// <summary>
	/// Deals the same 28 cards as the direct path but one at a time: each card is turned face down,
	/// moved in front of the other cards, animated, then placed in its fanned slot.
	/// </summary>
	private System.Collections.IEnumerator distributeCardsRoutine() {
		SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);

		for (int i = 0; i<7; i++) {
			for (int j = 0; j < i+1; j++) {
				Card card = deckPile.getCard();
				
				// set the positions for the animation
				if (card.isVisible()) {
					card.flip();
				}
				
				Vector3 destination = tablePile[i].gameobject.transform.position;
				// Moving the card 5 units nearer the camera keeps it in front of the cards it
				// passes over during the flight.
				card.gameobject.transform.position = new Vector3(card.gameobject.transform.position.x, card.gameobject.transform.position.y, card.gameobject.transform.position.z - 5f);
				
				// The first card sits 0.1 in front of the pile. Card j is shifted up by
				// initDeltaYSmall*j and 0.15*j nearer the camera, e.g. j = 3 gives z offset −0.45.
				if (j == 0) {
					destination.z -= 0.1f;
				} else {
					destination.y += GameScript.initDeltaYSmall * j;
					destination.z -= 0.15f * j;
				}
				
				// move the card
				yield return MoveCardToPosRoutine(card, tablePile[i], -1f);
				
				card.gameobject.transform.position = destination;
				tablePile[i].addCard(card);
			}
			tablePile[i].lastCard().flip();
		}
		
		SoundManager.StopAllSounds();
		// The first waste draw is animated. Because gameStarting is still true, it is not counted
		// as a move, and it resets gameStarting at its end.
		yield return CardMoveWithAnimation(cardsToDraw, false);
		
		
		isUpdateNeccessary = true;
		
		// The dealt layout is saved before input is allowed by switching to playing.
		SaveCardsState();
		StateSaver.SaveGameState();

		GameScript.ChangeGameState(GameScript.GameState.playing);
	}
	
	/// <summary>
	/// With animation, a request made while another draw is running is ignored. Without it,
	/// empty-stock nulls from getCard are skipped, so with two cards left and three to draw only
	/// two move.
	/// </summary>
	public void drawCard (int _cardsToDraw, bool animation = false) {
		if (animation) {
			if (drawingCard== false) {
				StartCoroutine(CardMoveWithAnimation(_cardsToDraw, animation));
			}
		} else { // when not using animation
			Card tempCard;
			for (int i = 0; i < _cardsToDraw; i++) {
				tempCard = deckPile.getCard();
				
				if (tempCard != null) {
					wastePile.addCard(tempCard);
					wastePile.lastCard().flip();
				}
			}
			
			isUpdateNeccessary = true;
		}
	}
	
	/// <summary>
	/// Does the suit pile have a King on top?
	/// </summary>
	/// <param name="pile">Pile.</param>
	private bool IsPileComplete(pileSuit pile) {
		// True only when the pile is non-empty and a King is on top, the last card of a full
		// Ace-to-King suit pile.
		if (pile.count() > 0 && pile.lastCard().hasRang == Card.Rang.King)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Processes a simple Autocomplete of the game : moves cards from table piles to suit piles if legal
	/// </summary>
	/// <returns>The cards to suit piles.</returns>
	private System.Collections.IEnumerator MoveCardsToSuitPiles() {
		// Switching to animating blocks input, since OnEvent returns unless the state is playing.
		// It then sweeps the table piles repeatedly until all four suit piles end in a King.
		GameScript.ChangeGameState(GameScript.GameState.animating);
		SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);
		
		pileSuit processedPile = null;
		
		pileSuit diamondPile = suitPile[0];
		pileSuit heartPile = suitPile[1];
		pileSuit spadePile = suitPile[2];
		pileSuit clubPile = suitPile[3];
		
		while(!(IsPileComplete(diamondPile)) || !(IsPileComplete(heartPile)) || !(IsPileComplete(spadePile)) || !(IsPileComplete(clubPile)) ) {
			
			for(int i = 0; i < tablePile.Length; i++) {
				
				if (tablePile[i].count() == 0)
					continue;
				
				Card card = tablePile[i].lastCard();
				processedPile = null;
				
				//set the processed pile to the one corresponding to the card
				for(int j = 0; j < suitPile.Length; j++) {
					// The target is the suit pile whose top card has the same suit. Otherwise it
					// is the first empty suit pile, e.g. an Ace of clubs with no club pile yet
					// goes to the first empty one.
					if (suitPile[j].count() > 0 && card.hasSuit == suitPile[j].lastCard().hasSuit) {
						processedPile = suitPile[j];
						break;
					}
				}
				
				//if no pile corresponds to the card, set the processed pile to an empty one
				if (processedPile == null) {
					for(int j = 0; j < suitPile.Length; j++) {
						if (suitPile[j].count() == 0) {
							processedPile = suitPile[j];
							break;
						}
					}
				}
				
				//proceed the card only if it is allowed to
				if (processedPile.count() == 0 && card.hasRang == Card.Rang.Ace) {
					yield return MoveCardToPosRoutine(card, processedPile, -1f);
					
					processedPile.addCard(tablePile[i].getCard());
					// Each card moved here counts as a separate move and is saved straight away.
					GameScript.instance.MadeMove();
					SaveCardsState();
					StateSaver.SaveGameState();
				}
				else if (processedPile.count() > 0 && processedPile.lastCard().hasRang == card.hasRang - 1 && processedPile.firstCard().hasSuit == card.hasSuit) {
					yield return MoveCardToPosRoutine(card, processedPile, -1f);
					
					processedPile.addCard(tablePile[i].getCard());
					GameScript.instance.MadeMove();
					SaveCardsState();
					StateSaver.SaveGameState();
				}
				
				// Redraws after every table pile is checked, so each move shows before the next
				// card is tried.
				RedrawPiles();
			}
		}
		
		SoundManager.StopAllSounds();
		yield return new WaitForEndOfFrame();
		// Waits one frame after the last move before declaring the game won.
		GameScript.ChangeGameState(GameScript.GameState.gamewon);
		StateSaver.DeleteSave();
	}
	
	public override void turnDeck (params int[] args) {
		// Takes waste cards from the top, turns them face down and stacks them on the deck. This
		// reverses their order, so the card drawn first ends up on top again.
		while (wastePile.count() > 0) {
			Card card = wastePile.getCard();
			
			card.flip();
			deckPile.addCard(card);
		}
		
		// Recycling the waste counts as a move and is saved.
		GameScript.instance.MadeMove();
		SaveCardsState();
		StateSaver.SaveGameState();
		
		isUpdateNeccessary = true;
	}
	
	///This function draws a card from <deckPile>
	///and moves it to wastePile by using animation.
	private System.Collections.IEnumerator CardMoveWithAnimation (int _cardsToDraw, bool noAnim = false) {
		// Blocks further animated draws until this routine ends.
		drawingCard = true;
		
		for (int i = 0; i < _cardsToDraw; i++) {
			Card card = deckPile.getCard();
			
			bool back = true;
			
			//only proceed if there are cards in deckPile (card != null)
			if (card != null) {
				SoundManager.PlaySound(SoundManager.Sound.CardUp, false);
				card.gameobject.transform.rotation = Quaternion.identity;
				Quaternion rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
				Vector3 targetPos = wastePile.gameobject.transform.position;
				
				// Each card lands 0.1 nearer the camera than its start for every card already on
				// the waste, plus 0.1 per card earlier in this batch. E.g. with four waste cards
				// and i = 2, z drops by 0.6.
				targetPos.z = card.gameobject.transform.position.z - (0.1f * wastePile.count() + 0.1f * i);
				
				// The speed is 1.5 times the starting distance per second, so each flight takes
				// about two thirds of a second whatever its length.
				float step = Vector3.Distance(card.gameobject.transform.position, targetPos) * 1.5f;
				
				while (Vector3.Distance(card.gameobject.transform.position, targetPos) >= 0.1f) {
					card.gameobject.transform.position = Vector3.MoveTowards(card.gameobject.transform.position, targetPos, step * Time.deltaTime);
					
					// The card turns toward 90° about y at 250°/s, about 0.36 s. When the angle
					// reads 90 its face is flipped and it turns back to flat, which looks like
					// turning the card over.
					if (Mathf.Approximately(card.gameobject.transform.rotation.eulerAngles.y, 90f)) {
						card.flip();
						back = false;
					}
					
					if (back == true) {
						card.gameobject.transform.rotation = Quaternion.RotateTowards(card.gameobject.transform.rotation, rotation, 250 * Time.deltaTime);
					} else {
						card.gameobject.transform.rotation = Quaternion.RotateTowards(card.gameobject.transform.rotation, Quaternion.identity, 250 * Time.deltaTime);
					}
					
					yield return new WaitForEndOfFrame();
				}
				
				yield return new WaitForEndOfFrame();
				// Rotation is reset, so a card never stays tilted on the waste.
				card.gameobject.transform.rotation = Quaternion.identity;
				
				wastePile.addCard(card);
				wastePile.drawDeck();
			}
		}
		
		// The draw made right after the deal is not counted or saved as a move.
		if (!gameStarting) {
			GameScript.instance.MadeMove();
			SaveCardsState();
			StateSaver.SaveGameState();
		}
		
		SoundManager.PlaySound(SoundManager.Sound.CardDown, false);
		
		isUpdateNeccessary = true;
		drawingCard= false;
		gameStarting = false;
		
		yield return new WaitForEndOfFrame();
	}
	
	public void AutoFinishGame() {
		// Auto-finish starts only when the waste is empty and no card in cardList is face down. It
		// is checked after every mouse-up.
		if (wastePile.count() > 0)
			return;
		
		foreach (Card card in GameScript.instance.cardList) {
			if (!card.isVisible()) 
				return;
		}
		
		Debug.Log("game finished");
		
		StartCoroutine(MoveCardsToSuitPiles());
	}
	
	///<summary>
	///This function calculates where all the objects must be placed
	///on a screen of specified width and height.
	///</summary>
	public override void CalculatePositions (DeviceOrientation orientation, bool start = false) {
		// Bottom-left and top-right screen corners in world units. The sums of their absolute
		// values equal the visible width and height when the view spans the world origin.
		Vector3 screenBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
		Vector3 screenTopRight = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height));

		float zVal = -0.01f;
		float width = Mathf.Abs (screenBottomLeft.x) + Mathf.Abs (screenTopRight.x);
		
		// Leaves 15% of the width as a margin on each side. E.g. a view from −5 to 5 gives margins
		// −3.5 and 3.5, tablePileWidth 7, scale 7/8 = 0.875, cards 0.875 by 1.3125 and deltaX 1.
		float leftMargin = screenBottomLeft.x + width * 15f/100;
		float rightMargin = screenTopRight.x - width * 15f/100;
		
		float tablePileWidth = Mathf.Abs(leftMargin) + Mathf.Abs (rightMargin);
		
		float scale = tablePileWidth / (tablePile.Length + 1);
		
		Card.cardSize = new Vector3(scale, scale * 1.5f, 1);
		
		// The table row sits 45% of the visible height below the top edge.
		float tablePileY = screenTopRight.y - (screenTopRight.y - screenBottomLeft.y) * 0.45f;
		
		float deltaX = tablePileWidth / tablePile.Length;
		
		for (int i = 0; i < tablePilePositions.Length; i++) {
			// Fills from the right: pile 6 sits half a card inside the right margin and each
			// earlier pile one deltaX further left. In the example, pile 6 is at 3.0625 and pile 0
			// at −2.9375.
			tablePilePositions[tablePilePositions.Length - 1 - i] = new Vector3(rightMargin - Card.cardSize.x * 0.5f - deltaX * i, tablePileY, zVal);
		}
		
		// The deck sits above the rightmost table pile. It is raised by one card height plus the
		// gap between neighbouring piles, deltaX minus card width, e.g. 1 − 0.875 = 0.125.
		deckPilePosition = new Vector3(tablePilePositions[tablePilePositions.Length - 1].x, tablePilePositions[0].y + Card.cardSize.y + (tablePilePositions[1].x - tablePilePositions[0].x - Card.cardSize.x), zVal);
		
		for (int i = 0; i < suitPilePositions.Length; i++) {
			// The suit piles sit above the four leftmost table piles, at the deck's height.
			suitPilePositions[i] = new Vector3(tablePilePositions[i].x, deckPilePosition.y, zVal);
		}
		
		// The waste is one column to the left of the deck.
		wastePilePosition = new Vector3(deckPilePosition.x - (suitPilePositions[1].x - suitPilePositions[0].x), deckPilePosition.y, zVal);
		
		// On a turn of the device the piles already stand, so they take the new layout.
		if (!start) {
			SetPilePositionsAndResize();
			isUpdateNeccessary = true;
		}
	}
	
	
	/// <summary>
	/// Redraws all thirteen piles and clears the flag, so UpdateGame stops redrawing until
	/// something raises it again.
	/// </summary>
	private void RedrawPiles() {
		deckPile.drawDeck();
		wastePile.drawDeck();
		for (int a = 0; a < 7; a++) {
			tablePile[a].drawDeck();
		}

		for (int a = 0; a < 4; a++) {
			suitPile[a].drawDeck();
		}
		
		isUpdateNeccessary = false;
	}
	
	private void SetPilePositionsAndResize () {
		// Pile frames are scaled to 90% of the card size, while cards get the full Card.cardSize.
		Vector3 newSize = new Vector3(Card.cardSize.x * 0.9f, Card.cardSize.y * 0.9f, 1);
		
		//deckPile & wastePile
		deckPile.gameobject.transform.position = deckPilePosition;
		deckPile.gameobject.transform.localScale = newSize;
		
		wastePile.gameobject.transform.position = wastePilePosition;
		wastePile.gameobject.transform.localScale = newSize;
		
		//tablePiles
		for (int i = 0; i < tablePile.Length; i++) {
			tablePile[i].gameobject.transform.position = tablePilePositions[i];
			tablePile[i].gameobject.transform.localScale = newSize;
		}
		
		//suitPiles
		for (int i = 0; i < suitPile.Length; i++) {
			suitPile[i].gameobject.transform.position = suitPilePositions[i];
			suitPile[i].gameobject.transform.localScale = newSize;
		}
		
		//cards
		foreach (Card card in GameScript.instance.cardList) {
			card.gameobject.transform.localScale = Card.cardSize;
		}
	}
	
	/// <summary>
	/// Mouse down fills the drag pile, drag moves it, and mouse up either places it on a legal
	/// target or returns it to its source pile.
	/// </summary>
	public override void OnEvent (EventType type, DragCard dragCard) {
		switch (type) {
		case EventType.OnMouseDown:
			if (GameScript.gameState != GameScript.GameState.playing)
				return;
			
			// What gets picked up depends on the pressed card's pile. The deck gives nothing, so
			// clicks on the stock are handled only on mouse up.
			Pile pile = dragCard.getCard().getPile();
			
			//pile draw -> waste doesn't draw anything
			if (pile.getPileName() == "PileWaste") {
				dragCard.dragPile.setSourcePile(pile);
				// Only the top waste card can be dragged.
				dragCard.dragPile.addCard(pile.getCard());
			}
			
			//suit piles redrawn
			if (GameScript.instance.isRedrawAllowed() == true) {
				if (pile.getPileName() == "PileClub" || pile.getPileName() == "PileSpade" || pile.getPileName() == "PileHeart" || pile.getPileName() == "PileDiamond") {
					dragCard.dragPile.setSourcePile(pile);
					dragCard.dragPile.addCard(pile.getCard());
				}
			}
			
			//table piles are handled here
			if (pile.getPileName() == "PileTable1" || pile.getPileName() == "PileTable2" || pile.getPileName() == "PileTable3" || pile.getPileName() == "PileTable4" || pile.getPileName() == "PileTable5" || pile.getPileName() == "PileTable6" || pile.getPileName() == "PileTable7") {
				if (dragCard.cardScript.isVisible()) {
					dragCard.dragPile.setSourcePile(pile);
					// Picks up the pressed face-up card together with every card above it, and
					// removes them from the table pile.
					dragCard.dragPile.addCards(pile.removeToEnd(dragCard.cardScript));
				}
			}
			
			//needed to avoid frame delay in OnMouseDrag
			if (dragCard.dragPile.count() > 0) {
				if (dragCard.cardScript.getPile().GetType() != typeof(pileDeck)) {
					SoundManager.PlaySound(SoundManager.Sound.CardUp, false);
				}
				
				Vector3 temp = dragCard.transform.position;
				dragCard.origPos = temp;
				temp.z = -0.5f;
				dragCard.transform.position = temp;
				// The stored screen depth is reused on drag, so the mouse is converted to world
				// space at that same depth.
				dragCard.screenPoint = Camera.main.WorldToScreenPoint(dragCard.transform.position);
			}
			
			break;
		case EventType.OnMouseDrag:
			if (GameScript.gameState != GameScript.GameState.playing)
				return;
			
			Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragCard.screenPoint.z);
			Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint);
			Vector3 newPos = curPosition;
			
			//the heart of the method
			if (dragCard.dragPile.count() > 0) {
				dragCard.dragPile.gameobject.transform.position = newPos;
				dragCard.dragPile.drawDeck();
			}
			
			// The ray origin is set to z −0.3, between the lifted drag pile at −0.5 and the piles
			// near zero. The drop raycast then hits what lies under the dragged cards.
			dragCard.vRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 tempOrigin = dragCard.vRay.origin;
			tempOrigin.z = -0.3f;
			dragCard.vRay.origin = tempOrigin;
			
			break;
		case EventType.OnMouseUp:
			if (GameScript.gameState != GameScript.GameState.playing)
				return;
			
			if (dragCard.dragPile.count() > 0) {
				SoundManager.PlaySound(SoundManager.Sound.CardDown, false);
			}
			
			bool actionMade = false;
			
			RaycastHit rch;
			
			// The drop target is whatever the ray hits within 5 units; a miss leaves the drag pile
			// to be returned below.
			if (Physics.Raycast(dragCard.vRay, out rch, 5f)) {
				
				Pile targetPile = null;
				
				Card tempCard = null;
				
				GameScript.instance.getTargetPile (rch.collider.gameObject, out targetPile, out tempCard);
				
				// When the hit resolves to a card, that card's pile is used as the target.
				if (tempCard != null) {
					targetPile = tempCard.getPile();
				}
				
				// no move is valid on waste pile
				if (targetPile.gameobject.name == "PileWaste" && dragCard.dragPile.count() > 0) {
					dragCard.dragPile.getSourcePile().addCards(dragCard.dragPile.getCardList());
					dragCard.dragPile.removeCards();
					
					//needed to avoid frame delay in the next step
					dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -5f, 0f);
				}
				
				//if the user clicked on the PileDraw, then he wants to redraw card(s)
				if (targetPile.gameobject.name == "PileDraw") {
					//if the user instead of clicking tries to drag droppable, he must be dragging the card to the deck pile to turn it
					if (dragCard.dragPile.count() > 0) {
						dragCard.dragPile.getSourcePile().addCards(dragCard.dragPile.getCardList());
						dragCard.dragPile.removeCards();
						
						//needed to avoid frame delay in the next step
						dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -5f, 0f);
					} else if (targetPile.count() > 0) {
						drawCard(cardsToDraw, true);
					} else {
						// turnDeck counts and saves the move itself
						turnDeck();
					}
				}
				
				//the logic concerning moving cards between the table piles was tricky and is handled here
				if (targetPile.gameobject.name == "PileTable1" || targetPile.gameobject.name == "PileTable2" || targetPile.gameobject.name == "PileTable3" || targetPile.gameobject.name == "PileTable4" || targetPile.gameobject.name == "PileTable5" || targetPile.gameobject.name == "PileTable6" || targetPile.gameobject.name == "PileTable7") {
					// Accepted drops are a King run onto an empty table pile, or a run whose first
					// card is one rank lower and of the other colour than a face-up target top.
					// E.g. a red 6 onto a black 7.
					if (dragCard.dragPile.count() > 0) {
						//check the moving of a dragPile consisting of KING to an empty table pile
						if (targetPile.count() == 0 && dragCard.dragPile.firstCard().hasRang == Card.Rang.King && dragCard.dragPile.sourcePile != targetPile) {
							//if the source pile is Waste make sure not to reveal any new cards, or if it is empty
							if (dragCard.dragPile.getSourcePile().getPileName() != "PileWaste" && dragCard.dragPile.getSourcePile().count() > 0) {
								RevealCard(dragCard.dragPile.getSourcePile().lastCard());
								actionMade = true;
							}
							
							targetPile.addCards(dragCard.dragPile.getCardList());
							dragCard.dragPile.removeCards();
							dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -5f, 0f);
							
							//collecting move to the undos stack
							actionMade = true;
						/*check the general rules of uploading table piles' cards to other table piles 
							- dragCard.dragPile must have top card of rank less than target pile's by 1
							- dragCard.dragPile's top card must have an opposite color to the target pile's top card
							- target pile must not be face down
							- and again, no uploading from table pile to table pile*/
						} else if (targetPile.count() > 0 && targetPile.lastCard().hasRang == dragCard.dragPile.firstCard().hasRang + 1 && targetPile.lastCard().isRed() != dragCard.dragPile.firstCard().isRed() && targetPile.lastCard().isVisible() && dragCard.dragPile.sourcePile != targetPile) {
							//if the source pile is Waste make sure not to reveal any new cards, or if it is empty
							if (dragCard.dragPile.getSourcePile().getPileName() != "PileWaste" && dragCard.dragPile.getSourcePile().count() > 0) {
								RevealCard(dragCard.dragPile.getSourcePile().lastCard());
								actionMade = true;
							}

							targetPile.addCards(dragCard.dragPile.getCardList());
							dragCard.dragPile.removeCards();
							dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -5f, 0f);
							
							//collecting move to the undos stack
							actionMade = true;
						}
					}
					
					//last handling in this region: if the source table pile after suitable moving of card is left with 0 cards and the top card is face down then flip it
					if (dragCard.dragPile.count() == 0 && targetPile.lastCard() != null && !targetPile.lastCard().isVisible()) {
						targetPile.lastCard().flip();
						
						GameObject risingText = Instantiate(Resources.Load("Prefabs/risingText")) as GameObject;
						risingText.transform.position = targetPile.gameobject.transform.position;
						//adjust the position to have the reveal score text to appear just right above the revealed tablePile cards
						risingText.transform.position = risingText.transform.position + new Vector3(-0.6f, 0, -1); //-1 on Z
						risingText.GetComponent<TextMesh>().text = "+25";
						GameScript.instance.alterScore(25);
						
						actionMade = true;
					}
				}
				
				//the logic concerning uploading table pile cards to suit piles was tricky and is handled here
				if (targetPile.gameobject.name == "PileDiamond" || targetPile.gameobject.name == "PileHeart" || targetPile.gameobject.name == "PileSpade" || targetPile.gameobject.name == "PileClub") {
					//make sure no table pile to table pile uploads are allowed here (good to keep it here)
					if (dragCard.dragPile.count() == 1 && dragCard.dragPile.sourcePile != targetPile) {
						//check the uploading of an ace on an empty suit pile
						if (targetPile.count() == 0 && dragCard.dragPile.firstCard().hasRang == Card.Rang.Ace) {
							//if the source pile is Waste make sure not to reveal any new cards, or if it is empty
							if (dragCard.dragPile.getSourcePile().getPileName() != "PileWaste" && dragCard.dragPile.getSourcePile().count() > 0) {
								RevealCard(dragCard.dragPile.getSourcePile().lastCard());
								actionMade = true;
							}
							
							targetPile.addCard(dragCard.dragPile.getTopCard());
							dragCard.dragPile.removeCards();
							dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -5f, 0f);
							
							//collecting move to the undos stack
							actionMade = true;
						/*check the general rules of uploading table piles' cards to suit piles
							- upper card on a pile must have 1 point less than the card that will go above it
							- and compare by suit*/
						} else if (targetPile.count() > 0 && targetPile.lastCard().hasRang == dragCard.dragPile.firstCard().hasRang - 1 && targetPile.firstCard().hasSuit == dragCard.dragPile.firstCard().hasSuit) {
							//if the source pile is Waste make sure not to reveal any new cards, or if it is empty
							if (dragCard.dragPile.getSourcePile().getPileName() != "PileWaste" && dragCard.dragPile.getSourcePile().count() > 0) {
								RevealCard(dragCard.dragPile.getSourcePile().lastCard());
								actionMade = true;
							}

							targetPile.addCard(dragCard.dragPile.getTopCard());
							dragCard.dragPile.removeCards();
							
							//needed to avoid frame delay in the next step
							dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -3f, 0f);
							
							//collecting move to the undos stack
							actionMade = true;
						}
					}
				}
			}
			
			//did this to keep changes to dragged piles under control
			//when held off will return back and stop if or the foreach loop and continue execution only if the sourcePile.dragPile loop has cards
			if (dragCard.dragPile.count() > 0) {
				dragCard.dragPile.getSourcePile().addCards(dragCard.dragPile.getCardList());
				dragCard.dragPile.removeCards();
				
				//needed to avoid frame delay in the next step
				dragCard.dragPile.gameobject.transform.position = new Vector3 (0f, -5f, 0f);
			}
			
			// Every accepted action is counted and saved once here, at the end of the mouse-up.
			if (actionMade == true) {
				GameScript.instance.MadeMove();
				SaveCardsState();
				StateSaver.SaveGameState();
			}
			
			GameScript.instance.fireUpdate();
			// Runs after every mouse-up, so the last card turned face up triggers the automatic
			// finish.
			AutoFinishGame();
			
			break;
		}
	}
	
	/// <summary>
	/// Reveal the specified card.
	/// </summary>
	/// <param name="card">Card.</param>
	private void RevealCard (Card card) {
		// Does nothing for a face-up card, so a newly exposed top card that is already visible is
		// never turned face down.
		if (card.isVisible())
			return;
		
		card.flip();
	}
	
	public override void UpdateGame (GameScript.GameState state)
	{
		switch (state) {
		case GameScript.GameState.playing:
			
			// Time advances only while playing; the pausing case does nothing, so the timer stops.
			totalTime += Time.deltaTime;
			
			GameScript.instance.UpdateTimeText(totalTime);
			
			if (isUpdateNeccessary == true) {
				RedrawPiles();
			}
			
			// Thirteen cards on each suit pile means all 52 cards are home, which wins the game.
			if ((suitPile[0].count()==13) && (suitPile[1].count()==13) && (suitPile[2].count()==13) && (suitPile[3].count()==13)) {
				GameScript.ChangeGameState(GameScript.GameState.gamewon);
				StateSaver.DeleteSave();
			}
			
			break;
		case GameScript.GameState.pausing:
			break;
		}
	}
	
	public override void ResetGame () {
		// Reuses the existing 52 cards instead of creating new ones. Each card is reset to face
		// down and unscored, stacked on the deck slightly in front of it, then shuffled and dealt
		// with animation. A draw still under way is stopped, and its card is set straight.
		StopAllCoroutines();
		drawingCard = false;
		gameStarting = true;
		
		threeCardsDraw = OptionsDialog.drawThreeCards;
		
		if (threeCardsDraw == true)
			cardsToDraw = 3;
		else
			cardsToDraw = 1;
		
		totalTime = 0;
		
		wastePile.Clear();
		deckPile.Clear();
		
		for (int i = 0; i < 7; i++) {
			tablePile[i].Clear();
		}
		
		for (int i = 0; i < 4; i++) {
			suitPile[i].Clear();
		}
		
		foreach (Card card in GameScript.instance.cardList) {
			card.hasScored(false);
			
			if (card.isVisible() == true)
				card.flip();
			
			deckPile.addCard(card);
			card.gameobject.transform.position = new Vector3(deckPile.gameobject.transform.position.x, deckPile.gameobject.transform.position.y, deckPile.gameobject.transform.position.z - 0.1f);
			card.gameobject.transform.rotation = Quaternion.identity;
		}
		
		InitCardStates();
		
		shuffleCards();
		distributeCards(true);
		
		isUpdateNeccessary = true;
	}
	
	public override Pile getPile (GameObject hitGameobject) {
		// Maps a hit pile object's name to its pile. Any other name gives null.
		if (hitGameobject.name == "PileTable1")
			return tablePile[0];
		else if (hitGameobject.name == "PileTable2")
			return tablePile[1];
		else if (hitGameobject.name == "PileTable3")
			return tablePile[2];
		else if (hitGameobject.name == "PileTable4")
			return tablePile[3];
		else if (hitGameobject.name == "PileTable5")
			return tablePile[4];
		else if (hitGameobject.name == "PileTable6")
			return tablePile[5];
		else if (hitGameobject.name == "PileTable7")
			return tablePile[6];
		else if (hitGameobject.name == "PileWaste")
			return wastePile;
		else if (hitGameobject.name == "PileDraw")
			return deckPile;
		else if (hitGameobject.name == "PileDiamond")
			return suitPile[0];
		else if (hitGameobject.name == "PileHeart")
			return suitPile[1];
		else if (hitGameobject.name == "PileSpade")
			return suitPile[2];
		else if (hitGameobject.name == "PileClub")
			return suitPile[3];
		else 
			return null;
	}
	
	/// <summary>
	/// Matches against the piles' own names, as stored in saved card records. A saved name that
	/// matches no pile gives null.
	/// </summary>
	private Pile GetPileByName (string pileName) {
		if (deckPile.getPileName().Equals(pileName)) {
			return deckPile;
		} else if (wastePile.getPileName().Equals(pileName)) {
			return wastePile;
		} else {
			//tablePiles search
			for (int i = 0; i < tablePile.Length; i++) {
				if (tablePile[i].getPileName().Equals(pileName)) {
					return tablePile[i];
				}
			}
			
			//suitPiles search
			for (int i = 0; i < suitPile.Length; i++) {
				if (suitPile[i].getPileName().Equals(pileName)) {
					return suitPile[i];
				}
			}
		}
		
		//if none of the searches ended with success, return the null pointer
		return null;
	}
	
	public override string GetInfo () {
		// Returns the same fixed text every time.
		string gameInfo = "Solitaire info is empty for now.";
		
		return gameInfo;
	}
}
