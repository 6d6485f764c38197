/*
 * Holds tunable per-enemy values as a ScriptableObject asset that many enemies can share.
 */
using UnityEngine;

public class EnemyHealth_Data : ScriptableObject {

	public int healthMax = 60;
	public uint score = 100;
	public GameObject explosion;
	public int itemCount = 1;
	public int explosionNumber = 1;
	public float megaRateDistance;
	
}
