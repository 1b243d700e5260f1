/*
 * Forwards Unity's Update, LateUpdate and FixedUpdate to Lua globals bound by OnInit. Restart
 * rebinds against another environment, and OnDispose drops the bindings, after which every phase
 * is skipped until OnInit runs again.
 */
using System;
using UnityEngine;
using XLua;

/// <summary>
/// 每帧调用 Lua 全局函数 Update(deltaTime, unscaledDeltaTime)、LateUpdate()、FixedUpdate(fixedDeltaTime)
/// </summary>
public class LuaUpdater : MonoBehaviour
{
    private Action<float, float> luaUpdate;
    private Action luaLateUpdate;
    private Action<float> luaFixedUpdate;

    /// <summary>
    /// 绑定 Lua 全局函数，缺少的函数不调用
    /// </summary>
    public void OnInit(LuaEnv luaEnv)
    {
        luaEnv.Global.Get("Update", out luaUpdate);
        luaEnv.Global.Get("LateUpdate", out luaLateUpdate);
        luaEnv.Global.Get("FixedUpdate", out luaFixedUpdate);
    }

    /// <summary>
    /// 重新绑定到 luaEnv
    /// </summary>
    public void Restart(LuaEnv luaEnv)
    {
        OnInit(luaEnv);
    }

    /// <summary>
    /// 释放对 Lua 函数的引用
    /// </summary>
    public void OnDispose()
    {
        // Clearing the delegates releases their hold on the Lua functions; the null checks in each
        // phase keep later frames harmless.
        luaUpdate = null;
        luaLateUpdate = null;
        luaFixedUpdate = null;
    }

    void Update()
    {
        if (luaUpdate != null)
        {
            // Each call is wrapped so a Lua error is logged with its stack trace and the next
            // frame still calls Lua.
            try
            {
                luaUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            }
            catch (Exception ex)
            {
                Debug.LogError("luaUpdate err : " + ex.Message + "\n" + ex.StackTrace);
            }
        }
    }

    void LateUpdate()
    {
        if (luaLateUpdate != null)
        {
            try
            {
                luaLateUpdate();
            }
            catch (Exception ex)
            {
                Debug.LogError("luaLateUpdate err : " + ex.Message + "\n" + ex.StackTrace);
            }
        }
    }

    void FixedUpdate()
    {
        if (luaFixedUpdate != null)
        {
            try
            {
                luaFixedUpdate(Time.fixedDeltaTime);
            }
            catch (Exception ex)
            {
                Debug.LogError("luaFixedUpdate err : " + ex.Message + "\n" + ex.StackTrace);
            }
        }
    }
}
