/*
 * Slides a UI element between an offset start point and its authored local position, moving it in
 * on Show and out on Hide.
 */
using UnityEngine;
using System.Collections;

public class UIAnimation : MonoBehaviour {

	public AnimationType animationType;
	public float delta;
	public float speed;
	private Vector3 initPosition;
	private Vector3 fromPos;
	private bool started;

	public enum AnimationType
	{
		fromTop,
		fromDown,
		fromLeft,
		fromRight
	}

	/// <summary>
	/// Zero inspector values fall back to a 100-unit offset and a speed of 1.5. The current local
	/// position becomes the rest point, and the element is moved to the offset point in the chosen
	/// direction.
	/// </summary>
	void Start () {
		started = true;
		if (delta == 0) {
			delta = 100;
		}
		if (speed == 0) {
			speed = 1.5f;
		}
		initPosition = transform.localPosition;
		fromPos = Vector3.zero;
		switch (animationType) {
		case AnimationType.fromLeft:
			fromPos = new Vector3 (initPosition.x - delta, initPosition.y, initPosition.z);
			break;
		case AnimationType.fromRight:
			fromPos = new Vector3 (initPosition.x + delta, initPosition.y, initPosition.z);
			break;
		case AnimationType.fromTop:
			fromPos = new Vector3 (initPosition.x, initPosition.y + delta, initPosition.z);
			break;
		case AnimationType.fromDown:
			fromPos = new Vector3 (initPosition.x, initPosition.y - delta, initPosition.z);
			break;
		}
		transform.localPosition = fromPos;
	}

	IEnumerator Animate(bool show){
		// Under a parent named GameWonCanvas the rest point is recaptured on every run; elsewhere
		// it is captured only when it was never set.
		if (transform.parent.name != "GameWonCanvas") {
			if (!started) {
				Start ();
			}
		} else
			Start ();
		Vector3 target;
		if (show) {
			transform.localPosition = fromPos;
			target = initPosition;
		} else {
			transform.localPosition = initPosition;
			target = fromPos;
		}
		
		while ((transform.localPosition - target).sqrMagnitude > 0.0001f) {
			// Slerp covers a fraction speed * deltaTime of the remaining distance each frame, so
			// the loop ends once the element is within 0.01 units of the target.
			transform.localPosition = Vector3.Slerp (transform.localPosition, target, speed * Time.deltaTime);
			yield return null;
		}


		if (show) {
			if (transform.parent.name != "GameWonCanvas") {
				transform.localPosition = initPosition;
			}
		}    
	}

	public void Hide() {
		if (gameObject.activeInHierarchy) {
			// A coroutine started by name can be stopped by name, so a new Show or Hide replaces a
			// run still in progress.
			StopCoroutine ("Animate");
			StartCoroutine ("Animate", false);
		}
	}

	public void Show() {
		if (gameObject.activeInHierarchy) {
			StopCoroutine ("Animate");
			StartCoroutine ("Animate", true);
		}
	}
}
