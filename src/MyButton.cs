/*
 * Moves UI selection to the assigned button whenever Fire2 or Escape is pressed; Reset fills the
 * button field from this object.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class MyButton : MonoBehaviour {

	public Button button;

	void Reset () {
		button = GetComponent<Button> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetButtonDown("Fire2") || Input.GetKeyDown (KeyCode.Escape)) {
			button.Select ();
		}
	}
}
