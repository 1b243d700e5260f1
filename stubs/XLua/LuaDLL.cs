// Stand-in for the xLua runtime (XLua): a small replacement over KeraLua (Lua 5.4), not xLua's code.
// The raw Lua calls that the generated wraps make, plus the type codes and marker attributes.
using System;
using KLua = KeraLua.Lua;
using LuaType = KeraLua.LuaType;

namespace XLua
{
    // Lua's type codes, as lua_type returns them (only the ones the wraps test for).
    public enum LuaTypes
    {
        LUA_TBOOLEAN = 1,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
    }

    public enum GenFlag
    {
        No = 0,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class HotfixAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        // luaL_error never unwinds: it records the message here, and the C# function's adapter
        // hands it to the Lua trampoline, which raises it once the C# frames are gone.
        [ThreadStatic] internal static string pendingError;

        static KLua S(IntPtr L)
        {
            return ObjectTranslatorPool.Instance.Find(L).State(L);
        }

        public static int lua_gettop(IntPtr L)
        {
            return S(L).GetTop();
        }

        public static LuaTypes lua_type(IntPtr L, int index)
        {
            return (LuaTypes)(int)S(L).Type(index);
        }

        public static bool lua_toboolean(IntPtr L, int index)
        {
            return S(L).ToBoolean(index);
        }

        public static double lua_tonumber(IntPtr L, int index)
        {
            return S(L).ToNumber(index);
        }

        public static string lua_tostring(IntPtr L, int index)
        {
            return ObjectTranslator.ToText(S(L), index);
        }

        public static void lua_pushnumber(IntPtr L, double number)
        {
            S(L).PushNumber(number);
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            S(L).PushBoolean(value);
        }

        public static void lua_pushstring(IntPtr L, string str)
        {
            KLua s = S(L);
            if (str == null)
                s.PushNil();
            else
                s.PushString(str);
        }

        public static int xlua_tointeger(IntPtr L, int index)
        {
            KLua s = S(L);
            return s.IsInteger(index) ? (int)s.ToInteger(index) : (int)s.ToNumber(index);
        }

        public static void xlua_pushinteger(IntPtr L, int value)
        {
            S(L).PushInteger(value);
        }

        public static bool xlua_is_eq_str(IntPtr L, int index, string str)
        {
            KLua s = S(L);
            return s.Type(index) == LuaType.String && s.ToString(index, false) == str;
        }

        public static int luaL_error(IntPtr L, string message)
        {
            pendingError = message ?? "error";
            return 0;
        }
    }
}
