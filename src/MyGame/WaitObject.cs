/*
 * Each time it is enabled, it hides disableObject, counts wait down in a coroutine, then activates
 * nextObject. With rank set, the countdown is multiplied by gCon.inst.rank, so wait 1 at rank 2
 * ends after about half a second. With finishNoEnemy set, it also ends once fewer enemies remain
 * than rank rounded down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class WaitObject : MonoBehaviour
    {
        public bool rank;
        public bool finishNoEnemy;
        public float wait = 1;
        public GameObject[] disableObject;
        public GameObject[] nextObject;
        private float w;
        void OnEnable()
        {
            StartCoroutine(MyCoroutine());
        }

        IEnumerator MyCoroutine()
        {
            for (int i = 0; i < disableObject.Length; i++)
            {
                disableObject[i].SetActive(false);
            }
            w = wait;
            while (w > 0)
            {
                // deltaTime already includes timeScale, so at timeScale 0.5 the wait drains at a
                // quarter of real-time speed.
                if (rank)
                {
                    w -= Time.deltaTime * gCon.inst.rank * Time.timeScale;
                }
                else
                {
                    w -= Time.deltaTime * Time.timeScale;
                }
                // Ending early here still activates nextObject.
                if (finishNoEnemy && gCon.inst.enemies.Count < Mathf.FloorToInt(gCon.inst.rank))
                {
                    break;
                }
                yield return null;
            }
            for (int i = 0; i < nextObject.Length; i++)
            {
                nextObject[i].SetActive(true);
            }
            yield break;
        }
    }
}
