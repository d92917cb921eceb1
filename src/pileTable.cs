/*
 * Tableau pile that lays its cards out in a column and squeezes the gaps when the column's bottom
 * would reach GameScript.maxInterfaceYPoint, restoring them as the column shrinks. drawDeck
 * applies the queued changes, resizes the gaps through ResizeIfNeeded, places each card and shades
 * face-up cards outside the trailing run. CheckCards clears a card's breaksTheChain flag once
 * nothing covers its bottom corners. In Pyramid and TriPeaks the pile has no renderer or collider,
 * and drawDeck only applies the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class pileTable : Pile
{
	public pileTable(Vector3 position, string name) : base(position, name) {
		deltaCardYpositionSmall = GameScript.initDeltaYSmall;
		deltaCardYpositionBig = GameScript.initDeltaYBig;

		if (GameScript.game == GameScript.Game.Pyramid || 
			GameScript.game == GameScript.Game.TriPeaks) {
			gameobject.GetComponent<Renderer> ().enabled = false;
			gameobject.GetComponent<MeshCollider>().enabled = false;
		}
	}

	public void CheckCards ()
	{
		// Only cards still marked as breaking the chain are tested, so this never sets the flag
		// again on a card that has already been cleared.
		foreach (Card card in cards) {
			if (!card.breaksTheChain)
				continue;

			// Rays start 5 units in front of the card, at points 0.45 of the card size from its
			// centre. They hit the card's own bottom corners unless another object lies over them.
			Renderer rend = card.gameobject.GetComponent<Renderer> ();
			// Making TwoRaycasts to card's bottom corners
			Vector3 p1 = new Vector3 (rend.bounds.center.x + Card.cardSize.x * 0.45f, 
				rend.bounds.center.y - Card.cardSize.y * 0.45f, 
				card.gameobject.transform.position.z - 5.0f);
			Vector3 p2 = new Vector3 (rend.bounds.center.x - Card.cardSize.x * 0.45f, 
				rend.bounds.center.y - Card.cardSize.y * 0.45f, 
				card.gameobject.transform.position.z - 5.0f);

			bool cangeCard1 = true, changeCard2 = true;

            RaycastHit hit = new RaycastHit();
			// Check right corner
			if (Physics.Raycast (p1, Vector3.forward, out hit, 10.0f, 1 << LayerMask.NameToLayer ("Default"))) {
				if (hit.collider.gameObject.name != card.gameobject.name)
					cangeCard1 = false;
			}

			// Check left corner
			if (Physics.Raycast (p2, Vector3.forward, out hit, 10.0f, 1 << LayerMask.NameToLayer ("Default"))) {
				if (hit.collider.gameObject.name != card.gameobject.name)
					changeCard2 = false;
			}

			// The flag is cleared only when neither corner ray reports a hit on an object named
			// differently from this card. A ray that hits nothing counts its corner as uncovered.
			if (cangeCard1 && changeCard2)
				card.breaksTheChain = false;
			else
				card.breaksTheChain = true;
		}
	}

	override public void drawDeck()
	{
		RemoveQueuedCards ();
		ApplyCardsQueue ();

		// In case of Pyramid or TriPeaks we need only to apply queue,
		// for the rest of the part of function we need to update
		// positions of the cards
		if (GameScript.game == GameScript.Game.Pyramid || 
			GameScript.game == GameScript.Game.TriPeaks)
			return;

		ResizeIfNeeded ();

		// Our starting point, which is pile's anchor position
		float tmpX = gameobject.transform.position.x;
		float tmpY = gameobject.transform.position.y;
		float tmpZ = gameobject.transform.position.z;

		// After this loop the chain holds the face-up cards that follow the last face-up card
		// breaking the chain, and face-down cards do not reset it. With face-up cards A, B, C, D
		// and E, where A and C break it, the chain is D and E.
		List <Card> chain = new List <Card> ();

		// Make a chain made from consecutive cards 
		for (int i=0; i < cards.Count; ++i) {
			if (cards [i].isVisible ()) {
				if (cards [i].breaksTheChain) {
					chain.Clear ();
				}
				else
					chain.Add (cards [i]);
			}
		}

		// Change position for each card
		for (int i=0; i < cards.Count; ++i) {
			tmpZ += deltaZposition;
			Card card = cards[i];
			card.gameobject.transform.position = new Vector3(tmpX, tmpY, tmpZ);
			if (card.isVisible ()) {
				// The gap below the chain's first card is always the initial large gap. Other
				// face-up cards use the current gap, which may be squeezed.
				if (chain.Count > 0 && chain [0] == card)
					tmpY += GameScript.initDeltaYBig;
				else
					tmpY += deltaCardYpositionBig;
			} else
				tmpY += deltaCardYpositionSmall;
			// A card is never placed above the pile's own anchor height.
			if (card.gameobject.transform.position.y > card.getPile().gameobject.transform.position.y) {
				card.gameobject.transform.position = new Vector3 (card.gameobject.transform.position.x, card.getPile ().gameobject.transform.position.y, card.gameobject.transform.position.z);
			}
		}

		// Changing material color for cards
		for (int i=0; i < cards.Count; ++i) {
			Card card = cards [i];
			if (card.isVisible ()) {
				// Face-up cards outside the chain are tinted 75% grey, while chain cards and
				// face-down cards stay white.
				if (chain.Contains(card))
					card.gameobject.GetComponent<MeshRenderer>().material.color = Color.white;
				else 
					card.gameobject.GetComponent<MeshRenderer>().material.color = new Color (0.75f, 0.75f, 0.75f, 1f);
			} else {
				card.gameobject.GetComponent<MeshRenderer>().material.color = Color.white;	
			}
		}

	}

	private void ResizeIfNeeded() {
		// With zero or one card there is no gap to size, so the gaps are left unchanged.
		if (count () <= 1)
			return;

		// Resizing pile if there's a lot of cards
		// because pile can change size, so we have to
		// ensure that after all cards won't be overlaped

		// Calculating number of visible and notvisible cards
		int invisibleCnt = 0, visibleCnt = 0;
		// The last card is left out of the gap count because its full height is added as
		// Card.cardSize.y below.
		for (int i = 0; i < cards.Count - 1; ++i) {
			if (cards [i].isVisible ())
				++visibleCnt;
			else
				++invisibleCnt;
		}

		// Calculating expected height of the pile
		// if it's higher then allowed, change card's gap back
		// if it's lower, then return to initial gap
		float expectedHeight = Mathf.Abs (invisibleCnt * deltaCardYpositionSmall) +
			Mathf.Abs (visibleCnt * deltaCardYpositionBig) + Card.cardSize.y;
		// expectedYpoint is the top of the first card minus the column's predicted height.
		float expectedYpoint = firstCard ().gameobject.GetComponent<MeshRenderer> ().bounds.max.y - expectedHeight;
		if (expectedYpoint <= GameScript.maxInterfaceYPoint) {
			// if pile is to low reduce gap between cards

			float calculatedY = expectedYpoint;
			// Each step moves the point by cards.Count * |deltaStep|. With expectedYpoint -5.25,
			// maxInterfaceYPoint -5, ten cards and |deltaStep| 0.01, the point goes to -5.15,
			// -5.05 and -4.95. That makes cnt 3, and both gaps change by 3 * deltaStep.
			int cnt = 0;
			while (calculatedY <= GameScript.maxInterfaceYPoint) {
				calculatedY += Mathf.Abs (cards.Count * GameScript.deltaStep);
				++cnt;
			}
			deltaCardYpositionBig -= GameScript.deltaStep * cnt;
			deltaCardYpositionSmall -= GameScript.deltaStep * cnt;
		} else {
			// Gaps are loosened only when the large gap has moved past its initial value. Each
			// step adds one deltaStep for as long as the shifted point stays above the limit.
			if (deltaCardYpositionBig > GameScript.initDeltaYBig) {

				float calculatedY = expectedYpoint;
				int cnt = 0;
				
				//While onscreen is higher then allowed, calculates number of steps to
				//lower delta
				while (calculatedY >= GameScript.maxInterfaceYPoint) {
					calculatedY -= Mathf.Abs (cards.Count * GameScript.deltaStep);
					++cnt;
				}

				// Check, if we subtract soo many steps, it's will be in the rigth position
				for (int i=0; i < cnt; ++i) {
					if (expectedYpoint + GameScript.deltaStep * cards.Count * (i+1) > GameScript.maxInterfaceYPoint) {
						deltaCardYpositionBig += GameScript.deltaStep;
						deltaCardYpositionSmall += GameScript.deltaStep;
					} else {
						break;
					}
				}
			}
		}

		// If we went beyond the minimum allowed value
		// just put it back to max
		if (deltaCardYpositionBig < GameScript.initDeltaYBig)
			deltaCardYpositionBig = GameScript.initDeltaYBig;
		// Together with the checks around it, this leaves each gap between its GameScript
		// initDeltaY value and its minDeltaY value, whatever the step counts produced.
		if (deltaCardYpositionSmall < GameScript.initDeltaYSmall)
			deltaCardYpositionSmall = GameScript.initDeltaYSmall;
		
		// If we went beyond the maximum allowed value
		// just put it back to min
		if (deltaCardYpositionBig > GameScript.minDeltaYBig)
			deltaCardYpositionBig = GameScript.minDeltaYBig;
		if (deltaCardYpositionSmall > GameScript.minDeltaYSmall )
			deltaCardYpositionSmall = GameScript.minDeltaYSmall;
	}
}
