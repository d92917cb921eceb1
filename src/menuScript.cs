/*
 * Menu button handlers that load the game scene, switch between the main menu and the collection
 * picker, and show or hide options together with the second camera.
 */
using UnityEngine;

public class menuScript : MonoBehaviour {

	public GameObject menu;
	public Camera secondCamera;
	public GameObject options;
	public GameObject stats;
	public GameObject[] turnOffInCollection;
	public GameObject[] turnOnInCollection;

	public void PlayGame(){
		// For Collection, the picker is shown by toggling two object sets instead of loading a
		// scene, and Back reverses the same toggle.
		if (Initiation.game != GameScript.Game.Collection) {
			Application.LoadLevel ("game");
		} else {
			foreach (GameObject go in turnOffInCollection) {
				go.SetActive (false);
			}
			foreach (GameObject go in turnOnInCollection) {
				go.SetActive (true);
			}
		}
	}

	public void PlayCollection(int game){
		// The integer is cast straight to GameScript.Game, so it must match that enum's values.
		Initiation.game = (GameScript.Game)game;
		Application.LoadLevel ("game");
	}

	public void Back(){
		foreach (GameObject go in turnOffInCollection) {
			go.SetActive (true);
		}
		foreach (GameObject go in turnOnInCollection) {
			go.SetActive (false);
		}
	}


	public void Exit(){
		Application.Quit ();
	}

	public void Options(){
		options.SetActive (true);
		secondCamera.gameObject.SetActive (false);
	}

	public void CloseOptions(bool save){
		options.SetActive (false);
		secondCamera.gameObject.SetActive (true);
	}
}
