/*
 * Scatters randomly scaled and y-rotated copies of a prefab under this object, one per frame,
 * after Start adapts prefab and count to the quality level. Each position is drawn from a
 * rectangle or circle around a center that is either this object or a point sliding between two
 * transforms. Optional raycasts drop the position onto the layer below and skip it when nothing is
 * hit or the path from the center is blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace MyGame
{
    public class TreeSpawner : MonoBehaviour
    {
        public GameObject prefab;
        public GameObject prefabLow;
        public float minScale = 1f;
        public float maxScale = 2f;
        public bool useQualityMulti;
        public int count = 10;
        public float xRange = 10f;
        public float zRange = 10f;
        public bool useRaycast;
        public bool useSideRaycast;
        public LayerMask layer;
        public float maxDistance;
        public bool circle;
        public Transform spawnPos1;
        public Transform spawnPos2;
        Transform tr;
        Vector3 hogeVec;
        Transform spawned;
        Ray ray;
        RaycastHit hit;
        Vector3 spawnCenter;

        /// <summary>
        /// Quality level 0 spawns nothing, level 1 swaps in prefabLow, and useQualityMulti scales
        /// count by the level, e.g. 10 at level 3 gives 30.
        /// </summary>
        void Start()
        {
            if (QualitySettings.GetQualityLevel() == 0)
            {
                return;
            }
            if (QualitySettings.GetQualityLevel() == 1)
            {
                prefab = prefabLow;
            }
            if (useQualityMulti)
            {
                count *= QualitySettings.GetQualityLevel();
            }

            tr = transform;
            ray.direction = Vector3.down;
            StartCoroutine(DoSpawn());
        }

        IEnumerator DoSpawn()
        {
            spawnCenter = tr.position;

            for (int z = 0; z < count; z++)
            {
                if (spawnPos1 && spawnPos2)
                {
                    // With both transforms set the center moves by z/count, so with count 10 it
                    // sits at 0, 0.1 … 0.9 of the way and never reaches spawnPos2.
                    spawnCenter = Vector3.Lerp(spawnPos1.position, spawnPos2.position, ((float)z / count));
                }
                if (!circle)
                {
                    hogeVec.Set(Random.Range(-xRange, xRange), 0f, Random.Range(-zRange, zRange));
                }
                else
                {
                    // Circle mode uses xRange as the radius and ignores zRange; the 2D point's y
                    // becomes z.
                    hogeVec = Random.insideUnitCircle * xRange;
                    hogeVec.z = hogeVec.y;
                    hogeVec.y = 0f;
                }
                hogeVec += spawnCenter;
                ray.origin = hogeVec;

                //すぐ下にレイキャスト
                if (useRaycast)
                {
                    if (Physics.Raycast(ray, out hit, maxDistance, layer))
                    {
                        hogeVec = hit.point;
                        if (useSideRaycast && useRaycast)
                        {
                            // A line from the center to one unit above the ground hit that meets
                            // the layer discards this position.
                            if (Physics.Linecast(spawnCenter, hit.point + Vector3.up, layer))
                            {
                                yield return null;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // A missed ray or blocked line still uses up an iteration, so fewer than
                        // count objects may appear.
                        yield return null;
                        continue;
                    }
                }

                spawned = Instantiate(prefab, hogeVec, Quaternion.identity).transform;
                spawned.localScale = Vector3.one * Random.Range(minScale, maxScale);
                spawned.rotation = Quaternion.Euler(Vector3.up * Random.Range(0f, 360f));
                spawned.parent = tr;
                yield return null;
            }
        }
    }
}
