/*
 * Floats a text mesh upward at 1 unit per second while its alpha falls by 0.5 per second, so it
 * fades out and destroys itself after 2 seconds, unless setup gave another duration and speed.
 * Each frame it copies the camera's rotation to keep facing the viewer.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class RisingText : MonoBehaviour {
	private Vector3 crds_delta;
	private float alpha;
	private float life_loss;
	private Camera cam;
	public Color color = Color.white;

	public void setup(int points, float duration, float rise_speed) {
		GetComponent<TextMesh>().text = points.ToString();
		life_loss = 1 / duration;
		crds_delta = new Vector3(0, rise_speed, 0);
	}

	// Use this for initialization
	void Start () {
		alpha = 1;
		cam = Camera.main;
		// Defaults for a text that setup did not configure.
		if (life_loss == 0) {
			crds_delta = new Vector3(0, 1f, 0);
			life_loss = 0.5f;
		}

		// Moves 2 units toward the camera so the text draws over the cards.
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 2);
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(crds_delta * Time.deltaTime, Space.World);

		alpha -= Time.deltaTime * life_loss;
		GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, alpha);

		if (alpha <= 0)
			Destroy(this.gameObject);

		transform.LookAt(cam.transform.position);
		transform.rotation = cam.transform.rotation;
	}

	// Reading material above gave this text its own copy, which goes with it.
	void OnDestroy () {
		Destroy(GetComponent<Renderer>().material);
	}
}
