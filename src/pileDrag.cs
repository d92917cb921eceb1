/*
 * Invisible pile that holds the cards being dragged and remembers the pile they were taken from.
 */
using UnityEngine;

public class pileDrag : Pile
{
	public Pile sourcePile;


	public pileDrag(Vector3 position, string name) : base(position, name)
	{
        gameobject.GetComponent<Renderer>().enabled = false;
	}

    public void setSourcePile(Pile pile)
    {
        sourcePile = pile;
    }

    public Pile getSourcePile()
    {
        return sourcePile;
    }

	public override void drawDeck ()
    {
        RemoveQueuedCards();
        ApplyCardsQueue();
		float tmpX = gameobject.transform.position.x;
		float tmpY = gameobject.transform.position.y;
		float tmpZ = gameobject.transform.position.z;
		// Each card sits 0.001 nearer in z than the previous one. The next card steps down 0.26
		// below a face-up card or 0.09 below a face-down one.
		foreach (Card card in cards)
        {
			tmpZ += -0.001f;
			card.gameobject.transform.position = new Vector3 (tmpX, tmpY, tmpZ);
			if (card.isVisible())
				tmpY += -0.26f;
			else
				tmpY += -0.09f;
		}
	}
}
