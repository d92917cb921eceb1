/*
 * Sits on each card's quad and hands its mouse events to the current game. All cards of a scene
 * share one drag pile, which holds the cards being dragged.
 */
using UnityEngine;
using System.Collections;

public class DragCard : MonoBehaviour
{
	private static pileDrag sharedDragPile;

	public Card cardScript;
	public pileDrag dragPile;
	public Vector3 origPos;
	public Vector3 screenPoint;
	public Ray vRay;

	void Awake()
	{
		// The drag pile of an earlier scene went with that scene's objects.
		if (sharedDragPile == null || sharedDragPile.gameobject == null) {
			sharedDragPile = new pileDrag(new Vector3(0f, -5f, 0f), "dragPile");
			// It only carries cards, so a drop reaches what lies under it.
			sharedDragPile.gameobject.GetComponent<Collider>().enabled = false;
		}
		dragPile = sharedDragPile;
	}

	public Card getCard()
	{
		return cardScript;
	}

	void OnMouseDown()
	{
		// A click with no drag still aims the drop ray at the mouse, as the games do in OnMouseDrag.
		vRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		Vector3 origin = vRay.origin;
		origin.z = -0.3f;
		vRay.origin = origin;
		GameScript.instance.currentGame.OnEvent(EventType.OnMouseDown, this);
	}

	void OnMouseDrag()
	{
		GameScript.instance.currentGame.OnEvent(EventType.OnMouseDrag, this);
	}

	void OnMouseUp()
	{
		GameScript.instance.currentGame.OnEvent(EventType.OnMouseUp, this);
	}

	/// <summary>
	/// Moves the card to target over the next frames; then the waste pile places it again.
	/// </summary>
	public void MoveWithAnimation(Vector3 target)
	{
		StartCoroutine(MoveRoutine(target));
	}

	private IEnumerator MoveRoutine(Vector3 target)
	{
		while (Vector3.Distance(transform.position, target) > 0.01f) {
			transform.position = Vector3.MoveTowards(transform.position, target, GameScript.cardAnimSpeed * Time.deltaTime);
			yield return null;
		}
		((TriPeaks)GameScript.instance.currentGame).animatedCard = null;
		GameScript.instance.fireUpdate();
	}
}
