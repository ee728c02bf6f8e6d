// Stand-in for DOTween (DG.Tweening): the tweens that the game calls. Each interpolates from the value
// at its start to its target over scaled time, advanced by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public class Tweener
    {
        internal static readonly List<Tweener> running = new List<Tweener>();

        readonly float duration;
        readonly Func<Action<float>> setup;
        Action<float> apply;
        float elapsed;
        int loops = 1, done;
        LoopType loopType;
        AnimationCurve ease;
        TweenCallback onComplete;
        bool over;

        /// <param name="setup">Reads the start value and gives the setter for a progress from 0 to 1.</param>
        internal Tweener(float duration, Func<Action<float>> setup)
        {
            this.duration = duration;
            this.setup = setup;
            running.Add(this);
        }

        /// <param name="loops">-1 loops for ever.</param>
        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tweener SetEase(AnimationCurve animCurve)
        {
            ease = animCurve;
            return this;
        }

        /// <summary>Called after the last loop, never for a killed tween unless killed completing.</summary>
        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Kill(bool complete = false)
        {
            if (over) return;
            over = true;
            running.Remove(this);
            if (!complete) return;
            Show(Math.Max(loops, 1) - 1, 1);
            onComplete?.Invoke();
        }

        internal static void Advance(float deltaTime)
        {
            foreach (Tweener t in running.ToArray())
                if (!t.over) t.Step(deltaTime);
        }

        void Step(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed >= duration)
            {
                elapsed -= duration;
                if (++done == loops)
                {
                    Kill(true);
                    return;
                }
            }
            Show(done, elapsed / duration);
        }

        // Yoyo runs every other loop backwards; without a curve the ease is DOTween's default, OutQuad.
        void Show(int loop, float t)
        {
            apply ??= setup();
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply(ease != null ? ease.Evaluate(t) : t * (2 - t));
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(Func<float> get, Action<float> set, float to, float duration)
        {
            return new Tweener(duration, () =>
            {
                float from = get();
                return p => set(from + (to - from) * p);
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return To(() => target.color.a, a => target.color.a = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(() => target.color.a, a => target.color.a = a, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return To(() => target.volume, v => target.volume = v, endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return To(() => target.localScale.x, x => target.localScale.x = x, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return To(() => target.localScale.y, y => target.localScale.y = y, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = from + (endValue - from) * p;
            });
        }

        /// <summary>Shakes the scale by punch, vibrato times, dying out back to the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            // The elasticity argument is ignored in this stub, unlike DOTween, where it sets how
            // far the scale swings past its start when bouncing back; here the shake is a sine of
            // vibrato half-waves whose size shrinks linearly to zero.
            return new Tweener(duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = from + punch * ((float)Math.Sin(p * Math.PI * vibrato) * (1 - p));
            });
        }
    }
}
