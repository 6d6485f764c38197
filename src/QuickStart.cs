/*
 * Explodes its own GameObject through the Exploder singleton as soon as it starts.
 */
using UnityEngine;
using Exploder.Utils;

public class QuickStart : MonoBehaviour {
	

	void Start () {
		ExploderSingleton.Instance.ExplodeObject(gameObject);
		
	}
}
