/*
 * When any collider enters, sets every target active or inactive to match value, then deactivates
 * its own GameObject.
 */
using UnityEngine;

public class SetActiveTrigger : MonoBehaviour {

	public GameObject[] target;
	public bool value;

	void OnTriggerEnter(Collider other){
		for (int i = 0; i < target.Length; i++) {
			target[i].SetActive (value);
		}
		gameObject.SetActive (false);
	}
}
