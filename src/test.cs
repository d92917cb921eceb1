/*
 * Logs the bottom y of the card object's rendered bounds when Test is called.
 */
using UnityEngine;

public class test : MonoBehaviour {

	public GameObject card;
	public GameObject otherCard;



	public void Test() {
		Debug.Log (card.GetComponent<MeshRenderer> ().bounds.min.y);
	}

}
