/*
 * Runs a game of Spider solitaire on top of BaseGame, using ten table piles, five face-down deck
 * piles and eight win piles. CalculatePositions lays these out from the camera's view, and
 * InitGame builds them and then either offers to resume a saved game or deals a fresh one. A new
 * deal flows generateCards, InitCardStates, shuffleCards, RedrawPiles, distributeCards; after
 * that, play is driven by OnEvent, where a press lifts a run into the drag pile, a drag moves it,
 * and a release places it, returns it, or deals from a deck pile. A card's breaksTheChain flag
 * marks that the card above it does not continue its suit run, and the press logic,
 * CheckOpenCardPileOrder and the dealing code all read or write that flag. A run of 13 unbroken
 * cards is flown to the next win pile by WinPileAnimation, and ProceedAcrossMoves keeps
 * pilesGathered in step with undo and redo using the move record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The pile arrays have fixed lengths and are filled in InitGame; ResetGame clears the same pile
/// objects in place rather than recreating them.
/// </summary>
public class Spider : BaseGame
{
    /// <summary>
    /// Count of completed runs that have landed in win piles; it is also the index of the next free
    /// slot in pilesGatheredMovesHolder and, together with pilesFlying, of the next win pile to
    /// fill.
    /// </summary>
    public int pilesGathered;
    /// <summary>
    /// Holds one move number per win pile in the order they were filled; ProceedAcrossMoves and
    /// GetInfo read a value of 0 as an empty slot.
    /// </summary>
    private int[] pilesGatheredMovesHolder; //-1 эл. показывает на каком ходе была собрана пачка
    private int pilesFlying; // runs on their way to a win pile, counted in pilesGathered once they land

    /// <summary>
    /// Table piles are numbered from the right: CalculatePositions puts index 0 at the right margin
    /// and index 9 furthest left.
    /// </summary>
    private pileTable[] tablePile = new pileTable[10];
    /// <summary>
    /// Deals use the highest-index deck pile that is still active, so deckPile[4] goes first and
    /// deckPile[0] last.
    /// </summary>
    private pileDeck[] deckPile = new pileDeck[5];

    private Pile[] winPile = new Pile[8];

    private Vector3[] tablePilePositions = new Vector3[10];
    private Vector3[] deckPilePositions = new Vector3[5];
    private Vector3[] winPilePositions = new Vector3[8];

    /// <summary>
    /// Derives every pile position from the main camera's view: the span between the screen edges,
    /// less 5% of it on each side, is split into 11 card widths for the card size and into 10 gaps
    /// for table pile spacing. For example, a usable width of 11 units gives cards 1 by 1.5 units
    /// and table piles 1.1 units apart.
    /// </summary>
    public override void CalculatePositions(DeviceOrientation orientation, bool start = false)
    {
        Vector3 screenBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3( 0, 0 ));
        Vector3 screenTopRight = Camera.main.ScreenToWorldPoint(new Vector3( Screen.width, Screen.height ));

        float initZ = -0.01f;
        float originTotalWidth = Mathf.Abs( screenBottomLeft.x ) + Mathf.Abs( screenTopRight.x );

        float xIndent = 0.05f;
        float newOriginX = screenBottomLeft.x + originTotalWidth * xIndent;
        float newEndX = screenTopRight.x - originTotalWidth * xIndent;
        float newTotalWidth = Mathf.Abs( newOriginX ) + Mathf.Abs( newEndX );

        float size = newTotalWidth / 11;

        Card.cardSize = new Vector3(size, size * 1.5f, 1.0f);

        // Table piles start 1.7 card heights below the top edge and the deck and win rows 0.6 card
        // heights below it, so both depend on cardSize being set just above.
        float tablePilePositionY = (screenTopRight.y - (Card.cardSize.y * 1.7f));

        float topPilesY = (screenTopRight.y - (Card.cardSize.y * 0.6f));

        float deckIndent = 0.5f;
        float distBetweenPiles = (newTotalWidth / 10);

        // init tableauPiles position
        for (int i = 0; i < tablePilePositions.Length; i++)
        {
            // Pile i sits half a card in from the right margin and i gaps further left, so pile 9
            // is nine gaps left of pile 0.
            tablePilePositions[i] = new Vector3(newEndX - Card.cardSize.x*0.5f - distBetweenPiles * i, tablePilePositionY, initZ);
        }

        // init deckPiles position
        for (int i = 0; i < deckPilePositions.Length; i++)
        {
            // Deck piles fan out above table pile 1: deckPile[4] sits exactly over it and each
            // lower index is 0.5 units further left, with z rising by 0.01 per step, from -0.01
            // for deckPile[4] to 0.03 for deckPile[0].
            deckPilePositions[deckPilePositions.Length - i - 1] = new Vector3(tablePilePositions[1].x - deckIndent * i, topPilesY, initZ - initZ * i);
        }

        // init winPiles position
        for (int i = 0; i < winPilePositions.Length; i++)
        {
            // Win piles start above table pile 9 on the left and step 0.3 units right, each 0.1
            // further toward negative z, from -0.5 down to -1.2.
            winPilePositions[i] = new Vector3(tablePilePositions[9].x + 0.3f * i, topPilesY, -0.5f - 0.1f * i);
        }
    }

    /// <summary>
    /// Stamps the current move number into the next free slot and counts the gather;
    /// WinPileAnimation calls it once its 13 cards have landed, and ProceedAcrossMoves later
    /// compares the stamps with the move counter.
    /// </summary>
    public void PileGathered()
    {
        pilesGatheredMovesHolder[pilesGathered] = GameScript.moveNumber;
        pilesGathered++;
    }

    /// <summary>
    /// Matches by GameObject name, table piles first and then deck piles; any other object yields
    /// null.
    /// </summary>
    public override Pile getPile(GameObject hitGameobject)
    {
        for(int i = 0; i < tablePile.Length; i++)
        {
            if( hitGameobject.name == tablePile[i].getPileName() )
            {
                return tablePile[i];
            }
        }

        for (int i = 0; i < deckPile.Length; i++)
        {
            if (hitGameobject.name == deckPile[i].getPileName())
            {
                return deckPile[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Has no body here; a deal from the deck is started by a release on a deck pile in OnEvent.
    /// </summary>
    public override void turnDeck(params int[] args)
    {
    }

    /// <summary>
    /// Builds every pile at its calculated position, so CalculatePositions must have run first or
    /// all piles land at the origin. Deck and win piles have their renderers turned off, leaving
    /// only their cards drawn.
    /// </summary>
    public override void InitGame()
    {
        pilesGathered = 0;
        pilesGatheredMovesHolder = new int[8];

        for (int i = 0; i < tablePile.Length; i++)
        {
            tablePile[i] = new pileTable(tablePilePositions[i], "TablePile" + (i + 1));
        }

        for (int i = 0; i < deckPile.Length; i++)
        {
            deckPile[i] = new pileDeck(deckPilePositions[i], "DeckPile" + (i + 1));
            deckPile[i].gameobject.GetComponent<MeshRenderer>().enabled = false;
        }

        for (int i = 0; i < winPile.Length; i++)
        {
            winPile[i] = new Pile(winPilePositions[i], "winPile" + (i + 1));
            winPile[i].gameobject.GetComponent<MeshRenderer>().enabled = false;
            // getPile knows no win pile, so a touch or a drop must go through them to what lies behind.
            winPile[i].gameobject.GetComponent<MeshCollider>().enabled = false;
        }

        // A saved game is offered only outside collection mode; the game stays paused and holds no
        // cards until MessageBoxHandler receives the answer.
        if (Initiation.isCollection == false && StateSaver.SaveExists())
        {
            GameScript.ChangeGameState(GameScript.GameState.pausing, true);
            MessageBoxBehaviour.Instance.OpenMessageBox("do you want to continue previous game?", MessageBoxBehaviour.MessageBoxType.YESNO, MessageBoxHandler);
        }
        else
        {
            generateCards();
            InitCardStates();

            shuffleCards();
            RedrawPiles();

            distributeCards(true);
            isUpdateNeccessary = true;
        }
    }

    /// <summary>
    /// Acts on the resume prompt: "yes" rebuilds the saved layout, "no" books the abandoned game as
    /// a loss and deals a new one, and an exception on either path discards the save, destroys the
    /// cards made so far and deals a fresh game. Any other answer does nothing.
    /// </summary>
    void MessageBoxHandler(string result)
    {
        try
        {
            if (result.Equals("yes"))
            {
                int moveN;
                int holder;
                int savedGameDifficulty;
                SavedCard[] cardsToRecreate = StateSaver.LoadCardStates(out moveN, out holder, out savedGameDifficulty);

                // With no card list to rebuild from, the save is deleted and a fresh game is dealt
                // as if none had existed.
                if (cardsToRecreate == null)
                {
                    StateSaver.DeleteSave();
                    generateCards();
                    InitCardStates();

                    shuffleCards();
                    RedrawPiles();

                    distributeCards(true);
                    isUpdateNeccessary = true;
                    return;
                }

                GameScript.instance.SetMove(moveN);

                pilesGathered = holder;

                GameScript.instance.difficulty = (GameScript.GameDifficulty)savedGameDifficulty;

                // Each saved card is recreated at the origin and inserted at its saved index in
                // the pile named in the save; GetPileByName searches all three pile kinds, so
                // cards saved in win piles return there too.
                for (int i = 0; i < cardsToRecreate.Length; i++)
                {
                    Card cardToInit = new Card((int)cardsToRecreate[i].suit, (int)cardsToRecreate[i].rank, GameScript.instance, Vector3.zero);
                    GameScript.instance.cardList.Add(cardToInit);
                    GetPileByName(cardsToRecreate[i].pile).addCardAtPos(cardToInit, cardsToRecreate[i].posInPile);
                    // A new card is flipped only where its face-up state differs from the saved
                    // one.
                    if (cardToInit.isVisible() != cardsToRecreate[i].isVisible)
                    {
                        cardToInit.flip();
                    }
                    cardToInit.breaksTheChain = cardsToRecreate[i].breaksTheChain;
                    cardToInit.hasScored(cardsToRecreate[i].hasScored);
                }

                InitCardStates();

                RedrawPiles();
                SaveCardsState();
                // turns off the deck piles that are empty
                for (int i = 0; i < deckPile.Length; i++)
                {
                    if (deckPile[i].count() == 0)
                    {
                        deckPile[i].gameobject.SetActive(false);
                    }
                }
                GameScript.ChangeGameState(GameScript.GameState.playing, false);
            }

            if (result.Equals("no"))
            {
                // This runs before DeleteSave, so the loss is booked under the difficulty of the
                // save being given up.
                Statistics.SaveLose(GameScript.Game.Spider, StateSaver.GetSaveDifficulty());

                StateSaver.DeleteSave();

                generateCards();
                InitCardStates();

                shuffleCards();
                RedrawPiles();

                distributeCards(true);
                isUpdateNeccessary = true;
            }
        }
        catch (Exception e)
        {
            // Every card already created is taken out of its pile and its GameObject destroyed,
            // and the card list is emptied before a new game is generated, so partly rebuilt cards
            // do not remain beside the new ones.
            Debug.LogError(e.Message);
            StateSaver.DeleteSave();
            foreach (Card c in GameScript.instance.cardList)
            {
                if (c.getPile() != null)
                    c.getPile().Clear();
                Destroy(c.gameobject);
            }
            GameScript.instance.cardList.Clear();
            generateCards();
            InitCardStates();

            shuffleCards();
            RedrawPiles();

            distributeCards(true);
            isUpdateNeccessary = true;
        }
    }

    /// <summary>
    /// Creates 104 cards in two passes of 4 × 13. Difficulty sets the suits: easy uses suit 3 for
    /// every card, medium uses suit 1 for the first 52 and suit 2 for the second 52, and hard uses
    /// suits 0 to 3 twice over. Each card is registered in cardList and passed through a shuffled
    /// temporary pile into the deck piles.
    /// </summary>
    public void generateCards()
    {
        Pile tempPile = new Pile(Vector3.zero, "tempPile");

        switch (GameScript.instance.difficulty)
        {
            case GameScript.GameDifficulty.easy:
                {
                    for (int deckn = 0; deckn < 2; deckn++)
                    {
                        for (int suit = 0; suit < 4; suit++)
                        {
                            for (int rank = 1; rank < 14; rank++)
                            {
                                Card tempCard = new Card(3, rank, GameScript.instance, Vector3.zero);
                                GameScript.instance.cardList.Add(tempCard);
                                tempPile.addCard(tempCard);
                            }
                        }
                    }
                }
                break;

            case GameScript.GameDifficulty.medium:
                {
                    for (int deckn = 0; deckn < 2; deckn++)
                    {
                        for (int suit = 0; suit < 4; suit++)
                        {
                            for (int rank = 1; rank < 14; rank++)
                            {
                                Card tempCard = new Card(deckn + 1, rank, GameScript.instance, Vector3.zero);
                                GameScript.instance.cardList.Add(tempCard);
                                tempPile.addCard(tempCard);
                            }
                        }
                    }
                }
                break;

            case GameScript.GameDifficulty.hard:
                {
                    for (int deckn = 0; deckn < 2; deckn++)
                    {
                        for (int suit = 0; suit < 4; suit++)
                        {
                            for (int rank = 1; rank < 14; rank++)
                            {
                                Card tempCard = new Card(suit, rank, GameScript.instance, Vector3.zero);
                                GameScript.instance.cardList.Add(tempCard);
                                tempPile.addCard(tempCard);
                            }
                        }
                    }
                }
                break;
        }

        tempPile.shuffle();

        // deckPile[0] to deckPile[3] get 10 cards each and deckPile[4] gets the remaining 64;
        // distributeCards later deals 54 of those, leaving 10 in every deck pile.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                deckPile[i].addCard(tempPile.getCard());
            }
        }

        deckPile[deckPile.Length - 1].addCards(tempPile.getCardList());

        // The temporary pile exists only for this handover, and its GameObject is destroyed
        // afterwards.
        tempPile.Clear();
        Destroy(tempPile.gameobject);
    }

    /// <summary>
    /// Deals the opening tableau from deckPile[4]: piles 0 to 5 get 5 cards and piles 6 to 9 get 6,
    /// 54 in all, with only each pile's top card turned face up. When animating is set, the work is
    /// handed to distributeCardsRoutine and this method returns at once.
    /// </summary>
    public void distributeCards(bool animating = false)
    {
        if (animating)
        {
            StartCoroutine(distributeCardsRoutine());
            return;
        }

        for (int j = 0; j < 10; j++)
        {
            int cardCount = 5;

            if (j >= 6)
            {
                cardCount = 6;
            }

            for (int i = 0; i < cardCount; i++)
            {
                Card card = deckPile[deckPile.Length - 1].getCard();

                tablePile[j].addCard(card);
            }

            tablePile[j].lastCard().flip();
        }

        isUpdateNeccessary = true;
    }

    /// <summary>
    /// Animated form of the opening deal, run as a coroutine. The game stays in the animating state
    /// throughout, so OnEvent ignores input until the closing switch back to playing.
    /// </summary>
    IEnumerator distributeCardsRoutine()
    {
        GameScript.ChangeGameState(GameScript.GameState.animating, false);
        SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);

        for (int i = 0; i < tablePile.Length; i++)
        {
            // Spacing is reset to the starting values before any card lands, because the fanned
            // destinations below are computed from deltaCardYpositionSmall.
            tablePile[i].deltaCardYpositionBig = GameScript.initDeltaYBig;
            tablePile[i].deltaCardYpositionSmall = GameScript.initDeltaYSmall;

            int cardCount = 5;

            if (i >= 6)
            {
                cardCount = 6;
            }

            for (int j = 0; j < cardCount; j++)
            {
                Card card = deckPile[deckPile.Length - 1].getCard();
                // Only the last card dealt to a pile is turned face up, so each pile ends with one
                // open card.
                if (j == cardCount - 1)
                {
                    card.flip();
                }

                Vector3 destination = tablePile[i].gameobject.transform.position;

                // The card is shifted 3 units toward negative z before it flies, the same
                // direction in which the drag code raises a lifted pile.
                card.gameobject.transform.position = new Vector3(card.gameobject.transform.position.x, card.gameobject.transform.position.y,
                    card.gameobject.transform.position.z - 3);

                // Card j lands j small deltas from the pile's y and 0.15 × j further toward
                // negative z; for j = 3 that is 3 × deltaCardYpositionSmall in y and -0.45 in z,
                // while the first card is offset only 0.1 in z.
                if (j == 0)
                {
                    destination.z -= 0.1f;
                }
                else
                {
                    destination.y += tablePile[i].deltaCardYpositionSmall * j;
                    destination.z -= 0.15f * j;
                }

                // Waiting for the flight to finish means cards join the pile one at a time in
                // dealing order; the explicit position set after addCard decides where each one
                // rests.
                yield return MoveCardToPosRoutine(card, tablePile[i], -1f);

                tablePile[i].addCard(card);

                card.gameobject.transform.position = destination;
            }
        }

        // Saving happens only once the whole deal has landed.
        SaveCardsState();
        StateSaver.SaveGameState();
        GameScript.ChangeGameState(GameScript.GameState.playing, false);
        SoundManager.StopAllSounds();
        isUpdateNeccessary = true;

    }

    /// <summary>
    /// Shuffles within each deck pile: the cards were already mixed in generateCards, and this
    /// reorders each pile's own 10 or 64 cards without moving any between piles.
    /// </summary>
    public void shuffleCards()
    {
        for (int i = 0; i < deckPile.Length; i++)
        {
            deckPile[i].shuffle();
        }
    }

    /// <summary>
    /// Redraws every pile and restores rules the move code relies on: the top card of a non-empty
    /// table pile is face up and never flagged as breaking a chain, since nothing lies above it. It
    /// also clears isUpdateNeccessary, so UpdateGame redraws again only after something sets the
    /// flag.
    /// </summary>
    void RedrawPiles()
    {
        for (int i = 0; i < tablePile.Length; i++)
        {
            tablePile[i].drawDeck();
            if (tablePile[i].count() > 0)
            {
                if (tablePile[i].lastCard().breaksTheChain == true)
                {
                    tablePile[i].lastCard().breaksTheChain = false;
                }
                if (tablePile[i].lastCard().isVisible() == false)
                {
                    tablePile[i].lastCard().flip();
                }
            }
        }

        for (int i = 0; i < deckPile.Length; i++)
        {
            deckPile[i].drawDeck();
            // A deck pile is in play while it holds cards, so an undone deal brings its pile back.
            deckPile[i].gameobject.SetActive(deckPile[i].count() > 0);
        }

        for (int i = 0; i < winPile.Length; i++)
        {
            winPile[i].drawDeck();
        }

        isUpdateNeccessary = false;
    }

    /// <summary>
    /// Membership is decided by comparing pile names, not references.
    /// </summary>
    bool ContainsPile(Pile[] piles, Pile pileToCheck)
    {
        for (int i = 0; i < piles.Length; i++)
        {
            if (piles[i].getPileName().Equals(pileToCheck.getPileName()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Used when restoring a save; searches table, deck and win piles in that order and returns
    /// null when no name matches.
    /// </summary>
    Pile GetPileByName(string pileName)
    {
        for (int i = 0; i < tablePile.Length; i++)
        {
            if (tablePile[i].getPileName().Equals(pileName))
            {
                return tablePile[i];
            }
        }

        for (int i = 0; i < deckPile.Length; i++)
        {
            if (deckPile[i].getPileName().Equals(pileName))
            {
                return deckPile[i];
            }
        }

        for (int i = 0; i < winPile.Length; i++)
        {
            if (winPile[i].getPileName().Equals(pileName))
            {
                return winPile[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Handles input for a dragged card. Every event is ignored unless the game is in the playing
    /// state, which also blocks input during deals and win animations.
    /// </summary>
    public override void OnEvent(EventType type, DragCard dragCard)
    {
        switch (type)
        {
            case EventType.OnMouseDown:
                {
                    if( GameScript.gameState != GameScript.GameState.playing)
                    {
                        return;
                    }

                    Pile dragCardPile = dragCard.getCard().getPile(); // get a pile from tapped card

                    // check, if card is tablePile's
                    if ( ContainsPile(tablePile, dragCardPile) == true && dragCard.cardScript.isVisible())
                    {
                        // Finds the base card of the top run. Scanning visible cards downward from
                        // the top, each unflagged card becomes the limit, and the first flagged
                        // visible card stops the scan because the card above it does not continue
                        // its run.
                        Card limitCard = dragCard.cardScript;

                        List<Card> cardsInTheDeck = dragCardPile.getCardList();

                        for (int i = cardsInTheDeck.Count - 1; i >= 0; i--)
                        {
                            if (cardsInTheDeck[i].isVisible() == true)
                            {
                                if (cardsInTheDeck[i].breaksTheChain == false)
                                {
                                    limitCard = cardsInTheDeck[i];
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        // If the pressed card lies inside that run, with a lower rank than its
                        // base, and its material colour is white, the lift starts at the pressed
                        // card instead. Example, bottom to top: a flagged 9, then 7, 6, 5 of one
                        // suit. The limit is the 7, so pressing the 6 lifts 6 and 5, while
                        // pressing the 9 still lifts 7, 6 and 5.
                        if (dragCard.cardScript.gameobject.GetComponent<MeshRenderer>().material.color == Color.white && dragCard.cardScript.hasRang < limitCard.hasRang)
                        {
                            limitCard = dragCard.cardScript;
                        }

                        // The source pile is recorded so that the release can return the cards
                        // there or reveal its new top card.
                        dragCard.dragPile.setSourcePile(dragCardPile);
                        dragCard.dragPile.addCards(dragCardPile.removeToEnd(limitCard));
                    }

                    // A press on a face-down card or on a deck pile lifts nothing, and the release
                    // then decides what the tap means.
                    if (dragCard.dragPile.count() > 0)
                    {
                        if (dragCard.cardScript.getPile().GetType() != typeof(pileDeck))
                        {
                            SoundManager.PlaySound(SoundManager.Sound.CardUp, false);
                        }

                        // origPos keeps the card's place before lifting, and screenPoint keeps its
                        // screen depth so the drag can project the mouse at the same distance.
                        Vector3 worldPos = dragCard.transform.position;
                        dragCard.origPos = worldPos;
                        worldPos.z = -0.5f;
                        dragCard.transform.position = worldPos;
                        dragCard.screenPoint = Camera.main.WorldToScreenPoint(dragCard.transform.position);
                    }
                    break;
                }

            case EventType.OnMouseDrag:
                {
                    if (GameScript.gameState != GameScript.GameState.playing)
                    {
                        return;
                    }

                    // The mouse is projected at the depth recorded on press, and the drag pile
                    // follows it at z -5.
                    Vector3 mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragCard.screenPoint.z);
                    Vector3 currentPos = Camera.main.ScreenToWorldPoint(mousePosition);

                    Vector3 newPos = currentPos;
                    newPos.z = -5f;

                    if (dragCard.dragPile.count() > 0)
                    {
                        dragCard.dragPile.gameobject.transform.position = newPos;
                        dragCard.dragPile.drawDeck();
                    }

                    // The drop ray starts under the mouse but with its origin z set to -0.3, past
                    // the z of -5 at which the dragged cards are held; it is stored on dragCard
                    // for the release.
                    dragCard.vRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Vector3 rayPos = dragCard.vRay.origin;
                    rayPos.z = -0.3f;
                    dragCard.vRay.origin = rayPos;
                    break;
                }

            case EventType.OnMouseUp:
                {
                    if (GameScript.gameState != GameScript.GameState.playing)
                    {
                        return;
                    }

                    if ( dragCard.cardScript.getPile().GetType() != typeof(pileDeck) && dragCard.dragPile.count() > 0)
                    {
                        SoundManager.PlaySound(SoundManager.Sound.CardDown, false);
                    }

                    // Each card whose state changes is collected here, but the list is only tested
                    // for being non-empty to decide whether the release counts as a move.
                    List<Card> cardsToCheck = new List<Card>();

                    RaycastHit hit = new RaycastHit();

                    // If the ray hits nothing within 5 units, no branch runs and the cards go back
                    // to their source below.
                    if (Physics.Raycast(dragCard.vRay, out hit, 5f))
                    {
                        Pile targetPile = null;
                        Card targetCard = null;

                        // When the hit resolves to a card, that card's pile replaces any pile
                        // found directly.
                        GameScript.instance.getTargetPile(hit.collider.gameObject, out targetPile, out targetCard);
                        if (targetCard != null)
                        {
                            targetPile = targetCard.getPile();
                        }

                        // start of the distribution
                        if (ContainsPile(deckPile, targetPile) == true && dragCard.dragPile.count() == 0)
                        {
                            // A tap on any deck pile with nothing dragged deals from the
                            // highest-index deck pile that is still active, whichever deck pile
                            // was hit.
                            StartCoroutine(DistributeFromDeck());
                        }
                        else if (ContainsPile(tablePile, targetPile) == true)
                        {
                            if (dragCard.dragPile.count() > 0)
                            {
                                // An empty table pile other than the source accepts any lifted
                                // run.
                                if (targetPile.count() == 0 && targetPile != dragCard.dragPile.getSourcePile())
                                {
                                    // The source's new top card is unflagged and turned face up,
                                    // since nothing sits on it any more.
                                    if (dragCard.dragPile.getSourcePile().count() > 0)
                                    {
                                        dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                        RevealCard(dragCard.dragPile.getSourcePile().lastCard());
                                        cardsToCheck.Add(dragCard.dragPile.getSourcePile().lastCard());
                                    }

                                    targetPile.addCards(dragCard.dragPile.getCardList());

                                    foreach (Card item in dragCard.dragPile.getCardList())
                                    {
                                        cardsToCheck.Add(item);
                                    }

                                    dragCard.dragPile.removeCards();
                                    // The emptied drag pile is parked at (0, -5, 0) until the next
                                    // press.
                                    dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0);
                                }
                                else if (targetPile.count() > 0 && targetPile.lastCard().hasRang == dragCard.dragPile.firstCard().hasRang + 1
                                    && targetPile != dragCard.dragPile.getSourcePile())
                                {
                                    // The target accepts the run only when its top card is exactly
                                    // one rank higher, and the suit then sets the flag. Example:
                                    // dropping a 7 on an 8 of another suit flags the 8, so a later
                                    // press on the 8 lifts only from the 7 upward.
                                    if (targetPile.lastCard().hasSuit != dragCard.dragPile.firstCard().hasSuit || 
                                        targetPile.lastCard().hasRang != dragCard.dragPile.firstCard().hasRang + 1)
                                    {
                                        targetPile.lastCard().breaksTheChain = true;
                                        cardsToCheck.Add(targetPile.lastCard());
                                    }
                                    else
                                    {
                                        targetPile.lastCard().breaksTheChain = false;
                                        cardsToCheck.Add(targetPile.lastCard());
                                    }

                                    if (dragCard.dragPile.getSourcePile().count() > 0 && dragCard.dragPile.getSourcePile() != targetPile)
                                    {
                                        dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                        RevealCard(dragCard.dragPile.getSourcePile().lastCard());
                                        cardsToCheck.Add(dragCard.dragPile.getSourcePile().lastCard());
                                    }

                                    targetPile.addCards(dragCard.dragPile.getCardList());

                                    foreach (Card item in dragCard.dragPile.getCardList())
                                    {
                                        cardsToCheck.Add(item);
                                    }

                                    dragCard.dragPile.removeCards();
                                    dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0);

                                    // Only this branch, a drop onto a non-empty pile, checks for a
                                    // finished run of 13.
                                    if (CheckOpenCardPileOrder(targetPile))
                                    {
                                        StartCoroutine(WinPileAnimation(targetPile));
                                    }
                                }
                            }

                            // With nothing dragged, a release on a table pile whose top card is
                            // face down turns it over, and this counts as a move.
                            if( dragCard.dragPile.count() == 0 && targetPile.lastCard() != null &&
                                targetPile.lastCard().isVisible() == false )
                            {
                                targetPile.lastCard().flip();
                                cardsToCheck.Add(targetPile.lastCard());
                            }
                        }
                    }
                    
                    // Cards left in the drag pile were not placed, so they go back onto their
                    // source pile.
                    if (dragCard.dragPile.count() > 0)
                    {
                        dragCard.dragPile.getSourcePile().addCards(dragCard.dragPile.getCardList());
                        dragCard.dragPile.removeCards();
                        dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0);
                    }

                    // Only a release that changed something advances the move counter and saves; a
                    // cancelled drag just redraws.
                    if (cardsToCheck.Count > 0)
                    {
                        GameScript.instance.MadeMove();
                        SaveCardsState();
                        StateSaver.SaveGameState();
                    }
                    RedrawPiles();
                    break;
                }
        }
    }

    /// <summary>
    /// Flies the top 13 cards of source, one at a time, into the next free win pile, then opens and
    /// unflags the card left on top of source. The animating state blocks input until the end.
    /// </summary>
    IEnumerator WinPileAnimation(Pile source)
    {
        GameScript.ChangeGameState(GameScript.GameState.animating, true);

        // The slot counts runs still in flight as well as landed ones, so runs that finish during
        // the same deal go to different win piles; pilesFlying drops again only after the cards
        // land.
        Pile pile = winPile[pilesGathered + pilesFlying++];

        bool loop = true;

        // The inner loop moves exactly 13 cards and clears loop on the last one, so the while body
        // runs once.
        while (loop)
        {
            for (int i = 0; i < 13; i++)
            {
                Card card = source.lastCard();

                card.gameobject.transform.position = new Vector3(card.gameobject.transform.position.x, card.gameobject.transform.position.y,
                    card.gameobject.transform.position.z - 3);

                SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);

                yield return MoveCardToPosRoutine(card, pile, GameScript.cardAnimSpeed * 1.5f);

                pile.addCard(card);
                source.removeCard(card, false);

                // Cards 0 to 11 stack on the win pile's position, each 0.1 further toward negative
                // z, and the 13th is placed 2 units toward negative z.
                if( i != 12)
                {
                    card.gameobject.transform.position = new Vector3(pile.gameobject.transform.position.x, pile.gameobject.transform.position.y,
                    pile.gameobject.transform.position.z - 0.1f * i);
                }
                else
                {
                    loop = false;
                    card.gameobject.transform.position = new Vector3(pile.gameobject.transform.position.x, pile.gameobject.transform.position.y,
                    pile.gameobject.transform.position.z - 2f);
                }
            }
        }

        // The source may be empty after losing 13 cards; if not, its new top is revealed and
        // unflagged, matching what RedrawPiles enforces.
        if (source.count() > 0)
        {
            RevealCard(source.lastCard());

            if (source.lastCard().breaksTheChain == true)
            {
                source.lastCard().breaksTheChain = false;
            }
        }

        // PileGathered runs after the flight, so the stamp is the move number current when the
        // cards land.
        SaveCardsState();
        pilesFlying--;
        PileGathered();
        RedrawPiles();
        SoundManager.StopAllSounds();
        StateSaver.SaveGameState();
        GameScript.ChangeGameState(GameScript.GameState.playing, true);
    }

    /// <summary>
    /// Deals the cards of the highest-index active deck pile onto the table piles. The cards glide
    /// and turn toward their piles for up to 2 seconds, then are added for real from pile 9 down to
    /// pile 0 with chain flags updated, and any pile that then shows 13 unbroken cards starts its
    /// own WinPileAnimation. The spent deck pile is deactivated and the deal counts as one move.
    /// </summary>
    IEnumerator DistributeFromDeck()
    {
        GameScript.ChangeGameState(GameScript.GameState.animating, true);

        // get the last deck
        pileDeck pileToWork = null;

        // RedrawPiles deactivates empty deck piles, so the first active one found from the end is
        // the next to deal.
        for(int i = deckPile.Length - 1; i >= 0; i--)
        {
            if (deckPile[i].gameobject.activeInHierarchy)
            {
                pileToWork = deckPile[i];
                break;
            }
        }
        
        pileToWork.gameobject.GetComponent<MeshRenderer>().enabled = false;
        List<Card> cards = pileToWork.getCardList();

        Quaternion rotation = Quaternion.Euler(new Vector3(0, 90, 0));

        bool back = true;
        Vector3 finPos = Vector3.zero;

        Vector3 targetPos = Vector3.zero;

        // The glide ends once the last card is within two large pile offsets of table pile 9's top
        // card, the pile it heads for, or after 2 seconds, whichever comes first.
        float distanceToCheck = Mathf.Abs(tablePile[tablePile.Length-1].deltaCardYpositionBig * 2);

        if ( tablePile[tablePile.Length-1].lastCard() != null )
        {
            finPos = tablePile[tablePile.Length-1].lastCard().gameobject.transform.position; // for timer
        }
        else
        {
            finPos = tablePile[tablePile.Length - 1].gameobject.transform.position; // for timer
        }

        if (cards.Count > 0)
        {
            SoundManager.PlaySound(SoundManager.Sound.DistributeFromDeck, false);

            float startTime = Time.time;
            float maxDiff = 2;
            // animation of cards flipping
            while (Vector3.Distance(finPos, cards[cards.Count-1].gameobject.transform.position) > distanceToCheck && Time.time - startTime < maxDiff)
            {
                // Card i glides toward table pile i, aiming one large offset past its top card, or
                // at the pile itself when empty, and 0.25 toward negative z.
                for (int i = 0; i < cards.Count; i++)
                {
                    if (tablePile[i].lastCard() != null)
                    {
                        targetPos = tablePile[i].lastCard().gameobject.transform.position;
                        targetPos.y += tablePile[i].deltaCardYpositionBig;
                        targetPos.z -= 0.25f;
                    }
                    else
                    {
                        targetPos = tablePile[i].gameobject.transform.position;
                        targetPos.z -= 0.25f;
                    }
                    cards[i].gameobject.transform.position = Vector3.MoveTowards(cards[i].gameobject.transform.position,
                    targetPos, GameScript.cardAnimSpeed * Time.deltaTime);

                    Quaternion q = cards[i].gameobject.transform.rotation;
                    Vector3 angles = q.eulerAngles;
                    //empty the deck when card flipped 90 degrees
                    if (Mathf.Approximately(angles.y, 90))
                    {
                        cards[i].flip();
                        // back is shared by all cards, so once any card reaches 90 degrees and
                        // flips, every card turns back toward the identity rotation; cards that
                        // turn back without reaching 90 are opened later when added.
                        back = false;
                    }
                    //rotate to face to side
                    if (back)
                    {
                        cards[i].gameobject.transform.rotation = Quaternion.RotateTowards(cards[i].gameobject.transform.rotation, rotation, 750 * Time.deltaTime);
                    }
                    //rotate back
                    else
                    {
                        cards[i].gameobject.transform.rotation = Quaternion.RotateTowards(cards[i].gameobject.transform.rotation, Quaternion.identity, 750 * Time.deltaTime);
                    }
                }

                yield return null;
            }
        }

        //restore card rotation
        for (int i = 0; i < cards.Count; i++)
        {
            // Rotations are reset in case the timer stopped the glide mid-turn.
            cards[i].gameobject.transform.rotation = Quaternion.identity;
        }

        //set position and apply needed modifications
        for (int i = tablePile.Length-1; i >= 0; i--)
        {
            try
            {
                // Working from pile 9 down while taking the deck's last card each time gives card
                // i to pile i, the pile it glided toward.
                Card cardToMove = pileToWork.lastCard();

                if (tablePile[i].lastCard() != null)
                {
                    // The pile's current top is flagged when the incoming card differs in suit or
                    // is not exactly one rank lower; otherwise its flag is cleared.
                    if (cardToMove.hasSuit != tablePile[i].lastCard().hasSuit ||
                        tablePile[i].lastCard().hasRang != cardToMove.hasRang + 1)
                    {
                        tablePile[i].lastCard().breaksTheChain = true;
                    }
                    else if (tablePile[i].count() > 0)   // check if there are any hurdles
                    {
                        tablePile[i].lastCard().breaksTheChain = false;
                    }
                }

                tablePile[i].addCard(cardToMove);

                pileToWork.removeCard(cardToMove, false);

                // Every dealt card ends face up, including any that turned back before reaching 90
                // degrees.
                if (cardToMove.isVisible() == false)
                {
                    cardToMove.flip();
                }

                // Each pile is checked as soon as it gets its card, so several runs can start
                // flying during one deal.
                if (CheckOpenCardPileOrder( tablePile[i] ))
                {
                    StartCoroutine(WinPileAnimation(tablePile[i]));
                }
            }
            catch (Exception e)
            {
                // An exception for one pile is logged and the loop goes on to the next pile.
                Debug.LogError("Very strange exception while reseting chains after distribute from deck: " + e.Message);
            }
        }

        // Deactivating the spent pile lets the next tap find the next deck pile; RedrawPiles
        // reactivates it if an undo refills it.
        pileToWork.gameobject.SetActive(false);
        GameScript.instance.MadeMove();
        SaveCardsState();
        StateSaver.SaveGameState();
        GameScript.ChangeGameState(GameScript.GameState.playing, true);
        RedrawPiles();
    }

    /// <summary>
    /// Counts visible cards from the top of the pile down to, but not including, the first visible
    /// card flagged as breaking the chain, and returns true only for exactly 13. Face-down cards
    /// are skipped without ending the count, so a 12-card unbroken run gives false, while 13 cards
    /// sitting on a flagged card give true.
    /// </summary>
    bool CheckOpenCardPileOrder(Pile pileToCheck)
    {
        List<Card> cardsInDeck = pileToCheck.getCardList();
        List<Card> accessCardList = new List<Card>();

        for (int i = cardsInDeck.Count - 1; i >= 0; i--)
        {
            if (cardsInDeck[i].isVisible() == true)
            {
                if (cardsInDeck[i].breaksTheChain == false)
                {
                    accessCardList.Add(cardsInDeck[i]);
                }
                else
                {
                    break;
                }
            }
        }

        if (accessCardList.Count == 13)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Flips only face-down cards, so calling it on an open card leaves it open.
    /// </summary>
    void RevealCard(Card card)
    {
        if (card.isVisible() == true)
        {
            return;
        }

        card.flip();
    }

    /// <summary>
    /// Starts a new deal in place: counters and the move record are reset, deck piles are
    /// reactivated, every pile is cleared, and every card GameObject is destroyed before cards are
    /// generated and dealt again with animation. Unlike InitGame, it does not offer the saved game.
    /// </summary>
    public override void ResetGame()
    {
        pilesGathered = 0;
        pilesGatheredMovesHolder = new int[8];

        for (int i = 0; i < tablePile.Length; i++)
        {
            tablePile[i].Clear();
        }

        for (int i = 0; i < deckPile.Length; i++)
        {
            deckPile[i].gameobject.SetActive(true);
            deckPile[i].Clear();
        }

        for (int i = 0; i < winPile.Length; i++)
        {
            winPile[i].Clear();
        }

        foreach (Card c in GameScript.instance.cardList)
        {
            Destroy(c.gameobject);
        }

        GameScript.instance.cardList.Clear();

        generateCards();
        InitCardStates();

        shuffleCards();
        RedrawPiles();

        distributeCards(true);
    }

    /// <summary>
    /// While playing, redraws when isUpdateNeccessary is set and then checks for a win, which needs
    /// all ten table piles to be empty; on a win the save is deleted.
    /// </summary>
    public override void UpdateGame(GameScript.GameState state)
    {
        switch (state)
        {
            case GameScript.GameState.playing:
                {
                    if( isUpdateNeccessary )
                    {
                        RedrawPiles();
                    }

                    // check for gameEnd
                    for (int i = 0; i < tablePile.Length; i++)
                    {
                        // The first non-empty pile ends the check; reaching the last index means
                        // every earlier pile was empty and so is this one.
                        if( tablePile[i].count() > 0)
                        {
                            break;
                        }
                        else if( i == tablePile.Length - 1)
                        {
                            GameScript.ChangeGameState(GameScript.GameState.gamewon, false);
                            StateSaver.DeleteSave();
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Keeps pilesGathered in step with undo and redo using the stamped move numbers. For a run
    /// gathered at move 12, undo counts it off when the move counter reads 11, and redo counts it
    /// back when the counter reads 12. Empty slots, holding 0, are skipped.
    /// </summary>
    public override void ProceedAcrossMoves(bool undo)
    {
        for (int i = 0; i < pilesGatheredMovesHolder.Length; i++)
        {
            if( pilesGatheredMovesHolder[i] == 0)
            {
                continue;
            }
            if ( undo == true && GameScript.moveNumber == pilesGatheredMovesHolder[i] - 1)
            {
                pilesGathered--;
            }
            else if ( undo == false && GameScript.moveNumber == pilesGatheredMovesHolder[i])
            {
                pilesGathered++;
            }
        }

        base.ProceedAcrossMoves(undo);
    }

    /// <summary>
    /// Builds a text summary of the gathered count and, for each used slot, the move number stamped
    /// in it.
    /// </summary>
    public override string GetInfo()
    {
        string str = "piles gathered: " + pilesGathered + "\n";

        for (int i = 0; i < pilesGatheredMovesHolder.Length; i++)
        {
            if (pilesGatheredMovesHolder[i] == 0)
            {
                continue;
            }
            str += i + " pile was gathered at move " + pilesGatheredMovesHolder[i] + "\n";
        }

        return str;
    }
}
