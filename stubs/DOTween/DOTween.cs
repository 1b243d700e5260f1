// Stand-in for DOTween (DG.Tweening): a small working replacement, not DOTween's code.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The hidden [DOTween] object's component: advances every tween each frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>Ends, without completing, every playing tween whose id or target is targetOrId.</summary>
        public static int Kill(object targetOrId)
        {
            if (targetOrId == null)
                return 0;
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))
                {
                    Remove(t);
                    count++;
                }
            }
            return count;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, null, Lerp);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, null, Lerp);
        }

        /// <summary>Tweens only the alpha of a color, leaving the rest as it is at each step.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Make(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration, null, Lerp);
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            object target, Func<T, T, float, T> lerp)
        {
            T start = default;
            return Make(target, duration, () => start = getter(), (e, inc) => setter(lerp(start, endValue, e + inc)));
        }

        // startup reads the start values when the tween first plays; apply shows an eased fraction.
        internal static Tweener Make(object target, float duration, Action startup, Action<float, int> apply)
        {
            return Add(new Tweener { target = target, duration = duration, startup = startup, apply = apply });
        }

        internal static T Add<T>(T t) where T : Tween
        {
            // A destroyed runner (e.g. after StandIn.Reset) takes its tweens with it.
            if (runner == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Detach(Tween t)
        {
            tweens.Remove(t);
        }

        internal static void Remove(Tween t)
        {
            if (tweens.Remove(t))
                t.active = false;
        }

        /// <summary>Advances every root tween by dt; completes those that reach their end.</summary>
        internal static void Step(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                    continue;
                // As DOTween's safe mode: a tween whose target was destroyed, or that throws, ends.
                if (t.target is UnityEngine.Object o && o == null)
                {
                    Remove(t);
                    continue;
                }
                try
                {
                    t.elapsed += dt;
                    // Frame times summed in floats may fall a hair short of the end.
                    if (t.elapsed + 1e-5f >= t.FullDuration)
                        t.elapsed = t.FullDuration;
                    t.Goto(Math.Min(t.elapsed, t.FullDuration), 0);
                    if (t.elapsed >= t.FullDuration && t.active)
                    {
                        Remove(t);
                        t.isComplete = true;
                        t.onComplete?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    Remove(t);
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
                }
            }
        }

        internal static float Lerp(float a, float b, float x)
        {
            return a + (b - a) * x;
        }

        internal static Color Lerp(Color a, Color b, float x)
        {
            return new Color(a.r + (b.r - a.r) * x, a.g + (b.g - a.g) * x, a.b + (b.b - a.b) * x, a.a + (b.a - a.a) * x);
        }
    }
}
