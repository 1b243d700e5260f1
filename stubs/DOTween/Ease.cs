// Stand-in for DOTween (DG.Tweening): a small working replacement, not DOTween's code.
using System;

namespace DG.Tweening
{
    /// <summary>Ease curves; Unset means the default (OutQuad).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        /// <summary>
        /// Unlike DOTween, this stub has no Flash, InFlash, OutFlash or InOutFlash eases, nor
        /// DOTween's internal ones.
        /// </summary>
        InBounce, OutBounce, InOutBounce,
    }

    /// <summary>The standard (Penner) easing equations over a fraction 0..1.</summary>
    static class EaseCurve
    {
        /// <summary>
        /// The Back overshoot is fixed here, whereas DOTween takes an overshoot per tween, with
        /// this value as its default.
        /// </summary>
        const double Back = 1.70158, BackInOut = Back * 1.525;

        /// <summary>Eased fraction at time t of duration; a zero duration is at its end.</summary>
        internal static float Evaluate(Ease ease, float t, float duration)
        {
            return duration > 0 ? (float)Apply(ease, t / duration) : 1f;
        }

        static double Apply(Ease ease, double x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1 - Math.Cos(x * Math.PI / 2);
                case Ease.OutSine: return Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return -(Math.Cos(Math.PI * x) - 1) / 2;
                case Ease.InQuad: return In(x, 2);
                // Unset always gives OutQuad here, whereas DOTween uses its settable default ease,
                // which is OutQuad unless changed.
                case Ease.Unset:
                case Ease.OutQuad: return Out(x, 2);
                case Ease.InOutQuad: return InOut(x, 2);
                case Ease.InCubic: return In(x, 3);
                case Ease.OutCubic: return Out(x, 3);
                case Ease.InOutCubic: return InOut(x, 3);
                case Ease.InQuart: return In(x, 4);
                case Ease.OutQuart: return Out(x, 4);
                case Ease.InOutQuart: return InOut(x, 4);
                case Ease.InQuint: return In(x, 5);
                case Ease.OutQuint: return Out(x, 5);
                case Ease.InOutQuint: return InOut(x, 5);
                case Ease.InExpo: return x <= 0 ? 0 : Math.Pow(2, 10 * x - 10);
                case Ease.OutExpo: return x >= 1 ? 1 : 1 - Math.Pow(2, -10 * x);
                case Ease.InOutExpo:
                    if (x <= 0 || x >= 1)
                        return x <= 0 ? 0 : 1;
                    return x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2;
                case Ease.InCirc: return 1 - Math.Sqrt(1 - x * x);
                case Ease.OutCirc: return Math.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InOutCirc:
                    return x < 0.5 ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * x + 2, 2)) + 1) / 2;
                case Ease.InElastic:
                    if (x <= 0 || x >= 1)
                        return x <= 0 ? 0 : 1;
                    return -Math.Pow(2, 10 * x - 10) * Math.Sin((x * 10 - 10.75) * 2 * Math.PI / 3);
                case Ease.OutElastic:
                    if (x <= 0 || x >= 1)
                        return x <= 0 ? 0 : 1;
                    return Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * 2 * Math.PI / 3) + 1;
                case Ease.InOutElastic:
                    if (x <= 0 || x >= 1)
                        return x <= 0 ? 0 : 1;
                    double s = Math.Sin((20 * x - 11.125) * 2 * Math.PI / 4.5);
                    return x < 0.5 ? -(Math.Pow(2, 20 * x - 10) * s) / 2 : Math.Pow(2, -20 * x + 10) * s / 2 + 1;
                case Ease.InBack: return (Back + 1) * x * x * x - Back * x * x;
                case Ease.OutBack: return 1 + (Back + 1) * Math.Pow(x - 1, 3) + Back * Math.Pow(x - 1, 2);
                case Ease.InOutBack:
                    return x < 0.5
                        ? Math.Pow(2 * x, 2) * ((BackInOut + 1) * 2 * x - BackInOut) / 2
                        : (Math.Pow(2 * x - 2, 2) * ((BackInOut + 1) * (x * 2 - 2) + BackInOut) + 2) / 2;
                case Ease.InBounce: return 1 - OutBounce(1 - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5 ? (1 - OutBounce(1 - 2 * x)) / 2 : (1 + OutBounce(2 * x - 1)) / 2;
                default: throw new ArgumentOutOfRangeException(nameof(ease), ease, null);
            }
        }

        static double In(double x, int p) => Math.Pow(x, p);

        static double Out(double x, int p) => 1 - Math.Pow(1 - x, p);

        static double InOut(double x, int p) => x < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(x, p) : 1 - Math.Pow(-2 * x + 2, p) / 2;

        static double OutBounce(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d)
                return n * x * x;
            if (x < 2 / d)
                return n * (x -= 1.5 / d) * x + 0.75;
            if (x < 2.5 / d)
                return n * (x -= 2.25 / d) * x + 0.9375;
            return n * (x -= 2.625 / d) * x + 0.984375;
        }
    }
}
