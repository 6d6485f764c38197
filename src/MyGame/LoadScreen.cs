/*
 * Start runs two coroutines. If prefab is set, the first instantiates the quality selector, then
 * one frame later the retro or normal prefab depending on whether the quality level is 0, and
 * after two more seconds hides rt. The second counts Delete key presses, playing a damage sound
 * for each. After 100 presses it overwrites the saved high scores with highScoreReset through ES3
 * and reloads them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace MyGame
{
    public class LoadScreen : MonoBehaviour
    {
        public GameObject qualitySelectorPrefab;
        public GameObject prefab;
        public GameObject retroPrefab;
        public RectTransform rt;
        public long[] highScoreReset;

        void Start()
        {
            if (prefab)
            {
                StartCoroutine(MyCoroutine());
            }
            StartCoroutine(DeleteSave());
        }

        IEnumerator MyCoroutine()
        {
            yield return null;
            Instantiate(qualitySelectorPrefab);
            // The extra frame separates the selector's creation from reading the quality level.
            yield return null;
            if(QualitySettings.GetQualityLevel() == 0)
            {
                Instantiate(retroPrefab);
            }
            else
            {
                Instantiate(prefab);
            }
            yield return new WaitForSeconds(2f);
            if (rt)
            {
                rt.gameObject.SetActive(false);
            }
        }

        IEnumerator DeleteSave()
        {
            yield return null;

            int count = 0;
            // The loop ends only after 100 presses, so the reset runs only if the player completes
            // the count.
            while(count < 100)
            {
                if(Input.GetKeyDown(KeyCode.Delete))
                {
                    count++;
                    gCon.inst.soundPool.Spawn(gCon.inst.playerHealth.damageSound, Vector3.zero, Quaternion.identity);
                }
                yield return null;
            }
            if(100 <= count)
            {
                ES3.Save("HighScore", highScoreReset);
                gCon.inst.LoadSave();
                gCon.inst.soundPool.Spawn(gCon.inst.explosionSound3, Vector3.zero, Quaternion.identity);
                count = 0;
            }
        }


    }

}
