/*
 * Per-frame keyboard handling: Pause calls gCon.inst.Pause, rapid Escape presses quit the
 * application, P toggles the post-processing layer and volume together, and on stage 0 the number
 * keys choose firstStage.
 */
using DG.Tweening;
using UnityEngine;

namespace MyGame
{
    public class MyDebug : MonoBehaviour
    {
        public GameObject other;
        float f;
        bool s;
        float lastEnd;
        int endCount;
        public GameObject mainMenu;
        public float scale = 2;

        private void Update()
        {
            if (Input.GetButtonDown("Pause"))
            {
                gCon.inst.Pause();
            }


            f = Time.fixedUnscaledDeltaTime;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Presses more than 0.2 seconds apart restart the count. Quit runs on the seventh
                // rapid press, since the six before it raise endCount only to 6.
                if(lastEnd + 0.2 < Time.time)
                {
                    endCount = 0;
                }
                if(endCount > 5)
                {
                    Application.Quit();
                }
                endCount++;
                lastEnd = Time.time;
            }

            //フィルターoff
            if (Input.GetKeyDown(KeyCode.P))
            {
                // Both are flipped rather than set, so they stay in step only if they started
                // equal.
                gCon.inst.processLayer.enabled = !gCon.inst.processLayer.enabled;
                gCon.inst.processVolume.enabled = !gCon.inst.processVolume.enabled;
            }

            StageSelect();
        }

        void StageSelect()
        {
            // Selection is ignored outside stage 0 and for the first 2 seconds after the level
            // loads.
            if(gCon.inst.stage != 0 || Time.timeSinceLevelLoad < 2)
            {
                return;
            }

            if(Input.GetKeyDown(KeyCode.Alpha2))
            {
                gCon.inst.firstStage = 2;
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                gCon.inst.firstStage = 3;
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                gCon.inst.firstStage = 4;
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                gCon.inst.firstStage = 5;
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                gCon.inst.firstStage = 6;
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                gCon.inst.firstStage = 7;
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                gCon.inst.firstStage = 8;
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                gCon.inst.firstStage = 9;
            }
            // Keys are checked in order, so if several go down in one frame the later check wins;
            // 0 maps to stage 10.
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                gCon.inst.firstStage = 10;
            }
        }
    }

}
