/*
 * Runs the clear screen. Awake copies the high-score flag, shows one random background and writes
 * the score. After 15 seconds, or sooner when Pause is held, it loads scene "0".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace MyGame
{
    public class ClearScene : MonoBehaviour
    {
        public GameObject[] backGround;
        int s;
        public RectTransform screen;
        public RectTransform Title;
        public RectTransform Score;
        public RectTransform Score2;
        public Text ScoreText;
        public GameObject hightScore;
        bool high;
        // Start is called before the first frame update
        void Awake()
        {
            Save();
            StartCoroutine(MyCoroutine());
        }

        void Save()
        {
            high = gCon.inst.high;
        }

        IEnumerator MyCoroutine()
        {
            Debug.Log("LeanTween alpha");

            // The int Random.Range excludes its upper bound, so s is a valid index. An empty
            // backGround array throws here.
            s = Random.Range(0, backGround.Length);
            backGround[s].SetActive(true);
            StartCoroutine(UI_Tween());
            yield return new WaitForSeconds(0.2f);

            // Pause is polled once per frame until the deadline.
            float timer = Time.time + 15f;
            while (timer > Time.time)
            {
                if (Input.GetButton("Pause"))
                {
                    break;
                }
                yield return null;
            }
            SceneManager.LoadScene("0");
        }

        IEnumerator UI_Tween()
        {
            if (gCon.inst)
            {
                // The format adds group separators and drops trailing decimals; in English
                // cultures 1234567 shows as 1,234,567.
                ScoreText.text = gCon.inst.score.ToString("#,0.###");
            }

            yield return new WaitForSeconds(2f);
        }
    }
}
