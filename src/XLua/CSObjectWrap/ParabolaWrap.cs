#if USE_UNI_LUA
using LuaAPI = UniLua.Lua;
using RealStatePtr = UniLua.ILuaState;
using LuaCSFunction = UniLua.CSharpFunctionDelegate;
#else
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
#endif

using XLua;
using System.Collections.Generic;


namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    public class ParabolaWrap
    {
        
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(Parabola);
            Utils.BeginObjectRegister(type, L, translator, 0, 5, 10, 10);
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Run", _m_Run);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "EnableRotation", _m_EnableRotation);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetDistanceTo2Last", _m_GetDistanceTo2Last);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetMovePercentage", _m_GetMovePercentage);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnPlayFinish", _e_OnPlayFinish);

			
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "mContolPointArray", _g_get_mContolPointArray);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mControlGameObjectArray", _g_get_mControlGameObjectArray);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mUseTween", _g_get_mUseTween);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mEaseArray", _g_get_mEaseArray);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mTotalTime", _g_get_mTotalTime);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mSmoothAmountScale", _g_get_mSmoothAmountScale);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mAutoDestroy", _g_get_mAutoDestroy);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mEnableRotation", _g_get_mEnableRotation);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mRotationSpeed", _g_get_mRotationSpeed);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "mRotationGo", _g_get_mRotationGo);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "mContolPointArray", _s_set_mContolPointArray);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mControlGameObjectArray", _s_set_mControlGameObjectArray);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mUseTween", _s_set_mUseTween);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mEaseArray", _s_set_mEaseArray);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mTotalTime", _s_set_mTotalTime);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mSmoothAmountScale", _s_set_mSmoothAmountScale);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mAutoDestroy", _s_set_mAutoDestroy);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mEnableRotation", _s_set_mEnableRotation);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mRotationSpeed", _s_set_mRotationSpeed);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "mRotationGo", _s_set_mRotationGo);
            
			
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

			Utils.BeginClassRegister(type, L, __CreateInstance, 2, 0, 0);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "DrawPathHelper", _m_DrawPathHelper_xlua_st_);
            
			
			Utils.EndClassRegister(type, L, translator);
        }
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
			try {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    Parabola gen_ret = new Parabola();
                    translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
			} catch (System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaAPI.luaL_error(L, "invalid arguments to Parabola constructor!");
            
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_Run(RealStatePtr L)
        {
            try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    if(LuaAPI.lua_gettop(L) == 2 && LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TBOOLEAN) 
                    {
                        bool _isReverse = LuaAPI.lua_toboolean(L, 2);
                        
                        gen_to_be_invoked.Run( _isReverse );
                        
                        
                        
                        return 0;
                    }
                }
                
                
                
                {
                    if(LuaAPI.lua_gettop(L) == 1) 
                    {
                        
                        gen_to_be_invoked.Run( false );
                        
                        
                        
                        return 0;
                    }
                }
                
                
                
                {
                    if(LuaAPI.lua_gettop(L) == 6 && translator.Assignable<System.Collections.Generic.List<UnityEngine.Vector3>>(L, 2) && translator.Assignable<System.Collections.Generic.List<DG.Tweening.Ease>>(L, 3) && LuaAPI.lua_type(L, 4) == LuaTypes.LUA_TNUMBER && LuaAPI.lua_type(L, 5) == LuaTypes.LUA_TNUMBER && LuaAPI.lua_type(L, 6) == LuaTypes.LUA_TBOOLEAN) 
                    {
                        System.Collections.Generic.List<UnityEngine.Vector3> _controlPointVecList = (System.Collections.Generic.List<UnityEngine.Vector3>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
                        System.Collections.Generic.List<DG.Tweening.Ease> _easeArr = (System.Collections.Generic.List<DG.Tweening.Ease>)translator.GetObject(L, 3, typeof(System.Collections.Generic.List<DG.Tweening.Ease>));
                        float _totalTime = (float)LuaAPI.lua_tonumber(L, 4);
                        int _smoothAmountScale = LuaAPI.xlua_tointeger(L, 5);
                        bool _isReverse = LuaAPI.lua_toboolean(L, 6);
                        
                        gen_to_be_invoked.Run( _controlPointVecList, _easeArr, _totalTime, _smoothAmountScale, _isReverse );
                        
                        
                        
                        return 0;
                    }
                }
                
                
                
                {
                    if(LuaAPI.lua_gettop(L) == 5 && translator.Assignable<System.Collections.Generic.List<UnityEngine.Vector3>>(L, 2) && translator.Assignable<System.Collections.Generic.List<DG.Tweening.Ease>>(L, 3) && LuaAPI.lua_type(L, 4) == LuaTypes.LUA_TNUMBER && LuaAPI.lua_type(L, 5) == LuaTypes.LUA_TNUMBER) 
                    {
                        System.Collections.Generic.List<UnityEngine.Vector3> _controlPointVecList = (System.Collections.Generic.List<UnityEngine.Vector3>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
                        System.Collections.Generic.List<DG.Tweening.Ease> _easeArr = (System.Collections.Generic.List<DG.Tweening.Ease>)translator.GetObject(L, 3, typeof(System.Collections.Generic.List<DG.Tweening.Ease>));
                        float _totalTime = (float)LuaAPI.lua_tonumber(L, 4);
                        int _smoothAmountScale = LuaAPI.xlua_tointeger(L, 5);
                        
                        gen_to_be_invoked.Run( _controlPointVecList, _easeArr, _totalTime, _smoothAmountScale );
                        
                        
                        
                        return 0;
                    }
                }
                
                
                
                {
                    if(LuaAPI.lua_gettop(L) == 4 && translator.Assignable<System.Collections.Generic.List<UnityEngine.Vector3>>(L, 2) && translator.Assignable<System.Collections.Generic.List<DG.Tweening.Ease>>(L, 3) && LuaAPI.lua_type(L, 4) == LuaTypes.LUA_TNUMBER) 
                    {
                        System.Collections.Generic.List<UnityEngine.Vector3> _controlPointVecList = (System.Collections.Generic.List<UnityEngine.Vector3>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
                        System.Collections.Generic.List<DG.Tweening.Ease> _easeArr = (System.Collections.Generic.List<DG.Tweening.Ease>)translator.GetObject(L, 3, typeof(System.Collections.Generic.List<DG.Tweening.Ease>));
                        float _totalTime = (float)LuaAPI.lua_tonumber(L, 4);
                        
                        gen_to_be_invoked.Run( _controlPointVecList, _easeArr, _totalTime );
                        
                        
                        
                        return 0;
                    }
                }
                
			} catch (System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaAPI.luaL_error(L, "invalid arguments to Parabola.Run!");
            
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_EnableRotation(RealStatePtr L)
        {
            try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    if(LuaAPI.lua_gettop(L) == 3 && LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TBOOLEAN && LuaAPI.lua_type(L, 3) == LuaTypes.LUA_TNUMBER) 
                    {
                        bool _enable = LuaAPI.lua_toboolean(L, 2);
                        float _speed = (float)LuaAPI.lua_tonumber(L, 3);
                        
                        gen_to_be_invoked.EnableRotation( _enable, _speed );
                        
                        
                        
                        return 0;
                    }
                }
                
                
                
                {
                    if(LuaAPI.lua_gettop(L) == 2 && LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TBOOLEAN) 
                    {
                        bool _enable = LuaAPI.lua_toboolean(L, 2);
                        
                        gen_to_be_invoked.EnableRotation( _enable );
                        
                        
                        
                        return 0;
                    }
                }
                
			} catch (System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaAPI.luaL_error(L, "invalid arguments to Parabola.EnableRotation!");
            
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetDistanceTo2Last(RealStatePtr L)
        {
            try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                        UnityEngine.Vector3 gen_ret = gen_to_be_invoked.GetDistanceTo2Last(  );
                        translator.PushUnityEngineVector3(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
			} catch (System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetMovePercentage(RealStatePtr L)
        {
            try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                        float gen_ret = gen_to_be_invoked.GetMovePercentage(  );
                        LuaAPI.lua_pushnumber(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
			} catch (System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_DrawPathHelper_xlua_st_(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
                
                {
                    if(LuaAPI.lua_gettop(L) == 2 && translator.Assignable<UnityEngine.Vector3[]>(L, 1) && LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER) 
                    {
                        UnityEngine.Vector3[] _vecArray = (UnityEngine.Vector3[])translator.GetObject(L, 1, typeof(UnityEngine.Vector3[]));
                        int _smoothAmount = LuaAPI.xlua_tointeger(L, 2);
                        
                            System.Collections.Generic.List<UnityEngine.Vector3> gen_ret = Parabola.DrawPathHelper( _vecArray, _smoothAmount );
                            translator.Push(L, gen_ret);
                        
                        
                        
                        return 1;
                    }
                }
                
                
                
                {
                    if(LuaAPI.lua_gettop(L) == 1 && translator.Assignable<UnityEngine.Vector3[]>(L, 1)) 
                    {
                        UnityEngine.Vector3[] _vecArray = (UnityEngine.Vector3[])translator.GetObject(L, 1, typeof(UnityEngine.Vector3[]));
                        
                            System.Collections.Generic.List<UnityEngine.Vector3> gen_ret = Parabola.DrawPathHelper( _vecArray );
                            translator.Push(L, gen_ret);
                        
                        
                        
                        return 1;
                    }
                }
                
			} catch (System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaAPI.luaL_error(L, "invalid arguments to Parabola.DrawPathHelper!");
            
        }
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mContolPointArray(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.mContolPointArray);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mControlGameObjectArray(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.mControlGameObjectArray);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mUseTween(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.mUseTween);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mEaseArray(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.mEaseArray);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mTotalTime(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.mTotalTime);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mSmoothAmountScale(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.mSmoothAmountScale);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mAutoDestroy(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.mAutoDestroy);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mEnableRotation(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.mEnableRotation);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mRotationSpeed(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.mRotationSpeed);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_mRotationGo(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.mRotationGo);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mContolPointArray(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mContolPointArray = (System.Collections.Generic.List<UnityEngine.Vector3>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mControlGameObjectArray(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mControlGameObjectArray = (System.Collections.Generic.List<UnityEngine.GameObject>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.GameObject>));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mUseTween(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mUseTween = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mEaseArray(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mEaseArray = (System.Collections.Generic.List<DG.Tweening.Ease>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<DG.Tweening.Ease>));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mTotalTime(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mTotalTime = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mSmoothAmountScale(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mSmoothAmountScale = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mAutoDestroy(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mAutoDestroy = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mEnableRotation(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mEnableRotation = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mRotationSpeed(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mRotationSpeed = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_mRotationGo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.mRotationGo = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _e_OnPlayFinish(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                Parabola gen_to_be_invoked = (Parabola)translator.FastGetCSObj(L, 1);
                Parabola.EventPlayFinish gen_delegate = translator.GetDelegate<Parabola.EventPlayFinish>(L, 3);
                if (gen_delegate == null) {
                    return LuaAPI.luaL_error(L, "#3 need Parabola.EventPlayFinish!");
                }
                
                if (gen_param_count == 3)
                {
                    if(LuaAPI.xlua_is_eq_str(L, 2, "+"))
                    {
                        gen_to_be_invoked.OnPlayFinish += gen_delegate;
                        return 0;
                    }
                    else if(LuaAPI.xlua_is_eq_str(L, 2, "-")) 
                    {
                        gen_to_be_invoked.OnPlayFinish -= gen_delegate;
                        return 0;
                    }
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            LuaAPI.luaL_error(L, "invalid arguments to Parabola.OnPlayFinish!");
            return 0;
        }
    }
}
