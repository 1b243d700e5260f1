/*
 * Exposes FollowTouch objects to Lua scripts through xLua. __Register builds the type's tables:
 * three instance methods, eleven field getters, eleven field setters, and a constructor on the
 * class table. Each callback is a static function that Lua calls with the target object at stack
 * index 1 and any argument from index 2 on. It finds the ObjectTranslator for that Lua state,
 * converts the stack values to C# types, runs the member and pushes any result. A C# exception
 * inside a callback is caught and raised as a Lua error carrying the exception text.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using UnityEngine;
    using XLua;
    /// <summary>
    /// Binding class for FollowTouch; it holds no fields, and all of its callbacks are static
    /// functions keyed by Lua state.
    /// </summary>
    public class FollowTouchWrap
    {
        public FollowTouchWrap()
        {
        }

        /// <summary>
        /// Must run for a Lua state before scripts can reach FollowTouch members by name; the names
        /// registered here are the only ones Lua sees.
        /// </summary>
        public static void __Register(IntPtr L)
        {
            // Each Lua state has its own translator, which owns the mapping between C# objects and
            // Lua userdata, so it is looked up from L rather than cached.
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            Type type = typeof(FollowTouch);
            // The counts passed here (0 metamethods, 3 methods, 11 getters, 11 setters) size the
            // tables for the registrations below and should match them if a member is added or
            // removed.
            Utils.BeginObjectRegister(type, L, objectTranslator, 0, 3, 11, 11, -1);
            // Index -3 is the methods table set up by BeginObjectRegister; these entries are
            // called as obj:Name(...).
            Utils.RegisterFunc(L, -3, "DoTouch", _m_DoTouch);
            Utils.RegisterFunc(L, -3, "TouchBegin", _m_TouchBegin);
            Utils.RegisterFunc(L, -3, "Restore", _m_Restore);
            // Index -2 is the getter table; reading obj.Name in Lua calls the matching _g_get_
            // function.
            Utils.RegisterFunc(L, -2, "BeforeDestroy", _g_get_BeforeDestroy);
            Utils.RegisterFunc(L, -2, "m_xLength", _g_get_m_xLength);
            Utils.RegisterFunc(L, -2, "m_yLength", _g_get_m_yLength);
            Utils.RegisterFunc(L, -2, "m_xSpring", _g_get_m_xSpring);
            Utils.RegisterFunc(L, -2, "m_ySpring", _g_get_m_ySpring);
            Utils.RegisterFunc(L, -2, "m_pos", _g_get_m_pos);
            Utils.RegisterFunc(L, -2, "m_type", _g_get_m_type);
            Utils.RegisterFunc(L, -2, "m_increment", _g_get_m_increment);
            Utils.RegisterFunc(L, -2, "m_tweenMove", _g_get_m_tweenMove);
            Utils.RegisterFunc(L, -2, "m_tweenMoveTime", _g_get_m_tweenMoveTime);
            Utils.RegisterFunc(L, -2, "m_tweenMoveEase", _g_get_m_tweenMoveEase);
            // Index -1 is the setter table; assigning obj.Name = value calls the matching _s_set_
            // function with the value at stack index 2.
            Utils.RegisterFunc(L, -1, "BeforeDestroy", _s_set_BeforeDestroy);
            Utils.RegisterFunc(L, -1, "m_xLength", _s_set_m_xLength);
            Utils.RegisterFunc(L, -1, "m_yLength", _s_set_m_yLength);
            Utils.RegisterFunc(L, -1, "m_xSpring", _s_set_m_xSpring);
            Utils.RegisterFunc(L, -1, "m_ySpring", _s_set_m_ySpring);
            Utils.RegisterFunc(L, -1, "m_pos", _s_set_m_pos);
            Utils.RegisterFunc(L, -1, "m_type", _s_set_m_type);
            Utils.RegisterFunc(L, -1, "m_increment", _s_set_m_increment);
            Utils.RegisterFunc(L, -1, "m_tweenMove", _s_set_m_tweenMove);
            Utils.RegisterFunc(L, -1, "m_tweenMoveTime", _s_set_m_tweenMoveTime);
            Utils.RegisterFunc(L, -1, "m_tweenMoveEase", _s_set_m_tweenMoveEase);
            // All the trailing nulls mean no extra index or new-index handlers, so only the names
            // registered above resolve on an instance.
            Utils.EndObjectRegister(type, L, objectTranslator, null, null, null, null, null);
            // Sets __CreateInstance as the constructor on the class table; no static getters or
            // setters are registered (both counts are 0).
            Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
            Utils.EndClassRegister(type, L, objectTranslator);
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                // The stack holds only the class table itself when the call has no arguments, so
                // any argument leads to the invalid-arguments error below.
                if (LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    FollowTouch obj = new FollowTouch();
                    // Pushes the new object as one Lua value, matching the return count of 1.
                    objectTranslator.Push(L, obj);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // The message carries the whole exception text, including its stack trace, so Lua
                // callers see where the C# side failed.
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            // Reached only when the argument count is not 1, so no object is created.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to FollowTouch constructor!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_DoTouch(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                // If index 1 is not a FollowTouch the cast throws InvalidCastException, and a null
                // object makes the call below throw; both land in the catch and become Lua errors.
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                Vector3 pos;
                objectTranslator.Get(L, 2, out pos);
                FollowTouch.TouchType touchType;
                // The enum is read through the translator, which decides how a Lua value maps to
                // TouchType.
                objectTranslator.Get(L, 3, out touchType);
                followTouch.DoTouch(pos, touchType);
                return 0;
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_TouchBegin(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                Vector3 worldPos;
                objectTranslator.Get(L, 2, out worldPos);
                followTouch.TouchBegin(worldPos);
                return 0;
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_Restore(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                int count = LuaDLL.Lua.lua_gettop(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // The type check rejects numeric strings, since lua_type reports them as strings:
                // obj:Restore(0.5) gives count 2 and a number, so Restore(0.5f) runs, while
                // obj:Restore("0.5") falls through to the invalid-arguments error.
                if (count == 2 && LuaTypes.LUA_TNUMBER == LuaDLL.Lua.lua_type(L, 2))
                {
                    // lua_tonumber returns a double, so the duration is narrowed to float here.
                    float duration = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    followTouch.Restore(duration);
                    return 0;
                }
                else if (count == 1)
                {
                    // 0.2 seconds is the default used when Lua passes no duration.
                    followTouch.Restore(0.2f);
                    return 0;
                }
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            // Reached for any other shape of call, such as three arguments or a non-number second
            // argument.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to FollowTouch.Restore!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_BeforeDestroy(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // The delegate field goes through the translator's generic Push, since it is not a
                // plain number or bool.
                objectTranslator.Push(L, followTouch.BeforeDestroy);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_xLength(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // The float field is widened to a Lua number (double) when pushed.
                LuaDLL.Lua.lua_pushnumber(L, followTouch.m_xLength);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_yLength(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                LuaDLL.Lua.lua_pushnumber(L, followTouch.m_yLength);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_xSpring(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                LuaDLL.Lua.lua_pushnumber(L, followTouch.m_xSpring);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_ySpring(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                LuaDLL.Lua.lua_pushnumber(L, followTouch.m_ySpring);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_pos(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // Vector3 uses the translator's dedicated Vector3 push instead of the generic Push
                // used for other struct and enum fields.
                objectTranslator.PushUnityEngineVector3(L, followTouch.m_pos);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_type(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // The nested Type enum goes through the generic Push, which decides how enums
                // appear in Lua.
                objectTranslator.Push(L, followTouch.m_type);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_increment(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                LuaDLL.Lua.lua_pushnumber(L, followTouch.m_increment);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_tweenMove(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // Pushed as a real Lua boolean, so Lua tests on it behave as for true and false.
                LuaDLL.Lua.lua_pushboolean(L, followTouch.m_tweenMove);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_tweenMoveTime(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                LuaDLL.Lua.lua_pushnumber(L, followTouch.m_tweenMoveTime);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_m_tweenMoveEase(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // The tween ease enum has its own typed push method on the translator.
                objectTranslator.PushDGTweeningEase(L, followTouch.m_tweenMoveEase);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_BeforeDestroy(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // GetDelegate turns the Lua value at index 2 into an EventBeforeDestroy delegate,
                // so a Lua function can be called back from C#.
                followTouch.BeforeDestroy = objectTranslator.GetDelegate<FollowTouch.EventBeforeDestroy>(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_xLength(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // lua_tonumber converts numeric strings and yields 0 for anything else, so
                // obj.m_xLength = "3" stores 3 and obj.m_xLength = "abc" stores 0; the double is
                // then narrowed to float.
                followTouch.m_xLength = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_yLength(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // Same conversion as m_xLength: a value that cannot be read as a number becomes 0
                // rather than an error.
                followTouch.m_yLength = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_xSpring(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // Spring values follow the same rule, so a wrong type silently sets the spring to
                // 0.
                followTouch.m_xSpring = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_ySpring(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // Narrowed from double to float, so a value such as 0.1 is stored as the nearest
                // float.
                followTouch.m_ySpring = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_pos(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                Vector3 v;
                // The Vector3 is read through the translator, so the Lua value must be something
                // it can convert to a Vector3.
                objectTranslator.Get(L, 2, out v);
                followTouch.m_pos = v;
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_type(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                FollowTouch.Type v;
                // Read through the translator like the TouchType argument of DoTouch, then stored
                // on the object.
                objectTranslator.Get(L, 2, out v);
                followTouch.m_type = v;
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_increment(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // A non-number value becomes 0 here, which stores an increment of zero.
                followTouch.m_increment = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_tweenMove(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // Uses Lua truth rules: only nil and false give false, so assigning 0 or an empty
                // string sets m_tweenMove to true.
                followTouch.m_tweenMove = LuaDLL.Lua.lua_toboolean(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_tweenMoveTime(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                // The tween time is narrowed to float; as with the other numeric setters, an
                // unconvertible value stores 0.
                followTouch.m_tweenMoveTime = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_m_tweenMoveEase(IntPtr L)
        {
            try
            {
                ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
                FollowTouch followTouch = (FollowTouch)objectTranslator.FastGetCSObj(L, 1);
                DG.Tweening.Ease v;
                // Read as the tween library's Ease enum through the translator before being
                // stored.
                objectTranslator.Get(L, 2, out v);
                followTouch.m_tweenMoveEase = v;
            }
            catch (Exception ex)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + ex);
            }
            return 0;
        }
    }
}
