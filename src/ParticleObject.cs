/*
 * Sets the linear and angular velocity of the assigned Rigidbody when SetVelocity is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ParticleObject : MonoBehaviour, PRecieveMessage {

	public Rigidbody rb;

	public void SetVelocity (Vector3 vec, Vector3 ang) {
		rb.velocity = vec;
		rb.angularVelocity = ang;
	}
}
