/*
 * Waste or free-cell pile that stacks its cards face up on one point, with its own marker made
 * transparent except in FreeCell.
 */
using UnityEngine;

public class pileWaste : Pile
{
	public pileWaste(Vector3 position, string name) : base(position, name)
	{
		if (GameScript.game != GameScript.Game.FreeCell) {
			gameobject.GetComponent<Renderer> ().material.color = Color.clear;
		}
		deltaCardYpositionSmall = GameScript.initDeltaYSmall;
		deltaCardYpositionBig = GameScript.initDeltaYBig;
	}

	override public void drawDeck()
	{
        RemoveQueuedCards();
        ApplyCardsQueue();
		float tmpX = gameobject.transform.position.x;
		float tmpY = gameobject.transform.position.y;
		float tmpZ = gameobject.transform.position.z;
		for (int i=0; i < cards.Count; i += 1) {
			tmpZ += -0.001f;
			Vector3 cardPos = new Vector3 (tmpX, tmpY, tmpZ);
			Card card = cards [i];

			// Shows three visible cards
			if (GameScript.game == GameScript.Game.ClassicSolitaire && 
				((Solitaire)GameScript.instance.currentGame).threeCardsDraw &&
				i >= cards.Count - 3) {
				// In three-card Solitaire the top three cards are fanned along x: the top card
				// sits at the pile, the next one gap away and the third two gaps away.
				cardPos.x += deltaCardYpositionSmall * (cards.Count - i - 1);
			}
				
			if (GameScript.game == GameScript.Game.TriPeaks) {
				Card animCard = ((TriPeaks)GameScript.instance.currentGame).animatedCard;
				// In TriPeaks, placement stops at the card being animated, so that card and every
				// card after it keep their current position and face.
				if (animCard != null && animCard == card) {
					break;
				}
			}

			card.gameobject.transform.position = cardPos;
			if (!card.isVisible())
				card.flip ();
		}
	}
}
