/*
 * Declares a component holding a position, a transform and a waypoint array, with no methods.
 */
using UnityEngine;

namespace MyGame {
	public class SpawnerEnemy : MonoBehaviour {
		Vector3 pos;
		Transform tr;
		Vector3[] paths ;
	}
}
