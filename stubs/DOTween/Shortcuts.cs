// Stand-in for DOTween's shortcut extensions (DG.Tweening): move, scale, rotate, path, punch and shake tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D }

    public enum RotateMode { Fast }

    public sealed class PathTweener : Tweener
    {
        internal float lookAhead;

        /// <summary>
        /// forwardDirection and up are ignored, and only lookAhead is kept. In DOTween those
        /// arguments set the forward axis and up vector used to orient the target along the path.
        /// </summary>
        public PathTweener SetLookAt(float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
        {
            this.lookAhead = lookAhead;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration)
        {
            return Vec(tr, duration, () => tr.position, v => tr.position = v, end);
        }

        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float duration)
        {
            return Vec(tr, duration, () => tr.localPosition, v => tr.localPosition = v, end);
        }

        public static Tweener DOMoveX(this Transform tr, float end, float duration) { return Axis(tr, 0, end, duration, false); }

        public static Tweener DOMoveY(this Transform tr, float end, float duration) { return Axis(tr, 1, end, duration, false); }

        public static Tweener DOMoveZ(this Transform tr, float end, float duration) { return Axis(tr, 2, end, duration, false); }

        public static Tweener DOLocalMoveY(this Transform tr, float end, float duration) { return Axis(tr, 1, end, duration, true); }

        public static Tweener DOLocalMoveZ(this Transform tr, float end, float duration) { return Axis(tr, 2, end, duration, true); }

        public static Tweener DOScale(this Transform tr, Vector3 end, float duration)
        {
            return Vec(tr, duration, () => tr.localScale, v => tr.localScale = v, end);
        }

        public static Tweener DOScale(this Transform tr, float end, float duration)
        {
            return tr.DOScale(new Vector3(end, end, end), duration);
        }

        public static Tweener DORotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            return tr.DORotateQuaternion(Quaternion.Euler(end), duration);
        }

        public static Tweener DORotateQuaternion(this Transform tr, Quaternion end, float duration)
        {
            Quaternion start = Quaternion.identity;
            return Make(new Tweener(), tr, duration, () => start = tr.rotation,
                (e, loop) => tr.rotation = e == 1f ? end : Quaternion.Slerp(start, end, e));
        }

        public static PathTweener DOPath(this Transform tr, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            return Path(tr, path, duration, pathType, () => tr.position, v => tr.position = v, q => tr.rotation = q);
        }

        public static PathTweener DOPath(this Rigidbody rb, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            return Path(rb, path, duration, pathType, () => rb.position, rb.MovePosition, rb.MoveRotation);
        }

        public static Tweener DOPunchRotation(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Quaternion start = Quaternion.identity;
            return Make(new Tweener(), tr, duration, () => start = tr.localRotation, (e, loop) =>
            {
                float s = (float)Math.Sin(e * vibrato * Math.PI) * (1f - e);
                tr.localRotation = e == 1f ? start : start * Quaternion.Euler(punch * (s < 0f ? s * elasticity : s));
            });
        }

        /// <summary>
        /// randomness is ignored, because each shake point is drawn uniformly on all three axes. In
        /// DOTween, randomness limits how far each shake direction may stray from the last one.
        /// </summary>
        public static Tweener DOShakeRotation(this Camera cam, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Transform tr = cam.transform;
            Quaternion start = Quaternion.identity;
            var pts = new List<Vector3>();
            Tweener t = Make(new Tweener(), cam, duration, () =>
            {
                start = tr.localRotation;
                int n = Math.Max(2, (int)Math.Ceiling(duration * vibrato));
                for (int i = 0; i < n - 1; i++)
                {
                    float a = fadeOut ? strength * (n - 1 - i) / (n - 1) : strength;
                    pts.Add(new Vector3(UnityEngine.Random.Range(-a, a), UnityEngine.Random.Range(-a, a), UnityEngine.Random.Range(-a, a)));
                }
                pts.Add(Vector3.zero);
            }, (e, loop) =>
            {
                float f = e * pts.Count;
                int i = Math.Min((int)f, pts.Count - 1);
                Vector3 from = i == 0 ? Vector3.zero : pts[i - 1];
                tr.localRotation = e == 1f ? start : start * Quaternion.Euler(Vector3.Lerp(from, pts[i], f - i));
            });
            t.ease = Ease.Linear;
            return t;
        }

        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        static T Make<T>(T t, object target, float duration, Action startup, Action<float, int> apply) where T : Tweener
        {
            t.target = target;
            t.duration = duration;
            t.startup = startup;
            t.apply = apply;
            return DOTween.Add(t);
        }

        static Tweener Vec(Transform tr, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 start = Vector3.zero;
            return Make(new Tweener(), tr, duration, () => start = get(),
                (e, loop) => set(e == 1f && loop == 0 ? end : start + (end - start) * (e + loop)));
        }

        static Tweener Axis(Transform tr, int axis, float end, float duration, bool local)
        {
            float start = 0f;
            return Make(new Tweener(), tr, duration, () =>
            {
                Vector3 p = local ? tr.localPosition : tr.position;
                start = axis == 0 ? p.x : axis == 1 ? p.y : p.z;
            }, (e, loop) =>
            {
                Vector3 p = local ? tr.localPosition : tr.position;
                float v = e == 1f && loop == 0 ? end : start + (end - start) * (e + loop);
                if (axis == 0)
                {
                    p.x = v;
                }
                else if (axis == 1)
                {
                    p.y = v;
                }
                else
                {
                    p.z = v;
                }
                if (local)
                {
                    tr.localPosition = p;
                }
                else
                {
                    tr.position = p;
                }
            });
        }

        static PathTweener Path(object target, Vector3[] wps, float duration, PathType type, Func<Vector3> get, Action<Vector3> set, Action<Quaternion> look)
        {
            var t = new PathTweener();
            var pts = new List<Vector3>();
            var len = new List<float>();
            return Make(t, target, duration, () =>
            {
                var w = new List<Vector3> { get() };
                w.AddRange(wps);
                pts.Add(w[0]);
                for (int i = 0; i + 1 < w.Count; i++)
                {
                    if (type == PathType.CatmullRom)
                    {
                        Vector3 a = i > 0 ? w[i - 1] : 2f * w[0] - w[1];
                        Vector3 d = i + 2 < w.Count ? w[i + 2] : 2f * w[i + 1] - w[i];
                        for (int k = 1; k < 10; k++)
                        {
                            pts.Add(CatmullRom(a, w[i], w[i + 1], d, k / 10f));
                        }
                    }
                    pts.Add(w[i + 1]);
                }
                len.Add(0f);
                for (int i = 1; i < pts.Count; i++)
                {
                    len.Add(len[i - 1] + Vector3.Distance(pts[i - 1], pts[i]));
                }
            }, (e, loop) =>
            {
                Vector3 pos = At(pts, len, e);
                set(pos + (pts[pts.Count - 1] - pts[0]) * loop);
                if (t.lookAhead > 0f)
                {
                    Vector3 dir = At(pts, len, Math.Min(e + t.lookAhead, 1f)) - pos;
                    if (dir.sqrMagnitude > 1e-8f)
                    {
                        look(Quaternion.LookRotation(dir));
                    }
                }
            });
        }

        static Vector3 CatmullRom(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
        {
            return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * (t * t) + (3f * b - a - 3f * c + d) * (t * t * t));
        }

        static Vector3 At(List<Vector3> pts, List<float> len, float e)
        {
            if (e >= 1f || pts.Count == 1)
            {
                return pts[pts.Count - 1];
            }
            float dist = e * len[len.Count - 1];
            int i = 1;
            while (i < pts.Count - 1 && len[i] < dist)
            {
                i++;
            }
            float seg = len[i] - len[i - 1];
            return seg > 0f ? Vector3.Lerp(pts[i - 1], pts[i], (dist - len[i - 1]) / seg) : pts[i];
        }
    }
}
