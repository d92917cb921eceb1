/*
 * Passes a mouse release on this object to the current game's turnDeck with an empty index array.
 */
using UnityEngine;

public class TurnDeck : MonoBehaviour {

    public void OnMouseUp()
    {
        GameScript.instance.currentGame.turnDeck(new int[]{});
    }

}
