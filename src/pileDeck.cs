/*
 * Draw pile that turns the deck when clicked and, in TriPeaks, fans its cards out sideways. After
 * each redraw, every face-up card in it is flipped face down.
 */
using UnityEngine;

public class pileDeck : Pile {

	public pileDeck(Vector3 position, string name) : base(position, name) 
	{
		gameobject.AddComponent<TurnDeck>();

		// Hide draw deck if FreeCell or TriPeaks
		if (GameScript.game == GameScript.Game.FreeCell || 
				GameScript.game == GameScript.Game.TriPeaks) {
			gameobject.GetComponent<Renderer> ().enabled = false;
		}
	}

    override public void drawDeck()
    {
		if (GameScript.game == GameScript.Game.TriPeaks) {
			RemoveQueuedCards ();
			ApplyCardsQueue ();

			// Card i sits count - i steps of initDeltaYSmall from the pile along x, and only the
			// top ten cards spread. With 12 cards, card 12 sits at the pile, card 3 sits nine
			// steps away, and cards 1 and 2 both sit ten steps away.
			float tmpX = gameobject.transform.position.x + 
				GameScript.initDeltaYSmall * cards.Count * -1f;
			float tmpY = gameobject.transform.position.y;
			float tmpZ = gameobject.transform.position.z + deltaZposition * cards.Count;
			for (int i = cards.Count; i > 0; --i)
			{
				tmpZ -= deltaZposition;
				if (i > cards.Count - 10) {
					cards [i - 1].gameobject.transform.position = new Vector3 (
						tmpX - GameScript.initDeltaYSmall * i * -1f, tmpY, tmpZ);
				} else {
					cards [i - 1].gameobject.transform.position = new Vector3 (
						gameobject.transform.position.x + GameScript.initDeltaYSmall * -10f, tmpY, tmpZ);
				}
            }
		} else {
			base.drawDeck ();
		}
        foreach (Card card in cards)
        {
            if (card.isVisible())
                card.flip();
        }
	}


}
