using System;

namespace XLua
{
    /// <summary>
    /// The generated wraps' Push helpers for the value types they return: each value goes to Lua as
    /// a userdata copy through ObjectTranslator.Push.
    /// </summary>
    public static class WrapPusherExtensions
    {
        public static void PushAnchorType(this ObjectTranslator translator, IntPtr L, AnchorType val)
        {
            translator.Push(L, val);
        }

        public static void PushUnityEngineVector3(this ObjectTranslator translator, IntPtr L, UnityEngine.Vector3 val)
        {
            translator.Push(L, val);
        }

        public static void PushDGTweeningEase(this ObjectTranslator translator, IntPtr L, DG.Tweening.Ease val)
        {
            translator.Push(L, val);
        }
    }
}
