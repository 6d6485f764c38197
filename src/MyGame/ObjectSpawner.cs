/*
 * One frame after Start, spawns the prefab at each descendant of parent, one per frame. Each copy
 * comes from the named pool or from Instantiate, can take a random offset in the spawner's local
 * space, and can be reparented under parent.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
namespace MyGame
{
	public class ObjectSpawner : MonoBehaviour
	{
		public GameObject prefab;
		public Transform parent;
		public bool usePool;
		public string poolName;
		public bool setParent;
		public bool useRandom;
		public Vector3 randomRange;
		Transform spawned;
		void Start()
		{
			StartCoroutine(MyCoroutine());
		}
		
		System.Collections.IEnumerator MyCoroutine()
		{
			yield return null;
			Transform[] spawners = parent.GetComponentsInChildren<Transform>();
			// Starts at 1 because GetComponentsInChildren returns parent's own Transform first.
			for(int a=1;a<spawners.Length;a++){
				if(usePool){
					spawned = PoolManager.Pools[poolName].Spawn(prefab, spawners[a].position, spawners[a].rotation);
				}else{
					spawned = Instantiate(prefab, spawners[a].position, spawners[a].rotation).transform;
				}
				if(useRandom){
					// TransformVector puts the random offset in the spawner's space, rotation and
					// scale included.
					spawned.position += spawners[a].TransformVector(gCon.inst.RandomVector(randomRange));
				}
				if(setParent){
					spawned.SetParent(parent);
				}
				yield return null;
			}
		}
	}
	
}
