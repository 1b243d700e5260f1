/*
 * Exposes MoreGameButtonScript to Lua by registering static callbacks for its Show and Hide
 * methods and for read and write access to seven of its members. __Register must run for a Lua
 * state before scripts there can use the type. Every callback first finds the ObjectTranslator
 * that belongs to the Lua state and takes the target instance from stack slot 1. A callback then
 * either pushes one result and returns 1, or assigns the value in slot 2 and returns 0. Any C#
 * exception becomes a Lua error through luaL_error, so errors do not cross the native boundary as
 * exceptions.
 */
namespace XLua.CSObjectWrap
{
    using System;

    /// <summary>
    /// 这是自动生成的适配代码，不要修改它!
    /// 提供MoreGameButtonScript的C#->lua输出适配器
    /// </summary>
    public class MoreGameButtonScriptWrap
    {
        /// <summary>
        /// Holds no state; every member that Lua reaches is static and works only on the instance
        /// and arguments it finds on the Lua stack.
        /// </summary>
        public MoreGameButtonScriptWrap()
        {
        }

        /// <summary>
        /// 将MoreGameButtonScript注册到lua环境
        /// </summary>
        /// <param name="L">lua环境指针</param>
        public static void __Register(System.IntPtr L)
        {
			// The same Type value keys both the object registration and the class registration
			// below, so both describe one Lua-side type.
			System.Type type = typeof(MoreGameButtonScript);
            // Each Lua state has its own translator, which converts values between the Lua stack
            // and C# objects; every callback below looks it up again the same way.
            ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
            // The counts 2, 7 and 7 match the registrations that follow: two methods, seven
            // getters and seven setters. Keep them in step when a member is added or removed.
            Utils.BeginObjectRegister(type, L, tr, 0, 2, 7, 7, -1);
            // Methods go under METHOD_IDX and are called on an instance with the colon form, so
            // the instance arrives in slot 1.
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "Show", _m_Show);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "Hide", _m_Hide);
            // Each getter name is also registered as a setter below, so reading obj.zh runs
            // _g_get_zh and writing obj.zh runs _s_set_zh.
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "zh", _g_get_zh);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "en", _g_get_en);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnClick", _g_get_OnClick);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "DefaultIcon", _g_get_DefaultIcon);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "DefaultURL", _g_get_DefaultURL);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "clickSound", _g_get_clickSound);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "popupSound", _g_get_popupSound);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "zh", _s_set_zh);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "en", _s_set_en);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnClick", _s_set_OnClick);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "DefaultIcon", _s_set_DefaultIcon);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "DefaultURL", _s_set_DefaultURL);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "clickSound", _s_set_clickSound);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "popupSound", _s_set_popupSound);
            Utils.EndObjectRegister(type, L, tr, null, null, null,null, null);
            // __CreateInstance is handed over here as the constructor for the class-level table.
            Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
            Utils.EndClassRegister(type, L, tr);
        }

		/// <summary>
		/// 创建MoreGameButtonScript
		/// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            try {
			    ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                // Only a stack that holds exactly one value builds an object, so the constructor
                // takes no arguments from Lua. Any other stack size skips this block and reaches
                // the invalid-arguments error below.
                if (XLua.LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    MoreGameButtonScript gen_ret = new MoreGameButtonScript();
					tr.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(System.Exception e)
            {
                // The exception is appended whole, so its message and stack trace reach the Lua
                // error text.
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to MoreGameButtonScript constructor!");
            
        }
		
		
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_Show(System.IntPtr L)
        {
            try {
			    ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                // Slot 1 is the object that Show was called on; the cast throws if it is some
                // other type, and the catch turns that into a Lua error.
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
            
            
                // The count includes the object itself, so 2 means one user argument and 1 means
                // none.
                int gen_param_count = XLua.LuaDLL.Lua.lua_gettop(L);
            
                // With obj:Show(fn) the count is 2 and fn must convert to System.Action. With
                // obj:Show(5) the count is 2 but the check fails and the count is not 1, so the
                // call falls through to the invalid-arguments error.
                if(gen_param_count == 2&& tr.Assignable<System.Action>(L, 2))
                {
                    // GetDelegate wraps the Lua value so that Show can call it as an ordinary C#
                    // Action.
                    System.Action _onClickClose = tr.GetDelegate<System.Action>(L, 2);
                    
                        var gen_ret = gen_to_be_invoked.Show( _onClickClose );
                    // Show's return value is pushed back as the single Lua result.
                    tr.Push(L, gen_ret);
                    
                    
                    return 1;
                }
                // A bare obj:Show() comes here and passes null for the close callback.
                if(gen_param_count == 1)
                {
                    
                        var gen_ret = gen_to_be_invoked.Show( null );
                    tr.Push(L, gen_ret);
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception e)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            // Reached when the argument count is neither 1 nor 2, or when the single argument is
            // not a valid Action.
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to MoreGameButtonScript.Show!");
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_Hide(System.IntPtr L)
        {
            try {
			    ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                // Hide does not check how many arguments were passed; any extra values after the
                // object are ignored.
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
            
            
                
                {
                    
                        // The block always returns, so unlike Show there is no fallback error
                        // after the try.
                        var gen_ret = gen_to_be_invoked.Hide(  );
                    tr.Push(L, gen_ret);
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception e)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            
        }
        
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_zh(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // Getters push exactly one value and report 1 result; a cast or lookup failure
                // goes to the catch and returns the Lua error instead.
                tr.Push(L, gen_to_be_invoked.zh);
			
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_en(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                tr.Push(L, gen_to_be_invoked.en);
			
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_OnClick(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // The stored Action is pushed back to Lua as it is held on the object.
                tr.Push(L, gen_to_be_invoked.OnClick);
			
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_DefaultIcon(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                tr.Push(L, gen_to_be_invoked.DefaultIcon);
			
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_DefaultURL(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // DefaultURL goes through lua_pushstring rather than the translator, so Lua
                // receives a plain string.
                XLua.LuaDLL.Lua.lua_pushstring(L, gen_to_be_invoked.DefaultURL);
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_clickSound(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                tr.Push(L, gen_to_be_invoked.clickSound);
			
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_popupSound(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                tr.Push(L, gen_to_be_invoked.popupSound);
			
			} catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_zh(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // GetObject converts slot 2 to a RawImage before the cast; setters push nothing
                // and so return 0.
                gen_to_be_invoked.zh = (UnityEngine.UI.RawImage)tr.GetObject(L, 2, typeof(UnityEngine.UI.RawImage));
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_en(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // Same conversion as the zh setter, applied to the en member.
                gen_to_be_invoked.en = (UnityEngine.UI.RawImage)tr.GetObject(L, 2, typeof(UnityEngine.UI.RawImage));
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_OnClick(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // The Lua value in slot 2 is converted to an Action and replaces whatever OnClick
                // held before.
                gen_to_be_invoked.OnClick = tr.GetDelegate<System.Action>(L, 2);
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_DefaultIcon(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // Slot 2 must convert to a Texture2D; the cast throws otherwise, and the catch
                // reports it as a Lua error.
                gen_to_be_invoked.DefaultIcon = (UnityEngine.Texture2D)tr.GetObject(L, 2, typeof(UnityEngine.Texture2D));
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_DefaultURL(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // The string is read directly from slot 2 with lua_tostring, which matches the way
                // the DefaultURL getter pushes it.
                gen_to_be_invoked.DefaultURL = XLua.LuaDLL.Lua.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_clickSound(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // Slot 2 is converted to an AudioClip in the same way as the other object-valued
                // setters.
                gen_to_be_invoked.clickSound = (UnityEngine.AudioClip)tr.GetObject(L, 2, typeof(UnityEngine.AudioClip));
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_popupSound(System.IntPtr L)
        {
            try {
                ObjectTranslator tr = ObjectTranslatorPool.Instance.Find(L);
                MoreGameButtonScript gen_to_be_invoked = (MoreGameButtonScript)tr.FastGetCSObj(L, 1);
                // Same AudioClip conversion as clickSound, stored in popupSound.
                gen_to_be_invoked.popupSound = (UnityEngine.AudioClip)tr.GetObject(L, 2, typeof(UnityEngine.AudioClip));
            
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
	}
}
