// Stand-in for DOTween's core (DG.Tweening): the tween list advanced once a frame, tweens, eases, loops.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCirc, OutCirc, InOutCirc }

    public enum LoopType { Restart, Yoyo, Incremental }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// This is empty in this stub. In DOTween, Init sets up its settings and the object that
        /// updates tweens; here the static tween list needs no setup.
        /// </summary>
        public static void Init()
        {
        }

        public static int Kill(object target)
        {
            int n = 0;
            foreach (Tween t in tweens)
            {
                if (t.alive && t.target == target)
                {
                    t.alive = false;
                    n++;
                }
            }
            return n;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        /// <summary>
        /// unscaledDt is ignored, so every tween advances by the scaled dt. DOTween can instead run
        /// a tween on unscaled time when SetUpdate asks for it.
        /// </summary>
        internal static void HostUpdate(float dt, float unscaledDt)
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                if (tweens[i].alive)
                {
                    tweens[i].Step(dt);
                }
            }
            tweens.RemoveAll(t => !t.alive);
        }

        internal static void HostReset()
        {
            tweens.Clear();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            double x = t;
            switch (ease)
            {
                case Ease.InSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
                case Ease.InQuad: return (float)(x * x);
                case Ease.OutQuad: return (float)(x * (2 - x));
                case Ease.InOutQuad: return (float)(x < 0.5 ? 2 * x * x : 1 - (2 - 2 * x) * (2 - 2 * x) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - x * x));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InOutCirc:
                    return (float)(x < 0.5 ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2 : (Math.Sqrt(1 - (2 - 2 * x) * (2 - 2 * x)) + 1) / 2);
                default: return t;
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool alive = true, started;

        internal abstract void Startup();

        internal abstract void Apply(float e, int loop);

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                alive = false;
                return;
            }
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += dt;
            int loop;
            float p;
            bool done = loops > 0 && elapsed >= duration * loops;
            if (done || duration <= 0f)
            {
                loop = Math.Max(loops, 1) - 1;
                p = 1f;
                done = true;
            }
            else
            {
                loop = (int)(elapsed / duration);
                p = (elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1f - p;
            }
            Apply(DOTween.Evaluate(ease, p), loopType == LoopType.Incremental ? loop : 0);
            if (done)
            {
                alive = false;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;

        internal override void Startup()
        {
            startup();
        }

        internal override void Apply(float e, int loop)
        {
            apply(e, loop);
        }
    }

    /// <summary>
    /// There is no way to append tweens, and Startup and Apply do nothing. A Sequence here only
    /// counts down its delay and duration, unlike DOTween's Sequence, which plays the tweens added
    /// to it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal override void Startup()
        {
        }

        internal override void Apply(float e, int loop)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }
}
