/*
 * Positions and scales a set of card objects and four particle systems against the camera edges,
 * and loads a card texture onto each card. It can also rotate this object so the cards drop off
 * one at a time. Init calls AdjustView before loading textures, and AdjustView reads the camera
 * and screen size every time it runs. Animate unparents the first three cards at set angles and
 * reparents every card when the turn ends.
 */
using UnityEngine;
using System.Collections;

public class animationScript : MonoBehaviour {

	public GameObject cardPrefab;

	public GameObject[] cards;
	public GameObject[] particleSystems;

	void StartUnused()
	{
		AdjustView (Input.deviceOrientation, true);
		for (int i = 0; i < cards.Length; ++i) {
			string cardNumber = (13 - i + 1).ToString();
			if (i == 0)
				cardNumber = "1";
			string texName = "Textures/Set0/3_" + cardNumber;
			cards [i].GetComponent<MeshRenderer> ().material.SetTexture ("_MainTex", Resources.Load (texName) as Texture2D);
		}
	}

	public void Init()
	{
		AdjustView (Input.deviceOrientation, true);
		for (int i = 0; i < cards.Length; ++i) {
			// Texture names share the prefix 'Textures/Set0/3_' followed by a number. The number
			// is 1 for the first card and 14 - i after it, so card 1 gets 13 and card 2 gets 12.
			string cardNumber = (13 - i + 1).ToString();
			if (i == 0)
				cardNumber = "1";
			string texName = "Textures/Set0/3_" + cardNumber;
			cards [i].GetComponent<MeshRenderer> ().material.SetTexture ("_MainTex", Resources.Load (texName) as Texture2D);
		}
	}

    public void AdjustView(DeviceOrientation orientation, bool start)
    {
        Vector3 botContr = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
        Vector3 topContr = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));


        // The object sits at the screen's right edge, 0.75 below its bottom edge, at z -0.5.
        transform.position = new Vector3(topContr.x, botContr.y - 0.75f, -0.5f);


        // dx and dy add the absolute corner coordinates, which equals the visible width and height
        // when the camera is centred on the origin.
        float dx = Mathf.Abs(botContr.x) + Mathf.Abs(topContr.x);
        float dy = Mathf.Abs(botContr.y) + Mathf.Abs(topContr.y);


        // The size unit is the smaller span divided by 8 in portrait, divided by 10 in landscape,
        // and 1 for other orientations such as face up. With spans 6 and 10 in portrait, part is
        // 0.75 and each card is scaled to 1.5 by 2.25.
        float part = 1.0f;
        if (orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown)
            part = Mathf.Min(dx, dy) / 8.0f;
        else if (orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight)
            part = Mathf.Min(dx, dy) / 10.0f;
		float scaleMultiplier = 2.0f;
        Vector3 newScale = new Vector3(part * scaleMultiplier, part * 1.5f * scaleMultiplier, 1);
		foreach (GameObject card in cards) {
            card.transform.localScale = newScale;
        }



        topContr.z = botContr.z = 0;
        // The first two particle systems go to the top-right corner and the last two to the
        // bottom-left corner, all at z 0.
        particleSystems[0].transform.position = particleSystems[1].transform.position = topContr;
        particleSystems[2].transform.position = particleSystems[3].transform.position = botContr;
    }

	IEnumerator Animate (){
		// Rotation advances 60 degrees per second until the angle lands between 60 and 61.5. Each
		// card is released inside a 1.5-degree window at 0, 20 or 40 degrees. A frame advances
		// at most 1.4 degrees, so below about 43 frames a second the turn slows instead of
		// stepping past a window or the stop range.
		while (transform.rotation.eulerAngles.z < 60.0f || transform.rotation.eulerAngles.z > 61.5f) {
			if (cards [0].transform.parent == transform){
				if (transform.rotation.eulerAngles.z > 0.0f) {
					if (transform.rotation.eulerAngles.z < 1.5f) {
						cards [0].transform.SetParent (null);
					}
				}	
			}
			if (cards [1].transform.parent == transform) {
				if (transform.rotation.eulerAngles.z > 20.0f) {
					if (transform.rotation.eulerAngles.z < 21.5f) {
						cards [1].transform.SetParent (null);
					}
				}
			}
			if (cards [2].transform.parent == transform) {
				if (transform.rotation.eulerAngles.z > 40.0f) {
					if (transform.rotation.eulerAngles.z < 41.5f) {
						cards [2].transform.SetParent (null);
					}
				}
			}
			transform.rotation = Quaternion.Euler(new Vector3 (0.0f, 0.0f, transform.rotation.eulerAngles.z + Mathf.Min(60 * Time.deltaTime, 1.4f)));
			yield return new WaitForEndOfFrame ();
		}
		// Once the turn ends, every card is made a child of this object again.
		foreach (GameObject card in cards) {
			card.transform.SetParent (transform);
		}
	}
}
