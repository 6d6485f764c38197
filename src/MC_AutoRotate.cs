using UnityEngine;

public class MC_AutoRotate : MonoBehaviour {

	public Vector3 rotation;
	
	// Update is called once per frame
	void Update () {
		// Degrees per second about each local axis, independent of frame rate.
		transform.Rotate (rotation * Time.deltaTime, Space.Self);	
	}
}
