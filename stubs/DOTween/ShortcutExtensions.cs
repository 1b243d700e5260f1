// Stand-in for DOTween (DG.Tweening): a small working replacement, not DOTween's code.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Chainable tween settings.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops: -1 plays forever; a tween plays at least once.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }
    }

    /// <summary>Tweens on engine objects; each one's target is the component it moves.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's DOKill also takes an optional complete flag that first sends the tweens to
        /// their end before killing them; this stub has no such flag.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition, v => target.localPosition = v, endValue, duration, target,
                (a, b, x) => Snap(Lerp(a, b, x), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, target, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, target, DOTween.Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, target, Lerp);
        }

        /// <summary>Fast: each axis the short way round; FastBeyond360: the full angle;
        /// LocalAxisAdd/WorldAxisAdd: endValue is added to the start rotation on local/parent axes.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 startEuler = Vector3.zero, change = Vector3.zero;
            Quaternion startRot = Quaternion.identity;
            return DOTween.Make(target, duration, () =>
            {
                startRot = target.localRotation;
                startEuler = target.localEulerAngles;
                change = endValue;
                if (mode == RotateMode.Fast)
                    change = new Vector3(Short(endValue.x - startEuler.x), Short(endValue.y - startEuler.y), Short(endValue.z - startEuler.z));
                else if (mode == RotateMode.FastBeyond360)
                    change = new Vector3(endValue.x - startEuler.x, endValue.y - startEuler.y, endValue.z - startEuler.z);
            }, (e, inc) =>
            {
                Vector3 d = Scale(change, e + inc);
                if (mode == RotateMode.LocalAxisAdd)
                    target.localRotation = startRot * Quaternion.Euler(d);
                else if (mode == RotateMode.WorldAxisAdd)
                    target.localRotation = Quaternion.Euler(d) * startRot;
                else
                    target.localRotation = Quaternion.Euler(new Vector3(startEuler.x + d.x, startEuler.y + d.y, startEuler.z + d.z));
            });
        }

        /// <summary>Rotates by byValue, adding each step's change to the current rotation, so
        /// several may run on one transform at once.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            float done = 0;
            return DOTween.Make(target, duration, () => done = 0, (e, inc) =>
            {
                Quaternion step = Quaternion.Euler(Scale(byValue, e + inc - done));
                done = e + inc;
                target.localRotation = mode == RotateMode.WorldAxisAdd ? step * target.localRotation : target.localRotation * step;
            });
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration, snapping);
        }

        /// <summary>Moves in a line to endValue while rising and falling numJumps times by
        /// jumpPower (a parabola each), landing at endValue.</summary>
        static Sequence Jump(Transform target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue,
            float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1)
                numJumps = 1;
            Tweener move = DOTween.Make(getter, setter, endValue, duration, target, (a, b, x) =>
            {
                float u = x * numJumps - Mathf.Floor(x * numJumps);
                Vector3 p = Lerp(a, b, x);
                p.y += jumpPower * 4 * u * (1 - u);
                return Snap(p, snapping);
            }).SetEase(Ease.Linear);
            Sequence s = DOTween.Sequence().Append(move);
            s.target = target;
            return s;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Make(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, target,
                (a, b, x) => new Vector2(a.x + (b.x - a.x) * x, a.y + (b.y - a.y) * x));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, target, DOTween.Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            Tweener t = DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
            t.target = target;
            return t;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float x)
        {
            return new Vector3(a.x + (b.x - a.x) * x, a.y + (b.y - a.y) * x, a.z + (b.z - a.z) * x);
        }

        static Vector3 Scale(Vector3 v, float x)
        {
            return new Vector3(v.x * x, v.y * x, v.z * x);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        /// <summary>An angle difference brought into -180..180.</summary>
        static float Short(float d)
        {
            d %= 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }
    }
}
