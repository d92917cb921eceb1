/*
 * Runs a FreeCell solitaire game on top of BaseGame. CalculatePositions derives card size and pile
 * spots from the camera view, and InitGame builds the piles on those spots. It then fills a deck
 * with 52 cards, shuffles it and deals it onto eight table columns in a coroutine. Mouse events
 * lift a run of cards into a drag pile and drop it on a table column, a free cell (wastePile) or a
 * foundation (suitPile); rejected cards go back to their source. Each card's breaksTheChain flag
 * decides how far a lift reaches and when the automatic finish may start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FreeCell : BaseGame
{
    /// <summary>
    /// Seconds of play; it grows in UpdateGame only while the state is playing and is reset to zero
    /// by GameInitSequence.
    /// </summary>
    public float totalTime;
    private pileDeck deckPile;
    private Vector3 deckPilePosition;
    /// <summary>
    /// The column count also sets card width and column spacing in CalculatePositions.
    /// </summary>
    private pileTable[] tablePile = new pileTable[8];
    private pileSuit[] suitPile = new pileSuit[4];
    /// <summary>
    /// The four free cells; the number of empty ones limits how many cards a single drop onto a
    /// column may carry.
    /// </summary>
    private pileWaste[] wastePile = new pileWaste[4];
    private Vector3[] tablePilePositions = new Vector3[8];
    private Vector3[] suitPilePositions = new Vector3[4];
    private Vector3[] wastePilePositions = new Vector3[4];

    #region virtual methods
    public override void CalculatePositions(DeviceOrientation orientation, bool start = false)
    {
        // Both corners are mapped into world space, so every size below is in world units, not
        // pixels.
        Vector3 screenBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f));
        Vector3 screenTopRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        float zOffset = -0.01f;
        // This is the visible width only when the view straddles x = 0, with the left edge
        // negative and the right edge positive.
        float width = Mathf.Abs(screenBottomLeft.x) + Mathf.Abs(screenTopRight.x);
        float leftMargin = screenBottomLeft.x + width * 0.15f;
        float rightMargin = screenTopRight.x - width * 0.15f;
        float wid = Mathf.Abs(leftMargin) + Mathf.Abs(rightMargin);
        // Eight columns give nine slots, so a card is a ninth of the space between the margins.
        // Example: corners at x = -5 and 5 give margins -3.5 and 3.5, wid = 7, cards 0.78 wide and
        // 1.17 tall.
        float newWidth = wid / (tablePile.Length + 1);
        Card.cardSize = new Vector3(newWidth, newWidth * 1.5f, 1f);

        float upperY = screenTopRight.y - (screenTopRight.y - screenBottomLeft.y) * 0.175f;

        // Column pitch spreads eight spots over seven gaps; in the example w = 1, so foundations
        // sit at x = 3.5 to 0.5 and free cells at -0.5 to -3.5.
        float w = wid / (tablePile.Length - 1);
        for (int i = 0; i < suitPilePositions.Length; i++)
        {
            suitPilePositions[i] = new Vector3(rightMargin - w * i, upperY, zOffset);
        }
        for (int i = 0; i < wastePilePositions.Length; i++)
        {
            wastePilePositions[i] = new Vector3(rightMargin - w * (i + 4), upperY, zOffset);
        }
        float y = suitPilePositions[0].y - Card.cardSize.y - GameScript.initDeltaYBig * -0.75f;
        for (int i = 0; i < tablePilePositions.Length; i++)
        {
            // The index is reversed so that table column 0 ends up leftmost (x = -3.5 in the
            // example) and column 7 rightmost.
            tablePilePositions[tablePilePositions.Length - i-1] = new Vector3(rightMargin - w * i, y, zOffset);
        }
        // The deck sits one unit left of the visible left edge, halfway up the screen, so cards
        // fly in from the side when dealt.
        deckPilePosition = new Vector3(screenBottomLeft.x - 1, screenBottomLeft.y + (screenTopRight.y - screenBottomLeft.y) * 0.5f, zOffset);
    }

    /// <summary>
    /// Hits are matched by GameObject name against table, free-cell, suit and deck piles in that
    /// order; the first match wins, and null means the object is no pile.
    /// </summary>
    public override Pile getPile(GameObject hitGameobject)
    {
        for (int i = 0; i < tablePile.Length; i++)
        {
            if (hitGameobject.name == tablePile[i].getPileName())
            {
                return tablePile[i];
            }
        }
        for (int i = 0; i < wastePile.Length; i++)
        {
            if (hitGameobject.name == wastePile[i].getPileName())
            {
                return wastePile[i];
            }
        }
        for (int i = 0; i < suitPile.Length; i++)
        {
            if (hitGameobject.name == suitPile[i].getPileName())
            {
                return suitPile[i];
            }
        }
        if (hitGameobject.name == deckPile.getPileName())
            return deckPile;
        return null;
    }

    /// <summary>
    /// Each pile is placed from the position arrays filled by CalculatePositions, and its name here
    /// is what getPile and ContainsPile compare against.
    /// </summary>
    public override void InitGame()
    {
        for (int i = 0; i < tablePile.Length; i++)
        {
            tablePile[i] = new pileTable(tablePilePositions[i], "TablePile" + (i + 1));
        }
        for (int i = 0; i < suitPile.Length; i++)
        {
            suitPile[i] = new pileSuit(suitPilePositions[i], "SuitPile" + (i + 1), string.Empty, i);
        }
        for (int i = 0; i < wastePile.Length; i++)
        {
            wastePile[i] = new pileWaste(wastePilePositions[i], "WastePile" + (i + 1));
        }
        deckPile = new pileDeck(deckPilePosition, "DeckPile");
        GameScript.instance.timeText.gameObject.SetActive(true);
        GameScript.instance.pauseButton.SetActive(true);
        GameInitSequence();
    }

    /// <summary>
    /// Cards must exist in the deck before their states are set and the deck is shuffled. Dealing
    /// runs as a coroutine, so this returns before the deal ends.
    /// </summary>
    private void GameInitSequence()
    {
        totalTime = 0f;
        generateCards();
        InitCardStates();
        shuffleCards();
        RedrawPiles();
        distributeCards();
    }

    private void distributeCards()
    {
        StartCoroutine(distributeCardsRoutine());
    }

    /// <summary>
    /// Deals one card per column per pass until the deck is empty. 52 cards over 8 columns give
    /// columns 0 to 3 seven cards and columns 4 to 7 six.
    /// </summary>
    private IEnumerator distributeCardsRoutine()
    {
        SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);
        while (deckPile.count() > 0)
        {
            for (int i = 0; i < tablePile.Length; i++)
            {
                // The last pass has only four cards, so the loop stops partway through the
                // columns.
                if (deckPile.count() == 0)
                    break;
                Card card = deckPile.getCard();
                if (!card.isVisible())
                    card.flip();

                Vector3 destination = tablePile[i].gameobject.transform.position;
                // Pulling the card five units toward the camera keeps it drawn above the other
                // cards while it travels.
                card.gameobject.transform.position = new Vector3(card.gameobject.transform.position.x, card.gameobject.transform.position.y, card.gameobject.transform.position.z - 5f);

                // An empty column gets its card at a small fixed depth; later cards step by
                // initDeltaYBig in y and 0.15 nearer in z per card already there, so they fan out
                // and stack.
                if (tablePile[i].count() == 0)
                    destination.z -= 0.1f;
                else
                {
                    destination.y += GameScript.initDeltaYBig * tablePile[i].count();
                    destination.z -= 0.15f * tablePile[i].count();
                }
                yield return MoveCardToPosRoutine(card, tablePile[i]);
                card.gameobject.transform.position = destination;

                // While more than 43 cards remain, the first row is being dealt and the column is
                // still empty, so there is no card beneath to compare. From then on, the card
                // below is flagged false when the new card is one rank lower and of the other
                // colour, e.g. a red 7 on a black 8.
                if (deckPile.count() > 43)
                    card.breaksTheChain = false;
                else if (tablePile[i].lastCard().isRed() != card.isRed() && tablePile[i].lastCard().hasRang == card.hasRang+1)
                    tablePile[i].lastCard().breaksTheChain = false;
                else
                    tablePile[i].lastCard().breaksTheChain = true;

                tablePile[i].addCard(card);
            }
        }
        // Input is accepted only once the state becomes playing, after the dealt layout has been
        // saved.
        deckPile.gameobject.SetActive(false);
        SoundManager.StopAllSounds();
        RedrawPiles();
        SaveCardsState();
        StateSaver.SaveGameState();
        GameScript.ChangeGameState(GameScript.GameState.playing);
    }

    /// <summary>
    /// Four suits times ranks 1 to 13 make 52 cards. Each card goes into both the shared cardList,
    /// which reset and auto-finish walk, and the deck.
    /// </summary>
    private void generateCards()
    {
        deckPile.gameobject.SetActive(true);
        for (int suit = 0; suit < 4; suit++)
        {
            for (int rang = 1; rang < 14; rang++)
            {
                Card newCard = new Card(suit, rang, GameScript.instance, deckPilePosition);
                GameScript.instance.cardList.Add(newCard);
                deckPile.addCard(newCard);
            }
        }
    }

    public void shuffleCards()
    {
        deckPile.shuffle();
    }

    /// <summary>
    /// Clearing isUpdateNeccessary stops UpdateGame from redrawing again until something sets it.
    /// </summary>
    private void RedrawPiles()
    {
        deckPile.drawDeck();
        for (int i = 0; i < tablePile.Length; i++)
        {
            tablePile[i].drawDeck();
        }
        for (int i = 0; i < suitPile.Length; i++)
        {
            suitPile[i].drawDeck();
        }
        for (int i = 0; i < wastePile.Length; i++)
        {
            wastePile[i].drawDeck();
        }
        isUpdateNeccessary = false;
    }

    /// <summary>
    /// Only a mouse-down moves cards into the drag pile. The drag then moves that pile, and the
    /// mouse-up places its cards or sends them back.
    /// </summary>
    public override void OnEvent(EventType type, DragCard dragCard)
    {
        // Input is ignored while dealing or auto-finishing (state not playing) and while a message
        // box is open.
        if (GameScript.gameState != GameScript.GameState.playing || MessageBoxBehaviour.Instance.IsOpened())
            return;
        switch (type)
        {
            case EventType.OnMouseDown:
            {
                Pile pile = dragCard.getCard().getPile();
                // Only table columns and free cells can be lifted from; presses on other piles
                // leave the drag pile empty, and the rest of this case is skipped.
                if (ContainsPile(tablePile, pile) || ContainsPile(wastePile, pile))
                {
                    Card upperCard = dragCard.cardScript;
                    List<Card> sorted = pile.getCardList();
                    // Walks down from the top card. Each visible, unflagged card extends the lift,
                    // face-down cards are passed over, and the first flagged visible card ends the
                    // scan.
                    for(int i = sorted.Count-1; i>=0; i--)
                    {
                        if (sorted[i].isVisible())
                        {
                            if (!sorted[i].breaksTheChain)
                                upperCard = sorted[i];
                            else
                                break;
                        }
                    }
                    // When the pressed card is white and ranks below the scan result, the lift
                    // starts at the pressed card instead. Example: in a run 9-8-7, pressing the 8
                    // lifts only 8 and 7.
                    if (dragCard.cardScript.gameobject.GetComponent<MeshRenderer>().material.color == Color.white && dragCard.cardScript.hasRang < upperCard.hasRang)
                        upperCard = dragCard.cardScript;
                    dragCard.dragPile.setSourcePile(pile);
                    // The source is remembered so that rejected cards can be put back on it in
                    // their original order.
                    dragCard.dragPile.addCards(pile.removeToEnd(upperCard));
                }

                if (dragCard.dragPile.count() > 0)
                {
                    if (dragCard.cardScript.getPile().GetType() != typeof(pileDeck))
                        SoundManager.PlaySound(SoundManager.Sound.CardUp);
                    // origPos keeps the pre-drag spot, and screenPoint's depth is reused on every
                    // drag step to turn the mouse position back into world space.
                    Vector3 orig = dragCard.transform.position;
                    dragCard.origPos = orig;
                    orig.z = -0.5f;
                    dragCard.transform.position = orig;
                    dragCard.screenPoint = Camera.main.WorldToScreenPoint(dragCard.transform.position);
                }
                break;
            }

            case EventType.OnMouseDrag:
                Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragCard.screenPoint.z);
                Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint);
                Vector3 newPos = curPosition;
                // The dragged cards are held at z = -5, well in front of the table, while they
                // follow the pointer.
                newPos.z = -5f;
                if (dragCard.dragPile.count() > 0)
                {
                    dragCard.dragPile.gameobject.transform.position = newPos;
                    dragCard.dragPile.drawDeck();
                }
                // This ray is stored for OnMouseUp, which casts it to find the drop target.
                dragCard.vRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                Vector3 from = dragCard.vRay.origin;
                from.z = -0.3f;
                dragCard.vRay.origin = from;
                break;

            case EventType.OnMouseUp:
                if (dragCard.cardScript.getPile().GetType() != typeof(pileDeck) && dragCard.dragPile.count() > 0)
                    SoundManager.PlaySound(SoundManager.Sound.CardDown);
                // Collects the cards touched by an accepted move. A non-empty list is the only
                // sign that a move happened, and that gates counting and saving below.
                List<Card> chainCards = new List<Card>();
                RaycastHit hit;
                // When nothing is hit within 5 units, no branch runs, and the cards return to
                // their source further down.
                if (Physics.Raycast(dragCard.vRay, out hit, 5.0f))
                {
                    Pile pile;
                    Card card;
                    GameScript.instance.getTargetPile(hit.collider.gameObject, out pile, out card);
                    // A hit on a card is resolved to the pile holding that card.
                    if (card != null)
                        pile = card.getPile();

                    if (ContainsPile(tablePile, pile))
                    {
                        if (dragCard.dragPile.count() > 0)
                        {
                            // Caps a multi-card drop onto another column at free cells + 1.
                            // Example: with 2 empty free cells, a 4-card run is refused and put
                            // back. Empty table columns are not counted.
                            if(dragCard.dragPile.count() > 1 && dragCard.dragPile.count() > GetFreeCells() + 1 && pile != dragCard.dragPile.getSourcePile())
                            {
                                ToolTipBehaviour.Show("you can move only " + (GetFreeCells() + 1 + " cards with " + GetFreeCells() + " free cells."), 3f);
                                if (dragCard.dragPile.count() > 0)
                                {
                                    dragCard.dragPile.getSourcePile().addCards(dragCard.dragPile.getCardList());
                                    dragCard.dragPile.removeCards();
                                    dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0f);
                                }
                                RedrawPiles();
                                return;
                            }
                            // An empty column takes a run of any length and rank.
                            if (pile.count() == 0 && pile != dragCard.dragPile.getSourcePile())
                            {
                                if (dragCard.dragPile.getSourcePile().count() > 0)
                                {
                                    // The newly exposed top card of the source is unflagged, so it
                                    // no longer ends the lift scan or blocks the automatic finish.
                                    dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                    chainCards.Add(dragCard.dragPile.getSourcePile().lastCard());
                                }
                                pile.addCards(dragCard.dragPile.getCardList());
                                foreach (Card c in dragCard.dragPile.getCardList())
                                {
                                    chainCards.Add(c);
                                }
                                dragCard.dragPile.removeCards();
                                dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0f);
                            }
                            else if (pile.count() > 0 && pile != dragCard.dragPile.getSourcePile() && pile.lastCard().hasRang == dragCard.dragPile.firstCard().hasRang + 1 && pile.lastCard().isRed() != dragCard.dragPile.firstCard().isRed())
                            {
                                // Reached when the target's top card is one rank above the run's
                                // first card and of the other colour, e.g. a red 9 run onto a
                                // black 10.
                                if (dragCard.dragPile.getSourcePile().count() > 0)
                                {
                                    dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                    chainCards.Add(dragCard.dragPile.getSourcePile().lastCard());
                                }
                                pile.addCards(dragCard.dragPile.getCardList());
                                foreach (Card c in dragCard.dragPile.getCardList())
                                {
                                    chainCards.Add(c);
                                }
                                dragCard.dragPile.removeCards();
                                dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0f);
                            }
                        }
                        
                        // After a placed drop, a face-down top card on the target is turned up and
                        // counted as part of the move.
                        if(dragCard.dragPile.count() == 0 && pile.lastCard() != null && !pile.lastCard().isVisible())
                        {
                            pile.lastCard().flip();
                            chainCards.Add(pile.lastCard());
                        }
                    }

                    else if (ContainsPile(wastePile, pile))
                    {
                        // A free cell takes exactly one card, only when it is empty and is not the
                        // card's own source.
                        if(dragCard.dragPile.sourcePile != pile && dragCard.dragPile.count() == 1 && pile.count() == 0)
                        {
                            if (dragCard.dragPile.getSourcePile().count() > 0)
                            {
                                dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                chainCards.Add(dragCard.dragPile.getSourcePile().lastCard());
                            }
                            foreach (Card c in dragCard.dragPile.getCardList())
                            {
                                chainCards.Add(c);
                            }
                            pile.addCards(dragCard.dragPile.getCardList());
                            dragCard.dragPile.removeCards();
                            dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0f);
                        }
                    }

                    else if (ContainsPile(suitPile, pile) && dragCard.dragPile.count() == 1)
                    {
                        // Foundations take single cards only, and an empty one accepts nothing but
                        // an Ace.
                        if (pile.count() == 0 && dragCard.dragPile.firstCard().hasRang == Card.Rang.Ace)
                        {
                            if (dragCard.dragPile.getSourcePile().count() > 0)
                            {
                                dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                chainCards.Add(dragCard.dragPile.getSourcePile().lastCard());
                            }
                            pile.addCard(dragCard.dragPile.getTopCard());
                            chainCards.Add(dragCard.dragPile.getSourcePile().lastCard());
                            dragCard.dragPile.removeCards();
                            dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0f);
                        }
                        else if (pile.count() > 0 && pile.lastCard().hasRang == dragCard.dragPile.firstCard().hasRang - 1 && pile.firstCard().hasSuit == dragCard.dragPile.firstCard().hasSuit)
                        {
                            // Reached when the card is one rank above the foundation's top card
                            // and shares the suit of its bottom card, e.g. 5 of hearts onto 4 of
                            // hearts.
                            if (dragCard.dragPile.getSourcePile().count() > 0)
                            {
                                dragCard.dragPile.getSourcePile().lastCard().breaksTheChain = false;
                                chainCards.Add(dragCard.dragPile.getSourcePile().lastCard());
                            }
                            pile.addCard(dragCard.dragPile.getTopCard());
                            chainCards.Add(pile.lastCard());
                            dragCard.dragPile.removeCards();
                            dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -3f, 0f);
                        }
                    }
                }
                // Cards still in the drag pile here were rejected or dropped on nothing; they
                // return to their source pile and the drag pile is parked off the table.
                if (dragCard.dragPile.count() > 0)
                {
                    dragCard.dragPile.getSourcePile().addCards(dragCard.dragPile.getCardList());
                    dragCard.dragPile.removeCards();
                    dragCard.dragPile.gameobject.transform.position = new Vector3(0f, -5f, 0f);
                }

                if (chainCards.Count > 0)
                {
                    GameScript.instance.MadeMove();
                    SaveCardsState();
                    StateSaver.SaveGameState();
                }
                RedrawPiles();
                // Checked after every release, so the automatic finish starts as soon as the last
                // flagged card disappears.
                AutoFinishGame();
                break;
        }
    }

    /// <summary>
    /// Returns 0 to 4, one for each empty free cell.
    /// </summary>
    private int GetFreeCells()
    {
        int freeCells = 0;
        for(int i = 0; i<wastePile.Length; i++)
            if(wastePile[i].count() == 0)
                freeCells++;
        return freeCells;
    }

    /// <summary>
    /// Starts the automatic finish only when no card in cardList, foundations included, has
    /// breaksTheChain set.
    /// </summary>
    private void AutoFinishGame()
    {
        foreach (Card c in GameScript.instance.cardList)
            if (c.breaksTheChain)
                return;
        StartCoroutine(MoveCardsToSuitPiles());
    }

    /// <summary>
    /// The game counts as won when every foundation's top card is a King.
    /// </summary>
    private bool ArePilesComplete()
    {
        foreach (pileSuit pile in suitPile)
        {
            if (pile.lastCard() == null || pile.lastCard().hasRang != Card.Rang.King)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The animating state blocks input while cards move. Each pass offers the top card of columns
    /// 0 to 7 and then free cells 0 to 3 to the foundation of its suit, or to the first empty one,
    /// until every foundation ends in a King.
    /// </summary>
    private IEnumerator MoveCardsToSuitPiles()
    {
        GameScript.ChangeGameState(GameScript.GameState.animating);
        SoundManager.PlaySound(SoundManager.Sound.DistributeOnStart, true);
        Pile[] processedPiles = new Pile[tablePile.Length + wastePile.Length];
        for(int i = 0; i<tablePile.Length; i++)
        {
            processedPiles[i] = tablePile[i];
        }
        for (int i = 0; i < wastePile.Length; i++)
        {
            processedPiles[i + tablePile.Length] = wastePile[i];
        }
        pileSuit processedPile = null;
        while (!ArePilesComplete())
        {
            for (int i = 0; i < processedPiles.Length; i++)
            {
                if(processedPiles[i].count() == 0)
                    continue;
                Card card = processedPiles[i].lastCard();
                processedPile = null;
                for (int s = 0; s < suitPile.Length; s++)
                {
                    if (suitPile[s].count() > 0 && card.hasSuit == suitPile[s].lastCard().hasSuit)
                    {
                        processedPile = suitPile[s];
                        break;
                    }
                }
                if (processedPile == null)
                {
                    for (int s = 0; s < suitPile.Length; s++)
                    {
                        if (suitPile[s].count() == 0)
                        {
                            processedPile = suitPile[s];
                            break;
                        }
                    }
                }
                // getCard takes the top card off its source after the move animation. Every card
                // placed counts as a move and saves the game state.
                if (processedPile.count() == 0 && card.hasRang == Card.Rang.Ace)
                {
                    yield return MoveCardToPosRoutine(card, processedPile);
                    processedPile.addCard(processedPiles[i].getCard());
                    GameScript.instance.MadeMove();
                    SaveCardsState();
                    StateSaver.SaveGameState();
                }
                else if(processedPile.count() > 0 && processedPile.lastCard().hasRang == card.hasRang-1 && processedPile.firstCard().hasSuit == card.hasSuit)
                {
                    yield return MoveCardToPosRoutine(card, processedPile);
                    processedPile.addCard(processedPiles[i].getCard());
                    GameScript.instance.MadeMove();
                    SaveCardsState();
                    StateSaver.SaveGameState();
                }
                RedrawPiles();
            }
            // Waiting one frame per pass lets the redrawn piles show before the next pass.
            yield return new WaitForEndOfFrame();
        }
        SoundManager.StopAllSounds();
        yield return new WaitForEndOfFrame();
        GameScript.ChangeGameState(GameScript.GameState.gamewon);
    }

    /// <summary>
    /// Membership is decided by pile name, so it depends on the unique names given in InitGame.
    /// </summary>
    private bool ContainsPile(Pile[] piles, Pile pileToCheck)
    {
        for(int i = 0; i<piles.Length; i++)
        {
            if (piles[i].getPileName().Equals(pileToCheck.getPileName()))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Empties all piles, destroys every card object and clears cardList before dealing a fresh
    /// game through the same sequence as InitGame.
    /// </summary>
    public override void ResetGame()
    {
        for (int i = 0; i < tablePile.Length; i++)
        {
            tablePile[i].Clear();
        }
        for (int i = 0; i < suitPile.Length; i++)
        {
            suitPile[i].Clear();
        }
        for (int i = 0; i < wastePile.Length; i++)
        {
            wastePile[i].Clear();
        }

        foreach(Card card in GameScript.instance.cardList)
        {
            GameObject.Destroy(card.gameobject);
        }
        GameScript.instance.cardList.Clear();
        GameInitSequence();
    }
    #endregion virtual methods

    /// <summary>
    /// FreeCell has no stock to turn, so this does nothing.
    /// </summary>
    public override void turnDeck(params int[] args)
    {
    }

    /// <summary>
    /// The timer runs and piles are redrawn on request only in the playing state; other states do
    /// nothing here.
    /// </summary>
    public override void UpdateGame(GameScript.GameState state)
    {
        switch (state)
        {
            case GameScript.GameState.playing:
                totalTime += Time.deltaTime;
                GameScript.instance.UpdateTimeText(totalTime);
                if (isUpdateNeccessary)
                    RedrawPiles();
                break;
        }
    }
}
