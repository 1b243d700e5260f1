// Stand-in for DOTween (DG.Tweening): a small working replacement, not DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>A tween or sequence. Root tweens are driven by DOTween's runner; parts of a
    /// sequence are driven by their sequence.</summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        internal float duration;            // one loop
        internal int loops = 1;             // -1: forever
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool active = true;        // false once killed or completed
        internal bool isComplete;
        internal float elapsed;             // root only: time played
        bool started;
        int lastLoop;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Reads start values; called when the tween first plays.</summary>
        internal virtual void Startup() { }

        /// <summary>Shows the state at time t (0..duration) of one loop, with inc increments.</summary>
        internal abstract void Render(float t, int inc);

        /// <summary>Moves to position pos (0..FullDuration) over all loops.</summary>
        internal void Goto(float pos, int inc)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            int k = 0;
            float p = 0;
            if (duration > 0)
            {
                if (loops >= 0 && pos >= duration * loops)
                {
                    k = loops - 1;
                    p = duration;
                }
                else
                {
                    k = (int)(pos / duration);
                    p = pos - k * duration;
                }
            }
            // Crossing into another loop: finish the one left, then begin the new one.
            if (k > lastLoop)
            {
                Render(LoopTime(lastLoop, duration), Inc(lastLoop, inc));
                Render(LoopTime(k, 0), Inc(k, inc));
            }
            else if (k < lastLoop)
            {
                Render(LoopTime(lastLoop, 0), Inc(lastLoop, inc));
                Render(LoopTime(k, duration), Inc(k, inc));
            }
            lastLoop = k;
            Render(LoopTime(k, p), Inc(k, inc));
        }

        float LoopTime(int k, float p) => loopType == LoopType.Yoyo && k % 2 == 1 ? duration - p : p;

        int Inc(int k, int inc) => loopType == LoopType.Incremental ? inc + k : inc;
    }

    /// <summary>A tween of one value from its start (read when it first plays) to an end.</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;  // eased fraction, increments

        internal Tweener()
        {
            ease = Ease.OutQuad;
        }

        internal override void Startup() => startup?.Invoke();

        internal override void Render(float t, int inc) => apply(EaseCurve.Evaluate(ease, t, duration), inc);
    }

    /// <summary>Tweens and intervals played one after another.</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();
        readonly List<float> starts = new List<float>();
        float lastT;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            DOTween.Detach(t);
            if (t.loops < 0)
                t.loops = 1;
            parts.Add(t);
            starts.Add(duration);
            duration += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Render(float t, int inc)
        {
            float e = duration > 0 ? Mathf.Clamp01(EaseCurve.Evaluate(ease, t, duration)) * duration : 0;
            if (e >= lastT)
            {
                for (int i = 0; i < parts.Count; i++)
                    if (starts[i] <= e && starts[i] + parts[i].FullDuration >= lastT)
                        GotoPart(i, e, inc);
            }
            else
            {
                for (int i = parts.Count - 1; i >= 0; i--)
                    if (starts[i] <= lastT && starts[i] + parts[i].FullDuration >= e)
                        GotoPart(i, e, inc);
            }
            lastT = e;
        }

        void GotoPart(int i, float e, int inc)
        {
            Tween part = parts[i];
            part.Goto(Mathf.Clamp(e - starts[i], 0, part.FullDuration), inc);
        }
    }

    /// <summary>Waits in a coroutine until its tween completes or is killed.</summary>
    public class WaitForTweenCompletion : CustomYieldInstruction
    {
        readonly Tween tween;

        public WaitForTweenCompletion(Tween tween)
        {
            this.tween = tween;
        }

        public override bool keepWaiting => tween.active && !tween.isComplete;
    }
}
