/*
 * On enable, a DOTween path tween moves rb, or the transform if rb is unset, through path with the
 * configured loops and ease; an empty path starts nothing. OnDisable kills tweens on the same
 * target, and FixedUpdate optionally spins the object about world axes.
 */
using UnityEngine;
using DG.Tweening;

namespace MyGame
{

    public class MoveObject : MonoBehaviour
    {
        public float duration = 2;
        public Rigidbody rb;
        public Vector3[] path;
        public int loop = -1; // ループ回数　-1：永久ループ
        public LoopType loopType; // Incremental, Restart, Yoyo
        public Ease ease = Ease.Linear;
        public bool rotate;
        public Vector3 rotateVec;
        Transform tr;

        private void OnEnable()
        {
            if(!tr)
            {
                tr = transform;
            }
            if (path.Length != 0)
            {
                if (rb)
                {
                    rb.DOPath(path, duration).SetLoops(loop, loopType).SetEase(ease);
                }
                else
                {
                    tr.DOPath(path, duration).SetLoops(loop, loopType).SetEase(ease);
                }
            }
        }

        private void FixedUpdate()
        {
            if(!rotate)
            {
                return;
            }
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so rotateVec is in degrees per
            // second.
            tr.Rotate(rotateVec * Time.deltaTime, Space.World);
        }

        private void OnDisable()
        {
            if (rb)
            {
                rb.DOKill();
            }
            else
            {
                tr.DOKill();
            }
        }

    }

}
