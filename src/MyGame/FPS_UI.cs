/*
 * Measures frame rate over half-second windows of real time, shows it on a label and tracks time
 * spent at or below minFPS.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyGame
{
    public class FPS_UI : MonoBehaviour
    {
        public int minFPS = 45;
        int lastHoge = 60;
        public Text label;
        int frameCount;
        float prevTime;
        float time;
        int hoge;
        float lowTime;
        int max;

        void Start()
        {
            frameCount = 0;
            prevTime = 0.0f;
        }

        void Update()
        {
            ++frameCount;
            time = Time.realtimeSinceStartup - prevTime;
            // Average over the current window, e.g. 30 frames in 0.5 s of realtimeSinceStartup
            // gives 60; it is recomputed and sent to gCon.inst.fps every frame, not only when a
            // window closes.
            hoge = Mathf.RoundToInt(frameCount / time);
            CheckPost();
            gCon.inst.fps = hoge;
            if (time >= 0.5f)
            {
                if (hoge != lastHoge)
                {
                    label.text = hoge.ToString();
                    lastHoge = hoge;
                }
                frameCount = 0;
                prevTime = Time.realtimeSinceStartup;
            }
            
            if(Input.GetKeyDown(KeyCode.P))
            {
                lowTime = 0f;
            }
            if(hoge > max)
            {
                max = hoge;
            }
        }

        /// <summary>
        /// Any reading above minFPS resets lowTime; otherwise it accumulates, but only after the
        /// first two seconds of a level.
        /// </summary>
        void CheckPost()
        {
            if (hoge > minFPS)
            {
                lowTime = 0;
            }
            else
            {
                if (Time.timeSinceLevelLoad > 2f)
                {
                    lowTime += Time.deltaTime;
                }
            }
        }
    }
}
