/*
 * Floating score label for a pooled popup: each frame it turns to match the camera's rotation and
 * drifts along world forward at 5 units a second. DoDespawn returns it to gCon.inst.uiPool.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace MyGame
{
    public class ScorePopup : MonoBehaviour, ScorePopupEvent
    {
        public Transform tr;
        public TextMeshPro text;
        private long lastScore;

        void Reset()
        {
            tr = transform;
            text = GetComponent<TextMeshPro>();
        }

        // Update is called once per frame
        void Update()
        {
            TransformUpdate();
        }

        public void SetText(long score)
        {
            // lastScore starts at 0, so a first SetText(0) leaves the text unchanged.
            if (score == lastScore) return;
            text.text = score.ToString("N0");
            lastScore = score;
            TransformUpdate();
        }

        private void TransformUpdate()
        {
            tr.rotation = gCon.inst.camTr.rotation;
            tr.position += Vector3.forward * Time.deltaTime * 5;
        }

        public void DoDespawn()
        {
            gCon.inst.uiPool.Despawn(tr);
        }


    }
}
