/*
 * Exposes the AnchorType enum to Lua through xLua. __Register gives enum instances a metatable
 * with no members, then fills a class table with the nine named values and a __CastFrom converter.
 * Lua code calls __CastFrom with a number or a member name, and it pushes the matching AnchorType
 * or raises a Lua error. __Register must run for a Lua state before Lua code there can reach these
 * entries.
 */
using XLua;
using System;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class AnchorTypeWrap
    {
		private static LuaDLL.lua_CSFunction cachedCastFrom;
		
		public AnchorTypeWrap()
		{
		}
		
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// Every member count here is zero, so no methods, getters or setters are passed to
			// EndObjectRegister, and Lua sees enum instances with no members of their own.
			Utils.BeginObjectRegister(typeof(AnchorType), L, translator, 0, 0, 0, 0, -1);
			Utils.EndObjectRegister(typeof(AnchorType), L, translator, null, null,
			    null, null, null);

            // The class field count of 10 matches the nine values registered below plus
            // __CastFrom.
            Utils.BeginClassRegister(typeof(AnchorType), L, null, 10, 0, 0);
            Utils.RegisterObject(L, translator, -4, "BottomLeft", AnchorType.BottomLeft);
            Utils.RegisterObject(L, translator, -4, "BottomRight", AnchorType.BottomRight);
            Utils.RegisterObject(L, translator, -4, "TopRight", AnchorType.TopRight);
            Utils.RegisterObject(L, translator, -4, "Center", AnchorType.Center);
            Utils.RegisterObject(L, translator, -4, "Left", AnchorType.Left);
            Utils.RegisterObject(L, translator, -4, "Top", AnchorType.Top);
            Utils.RegisterObject(L, translator, -4, "Bottom", AnchorType.Bottom);
            Utils.RegisterObject(L, translator, -4, "Right", AnchorType.Right);
            Utils.RegisterObject(L, translator, -4, "TopLeft", AnchorType.TopLeft);

			
			Utils.RegisterFunc(L, -4, "__CastFrom", __CastFrom);
            Utils.EndClassRegister(typeof(AnchorType), L, translator);
        }
		
		/// <summary>
		/// The attribute marks this static method as a native callback, which ahead-of-time
		/// compiled platforms need so that Lua can call into C#.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CastFrom(IntPtr L)
		{
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// Only argument 1 is read, and any further arguments are ignored.
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
                // The integer is cast without any range check, so a number that matches no named
                // member still yields an AnchorType holding that number.
                translator.PushAnchorType(L, (AnchorType)LuaAPI.xlua_tointeger(L, 1));
            }
            else if (lua_type == LuaTypes.LUA_TSTRING)
			{
                // Names are tested in this order and must match exactly, so "topleft" falls
                // through to the error branch.
                if(LuaAPI.xlua_is_eq_str(L, 1, "BottomLeft"))
                {
                    translator.PushAnchorType(L, AnchorType.BottomLeft);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "BottomRight"))
                {
                    translator.PushAnchorType(L, AnchorType.BottomRight);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "TopRight"))
                {
                    translator.PushAnchorType(L, AnchorType.TopRight);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Center"))
                {
                    translator.PushAnchorType(L, AnchorType.Center);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Left"))
                {
                    translator.PushAnchorType(L, AnchorType.Left);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Top"))
                {
                    translator.PushAnchorType(L, AnchorType.Top);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Bottom"))
                {
                    translator.PushAnchorType(L, AnchorType.Bottom);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Right"))
                {
                    translator.PushAnchorType(L, AnchorType.Right);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "TopLeft"))
                {
                    translator.PushAnchorType(L, AnchorType.TopLeft);
                }
				else
				{
				    // luaL_error raises a Lua error rather than returning normally, and the return
				    // statement only satisfies C#.
				    return LuaAPI.luaL_error(L, "invalid string for AnchorType!");
				}
            }
            else
			{
                return LuaAPI.luaL_error(L, "invalid lua type for AnchorType! Expect number or string, got + " + lua_type);
            }
			
			// The single pushed enum value is the function's one result.
			return 1;
		}
		
		
    }
}
