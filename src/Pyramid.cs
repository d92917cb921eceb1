/*
 * Runs a Pyramid solitaire round: 28 face-up cards are dealt into a seven-row triangle, and the
 * other 24 stay in a deck that can be drawn onto a waste pile. The player clears cards whose ranks
 * sum to 13, or a King alone, into a trash pile. CalculatePositions must run before InitGame,
 * because InitGame places the piles at the positions it computes and then builds, shuffles and
 * deals the cards in a coroutine. Clicks reach OnEvent, which keeps a two-card selection in
 * firstCard and secondCard. Changes that need a redraw set isUpdateNeccessary, and UpdateGame
 * checks it each frame while playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pyramid : BaseGame
{
    #region Variables

    #region SampleVariables  
    ////Here we store our piles  
    public float totalTime = 0;

    private pileDeck deckPile;
    private pileWaste wastePile;
    private pileTable tablePile;
    private pileSuit trashPile;

    //Here we store our areas  
    private Vector3 deckPilePosition;
    private Vector3 wastePilePosition;
    private Vector3 trashPilePosition;
    
    /// <summary>
    /// Seven rows, where row i holds i + 1 slots. The deal writes each slot's final z back here, so
    /// RedrawPiles can later reuse the same depth.
    /// </summary>
    Vector3[][] tablePileCardsPositions;
    /// <summary>
    /// Table cards in deal order, index 0 being the apex. RedrawPiles maps each index back to a row
    /// and slot, so cards keep their places even after others are removed.
    /// </summary>
    Card[] initTableCards;

    /// <summary>
    /// The pending pair selection; a card held here is tinted yellow until ReleaseBothCards resets
    /// it.
    /// </summary>
    Card firstCard;
    Card secondCard;
    int draws = 0;
    /// <summary>
    /// Set while the animated draw runs, so further animated draws are ignored until it ends.
    /// </summary>
    bool drawingCard = false;

    #endregion

    #endregion

    #region SampleMethods  
    ////Here we claculate our areas  
    public override void CalculatePositions(DeviceOrientation orientation, bool start = false)
    {
        // The width sum below assumes the visible world area straddles x = 0. For example, if x
        // spans -5 to 5, the width is 10, the piles sit at -3.5 and 3.5, and the card size becomes
        // 0.7 by 1.05.
        Vector3 screenDownLeftCorner = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
        Vector3 screenUpRightCorner = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        float Z = -0.01f;

        float screenWidth = Mathf.Abs(screenDownLeftCorner.x) + Mathf.Abs(screenUpRightCorner.x);

        float pileInitPointX = screenDownLeftCorner.x + screenWidth * 0.15f;
        float pileDeckPointX = screenUpRightCorner.x - screenWidth * 0.15f;
        float realScreenWidth = Mathf.Abs(pileInitPointX) + Mathf.Abs(pileDeckPointX);

        float cardWidth = realScreenWidth / 10;

        Card.cardSize = new Vector3(cardWidth, cardWidth * 1.5f, 1);

        deckPilePosition = new Vector3(pileDeckPointX, screenUpRightCorner.y - (screenUpRightCorner.y - screenDownLeftCorner.y) * 0.175f, Z);
        // Subtracting initDeltaYBig times -1 adds it, so the waste pile sits one card width left
        // of the deck plus that gap.
        wastePilePosition = new Vector3(deckPilePosition.x - Card.cardSize.x - GameScript.initDeltaYBig * -1, deckPilePosition.y, Z);
        trashPilePosition = new Vector3(10, 10, 10);
        // This x is the horizontal middle of the screen, and the apex row is placed half a card
        // height below the deck.
        Vector3 tablePilePositionLeftUp = new Vector3(screenUpRightCorner.x - (screenUpRightCorner.x - screenDownLeftCorner.x) * 0.5f, deckPilePosition.y - Card.cardSize.y * 0.5f, Z);

        tablePileCardsPositions = new Vector3[7][];
        for (int i = 0; i < 7; i++)
        {
            tablePileCardsPositions[i] = new Vector3[i + 1];
            for (int j = 0; j < i + 1; j++)
            {
                // Each row is centred by shifting it left by half a card per row index. Row 2, for
                // example, gets x = centre - w, centre, centre + w. Rows step down by 0.45 of a
                // card height, so they overlap.
                tablePileCardsPositions[i][j] = new Vector3(tablePilePositionLeftUp.x + (Card.cardSize.x * j) - (Card.cardSize.x * 0.5f) * i, tablePilePositionLeftUp.y - (Card.cardSize.y * 0.45f) * i, Z);
            }
        }
    }

    public override Pile getPile(GameObject hitGameobject)
    {
        // The clicked object is matched to a pile by comparing names; anything else returns null.
        if (hitGameobject.name == tablePile.getPileName())
        {
            return tablePile;
        }
        if (hitGameobject.name == wastePile.getPileName())
        {
            return wastePile;
        }
        if (hitGameobject.name == deckPile.getPileName())
        {
            return deckPile;
        }
        if (hitGameobject.name == trashPile.getPileName())
        {
            return trashPile;
        }
        return null;
    }

    public override void InitGame()
    {
        deckPile = new pileDeck(deckPilePosition, "PileDeck");
        wastePile = new pileWaste(wastePilePosition, "WastePile");
        // The table pile is anchored at the apex slot, so this throws if CalculatePositions has
        // not filled the slots yet.
        tablePile = new pileTable(tablePileCardsPositions[0][0], "TablePile");
        trashPile = new pileSuit(trashPilePosition, "TrashPile");
        GameScript.instance.timeText.gameObject.SetActive(true);
        GameScript.instance.pauseButton.SetActive(true);
        GameInitSequence();
    }
    private void GameInitSequence()
    {
        totalTime = 0;
        generateCards();
        // Card states are initialised after the deck is built and before shuffling and dealing.
        InitCardStates();
        shuffleCards();
        distributeCards();
    }

    private void generateCards()
    {
        // Four suits times ranks 1 to 13 give 52 cards, all added both to the global card list and
        // to the deck.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j < 14; j++)
            {
                Card card = new Card((Card.Suit)i, (Card.Rang)j, GameScript.instance, deckPilePosition);
                GameScript.instance.cardList.Add(card);
                deckPile.addCard(card);
            }
        }
    }
    public void shuffleCards()
    {
        deckPile.shuffle();
    }

    /// <summary>
    /// Redraws every pile, then snaps each table card still in the table pile back to its stored
    /// slot. It then clears the redraw flag.
    /// </summary>
    private void RedrawPiles()
    {
        deckPile.drawDeck();
        wastePile.drawDeck();
        trashPile.drawDeck();
        tablePile.drawDeck();

        int a = 0;
        int b = 0;
        for (int i = 0; i < initTableCards.Length; i++)
        {
            // These indices are the first index of rows 1 to 6, where a new row starts, so b
            // advances and a restarts. Index 3, for example, is row 2, slot 0.
            if (i == 1 || i == 3 || i == 6 || i == 10 || i == 15 || i == 21 || i == 28)
            {
                b++;
                a = 0;
            }

            if (initTableCards[i].getPile() != tablePile)
            {
                // A removed card still uses up its slot index, so a must advance anyway or later
                // cards would shift left.
                a++;
                continue;
            }
            else
            {
                initTableCards[i].gameobject.transform.position = tablePileCardsPositions[b][a];
                a++;
            }
        }
        // Runs after positions are restored, so the table pile can update its cards against the
        // final layout.
        tablePile.CheckCards();

        isUpdateNeccessary = false;
    }

    private void distributeCards()
    {
        StartCoroutine(distributeCardsRoutine());
    }

    /// <summary>
    /// Deals one card per iteration until 24 cards remain in the deck, which is 52 minus 28. The
    /// same row-boundary rule as RedrawPiles picks the slot. The state stays animating until the
    /// deal finishes, so OnEvent and UpdateGame ignore the game meanwhile.
    /// </summary>
    IEnumerator distributeCardsRoutine()
    {
        SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);
        GameScript.ChangeGameState(GameScript.GameState.animating);
        int a = 0;
        int b = 0;
        initTableCards = new Card[28];

        while (tablePile.count() <= 28)
        {
            if (deckPile.count() == 24)
                break;

            if (tablePile.count() == 1 || tablePile.count() == 3 || tablePile.count() == 6 || tablePile.count() == 10 || tablePile.count() == 15 || tablePile.count() == 21 || tablePile.count() == 28)
            {
                b++;
                a = 0;
            }

            Card card = deckPile.getCard();
            // The card is recorded under the table count from before it is added, so its index
            // matches the deal order used by RedrawPiles.
            initTableCards[tablePile.count()] = card;
            if (card.isVisible() == false)
            {
                card.flip();
            }

            Vector3 destination = tablePileCardsPositions[b][a];
            // The card is lifted 5 units along -z for the flight, so it passes in front of the
            // other cards.
            card.gameobject.transform.position = new Vector3(card.gameobject.transform.position.x, card.gameobject.transform.position.y, card.gameobject.transform.position.z - 5f);
            
            if (tablePile.count() == 0)
            {
                // Each later card gets a smaller z than the one before, so lower rows stack over
                // the rows above. For example, counts 1 and 2 give offsets of -0.015 and -0.03.
                destination.z = tablePile.gameobject.transform.position.z - 0.01f;
            }
            else
            {
                destination.z = tablePile.gameobject.transform.position.z - 0.015f * tablePile.count();
            }

            // The card is moved by the base class routine, then snapped to the exact destination.
            yield return MoveCardToPosRoutine(card, tablePile, -1);

            card.gameobject.transform.position = destination;
            tablePileCardsPositions[b][a] = destination;

            tablePile.addCard(card);

            // Only the first six rows, the first 21 cards, are marked as chain breakers; the seven
            // bottom-row cards start playable.
            if (b < 6)
            {
                card.breaksTheChain = true;
            }

            a++;
        }

        SoundManager.StopAllSounds();
        RedrawPiles();

        SaveCardsState();
        StateSaver.SaveGameState();
        GameScript.ChangeGameState(GameScript.GameState.playing);
    }

    /// <summary>
    /// Only mouse-up events count, and only while playing. A face-up, playable card either clears
    /// itself as a King or joins the pair selection. A face-down card, such as a deck card, cancels
    /// the selection and draws one card with animation.
    /// </summary>
    public override void OnEvent(EventType type, DragCard dragCard)
    {
        switch (type)
        {
            case EventType.OnMouseUp:
                {
                    if (GameScript.gameState != GameScript.GameState.playing)
                        return;

                    bool madeMove = false;
                    Card card = dragCard.getCard();
                    if (card.isVisible())
                    {                        
                        // Chain-breaking cards are ignored without touching the selection.
                        if(card.breaksTheChain == false)
                        {
                            SoundManager.PlaySound(SoundManager.Sound.CardDown);
                            if (card.hasRang == Card.Rang.King)
                            {
                                card.getPile().removeCard(card,false);
                                trashPile.addCard(card);
                                ReleaseBothCards();
                                madeMove = true;
                            }
                            else if(firstCard == null)
                            {
                                firstCard = card;
                                firstCard.gameobject.GetComponent<Renderer>().material.color = Color.yellow;
                            }
                            else
                            {
                                // Clicking the already selected card again sets both slots to the
                                // same card. Twice any rank is even and never 13, so the pair is
                                // simply released.
                                secondCard = card;
                                secondCard.gameobject.GetComponent<Renderer>().material.color = Color.yellow;
                                // Ranks are compared by their enum values 1 to 13 from
                                // generateCards, so 5 and 8, or 1 and 12, form a pair.
                                if ((int)firstCard.hasRang + (int)secondCard.hasRang == 13)
                                {
                                    firstCard.getPile().removeCard(firstCard, false);
                                    secondCard.getPile().removeCard(secondCard, false);
                                    trashPile.addCard(firstCard);
                                    trashPile.addCard(secondCard);
                                    madeMove = true;
                                }
                                // The selection is released whether or not the pair matched.
                                ReleaseBothCards();
                            }
                        }
                    }
                    else
                    {
                        ReleaseBothCards();
                        drawCard(1, true);
                    }

                    // Redraws on every click, since the selection colour or the table may have
                    // changed.
                    RedrawPiles();

                    if (madeMove)
                    {
                        GameScript.instance.MadeMove();
                        SaveCardsState();
                        StateSaver.SaveGameState();
                    }
                    // The game is won when the table is empty; the deck and waste pile may still
                    // hold cards.
                    if (tablePile.count() == 0)
                    {
                        GameScript.ChangeGameState(GameScript.GameState.gamewon);
                    }

                    break;
                }
        }

    }
    private void ReleaseBothCards()
    {
        if(firstCard != null)
        {
            firstCard.gameobject.GetComponent<Renderer>().material.color = Color.white;
            firstCard = null;
        }
        if (secondCard != null)
        {
            secondCard.gameobject.GetComponent<Renderer>().material.color = Color.white;
            secondCard = null;
        }
    }

    public override void ResetGame()
    {
        // Stopping the coroutines can leave an animated draw half done, so drawingCard is cleared
        // here or later draws would stay blocked.
        StopAllCoroutines();
        drawingCard = false;
        deckPile.Clear();
        wastePile.Clear();
        tablePile.Clear();
        trashPile.Clear();
        firstCard = null;
        secondCard = null;

        foreach (Card card in GameScript.instance.cardList)
        {
            // Card objects are destroyed before the list is cleared, and GameInitSequence then
            // builds a fresh set of 52.
            Destroy(card.gameobject);
        }
        GameScript.instance.cardList.Clear();

        GameInitSequence();
    }

    public override void ProceedAcrossMoves(bool undo)
    {
        // The selection is dropped before undo or redo, so no highlight or stale reference
        // survives the restored state.
        ReleaseBothCards();
        base.ProceedAcrossMoves(undo);
    }

    public override void turnDeck(params int[] args)
    {
        ReleaseBothCards();
        // Each waste card is flipped face down as it returns to the deck. The return is recorded
        // and saved as a move.
        while (wastePile.count() > 0)
        {
            Card card = wastePile.getCard();
            card.flip();
            deckPile.addCard(card);
        }

        GameScript.instance.MadeMove();
        SaveCardsState();
        StateSaver.SaveGameState();
        isUpdateNeccessary = true;
    }

    /// <summary>
    /// The animated path ignores the call while a draw animation is already running. The instant
    /// path skips empty-deck draws and flips each drawn card face up once it is on the waste pile.
    /// </summary>
    public void drawCard(int _cardsToDraw, bool animation = false)
    {
        if (animation)
        {
            if (!drawingCard)
            {
                StartCoroutine(CardMoveWithAnimation(_cardsToDraw, animation));
            }
        }
        else
        {
            for (int i = 0; i < _cardsToDraw; i++)
            {
                Card card = deckPile.getCard();
                if (card != null)
                {
                    wastePile.addCard(card);
                    wastePile.lastCard().flip();
                }
            }
            isUpdateNeccessary = true;
        }
    }

    /// <summary>
    /// The speed is 1.5 times the starting distance per second, so each flight takes about
    /// two-thirds of a second whatever its length. The card first turns toward 90 degrees on y at
    /// 250 degrees per second, about 0.36 s. Once edge-on it flips and turns back to identity, so
    /// the face change is hidden.
    /// </summary>
    IEnumerator CardMoveWithAnimation(int _cardsToDraw, bool noAnim = false)
    {
        drawingCard = true;

        for (int i = 0; i < _cardsToDraw; i++)
        {
            Card card = deckPile.getCard();
            bool back = true;
            if (card != null)
            {
                SoundManager.PlaySound(SoundManager.Sound.CardUp);
                card.gameobject.transform.rotation = Quaternion.identity;
                Quaternion rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));

                Vector3 targetPos = wastePile.gameobject.transform.position;

                // Depth falls by 0.1 for each card already on the waste pile and for each card
                // drawn earlier in this call, so new cards land in front.
                targetPos.z = card.gameobject.transform.position.z - ((0.1f * wastePile.count()) + (0.1f * i));

                float step = (Vector3.Distance(card.gameobject.transform.position, targetPos) * 1.5f);
                
                while (Vector3.Distance(card.gameobject.transform.position, targetPos) >= 0.1f)
                {
                    card.gameobject.transform.position = Vector3.MoveTowards(card.gameobject.transform.position, targetPos, step * Time.deltaTime);
                    if (Mathf.Approximately(card.gameobject.transform.rotation.eulerAngles.y, 90))
                    {
                        card.flip();
                        back = false;
                    }
                    if (back == true)
                    {
                        card.gameobject.transform.rotation = Quaternion.RotateTowards(card.gameobject.transform.rotation, rotation, 250 * Time.deltaTime);
                    }
                    else
                    {
                        card.gameobject.transform.rotation = Quaternion.RotateTowards(card.gameobject.transform.rotation, Quaternion.identity, 250 * Time.deltaTime);
                    }
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForEndOfFrame();
                card.gameobject.transform.rotation = Quaternion.identity;
                wastePile.addCard(card);
                wastePile.drawDeck();
            }
        }

        // The finishing steps run even when the deck was empty and no card moved.
        SoundManager.PlaySound(SoundManager.Sound.CardDown);
        isUpdateNeccessary = true;
        drawingCard = false;

        GameScript.instance.MadeMove();
        SaveCardsState();
        StateSaver.SaveGameState();

        yield return new WaitForEndOfFrame();
    }

    public override void UpdateGame(GameScript.GameState state)
    {
        switch (state)
        {
            case GameScript.GameState.playing:
                {
                    // Time and redraws advance only in the playing state; a flagged redraw runs
                    // here once per frame at most, and RedrawPiles clears the flag.
                    totalTime += Time.deltaTime;
                    GameScript.instance.UpdateTimeText(totalTime);

                    if (isUpdateNeccessary == true)
                    {
                        RedrawPiles();
                    }
                    break;
                }
        }
    }
    #endregion
}
