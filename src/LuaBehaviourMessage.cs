/*
 * Companion components that forward Unity physics messages, both collisions and triggers in 3D and
 * 2D, to the Lua object of a LuaBehaviourMain. Each Setup stores the owner and looks up the
 * matching Lua functions on its returnScriptEnv once. Each message handler then calls its function
 * with that object and the Unity argument, or does nothing if the function was absent. Setup must
 * run after the owner's script has started, because returnScriptEnv is read directly and is null
 * before then. Collision Stay handlers sit in their own classes apart from Enter and Exit, while
 * each trigger class handles all three phases.
 */
using System;
using UnityEngine;
using XLua;

/// <summary>
/// Lua脚本的Unity传递中间文件基类
/// </summary>
public class LuaBehaviourMessageBase : MonoBehaviour
{
    /// <summary>
    /// Assigned by Setup, so it is hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public LuaBehaviourMain mLuaBehaviour = null; //main script to define this script

    //重要：不可重复调用Setup
    public virtual void Setup(LuaBehaviourMain luaBehaviour)
    {
        // Every handler in the subclasses reads returnScriptEnv through this reference on each
        // call.
        mLuaBehaviour = luaBehaviour;
    }
}

internal class LuaCollisionBehaviour : LuaBehaviourMessageBase
{
    Action<LuaTable, Collision> luaOnCollisionEnter;
    Action<LuaTable, Collision> luaOnCollisionExit;

    /// <summary>
    /// The base call must come first so mLuaBehaviour is set before returnScriptEnv is read.
    /// </summary>
    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        base.Setup(luaBehaviour);

        // Names must match the Lua functions exactly; a missing one leaves the delegate null.
        mLuaBehaviour.returnScriptEnv.Get("OnCollisionEnter", out luaOnCollisionEnter);
        mLuaBehaviour.returnScriptEnv.Get("OnCollisionExit", out luaOnCollisionExit);
    }

    void OnCollisionEnter(Collision col)
    {
        if (luaOnCollisionEnter != null)
        {
            // The Lua side receives the owner's object as self and Unity's Collision as the second
            // argument.
            luaOnCollisionEnter(mLuaBehaviour.returnScriptEnv, col);
        }
    }

    void OnCollisionExit(Collision col)
    {
        if (luaOnCollisionExit != null)
        {
            luaOnCollisionExit(mLuaBehaviour.returnScriptEnv, col);
        }
    }
}

internal class LuaCollisionBehaviour2D : LuaBehaviourMessageBase
{
    Action<LuaTable, Collision2D> luaOnCollisionEnter2D;
    Action<LuaTable, Collision2D> luaOnCollisionExit2D;

    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        base.Setup(luaBehaviour);

        // Same lookup as the 3D version, but with the 2D message names, so a script can define
        // both sets independently.
        mLuaBehaviour.returnScriptEnv.Get("OnCollisionEnter2D", out luaOnCollisionEnter2D);
        mLuaBehaviour.returnScriptEnv.Get("OnCollisionExit2D", out luaOnCollisionExit2D);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (luaOnCollisionEnter2D != null)
        {
            luaOnCollisionEnter2D(mLuaBehaviour.returnScriptEnv, col);
        }
    }

    void OnCollisionExit2D(Collision2D col)
    {
        if (luaOnCollisionExit2D != null)
        {
            luaOnCollisionExit2D(mLuaBehaviour.returnScriptEnv, col);
        }
    }
}

internal class LuaCollisionStayBehaviour : LuaBehaviourMessageBase
{
    /// <summary>
    /// Kept apart from LuaCollisionBehaviour, so the Stay function is looked up and forwarded only
    /// when this component is added.
    /// </summary>
    Action<LuaTable, Collision> luaOnCollisionStay;

    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        base.Setup(luaBehaviour);

        mLuaBehaviour.returnScriptEnv.Get("OnCollisionStay", out luaOnCollisionStay);
    }

    void OnCollisionStay(Collision col)
    {
        if (luaOnCollisionStay != null)
        {
            luaOnCollisionStay(mLuaBehaviour.returnScriptEnv, col);
        }
    }
}

internal class LuaCollisionStayBehaviour2D : LuaBehaviourMessageBase
{
    Action<LuaTable, Collision2D> luaOnCollisionStay2D;

    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        base.Setup(luaBehaviour);
        // Only the Stay function is fetched; Enter and Exit for 2D come from
        // LuaCollisionBehaviour2D.
        mLuaBehaviour.returnScriptEnv.Get("OnCollisionStay2D", out luaOnCollisionStay2D);
    }

    void OnCollisionStay2D(Collision2D col)
    {
        if (luaOnCollisionStay2D != null)
        {
            luaOnCollisionStay2D(mLuaBehaviour.returnScriptEnv, col);
        }
    }
}

internal class LuaTriggerBehaviour : LuaBehaviourMessageBase
{
    Action<LuaTable, Collider> luaOnTriggerEnter;
    Action<LuaTable, Collider> luaOnTriggerStay;
    Action<LuaTable, Collider> luaOnTriggerExit;

    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        base.Setup(luaBehaviour);

        // All three trigger phases are fetched together, and any subset may be missing from the
        // script.
        mLuaBehaviour.returnScriptEnv.Get("OnTriggerEnter", out luaOnTriggerEnter);
        mLuaBehaviour.returnScriptEnv.Get("OnTriggerStay", out luaOnTriggerStay);
        mLuaBehaviour.returnScriptEnv.Get("OnTriggerExit", out luaOnTriggerExit);
    }

    void OnTriggerEnter(Collider col)
    {
        if (luaOnTriggerEnter != null)
        {
            luaOnTriggerEnter(mLuaBehaviour.returnScriptEnv, col);
        }
    }
    void OnTriggerStay(Collider col)
    {
        if (luaOnTriggerStay != null)
        {
            // Called for each physics step the collider stays inside the trigger, so the Lua
            // function runs at that rate.
            luaOnTriggerStay(mLuaBehaviour.returnScriptEnv, col);
        }
    }
    void OnTriggerExit(Collider col)
    {
        if (luaOnTriggerExit != null)
        {
            luaOnTriggerExit(mLuaBehaviour.returnScriptEnv, col);
        }
    }
}

internal class LuaTriggerBehaviour2D : LuaBehaviourMessageBase
{
    Action<LuaTable, Collider2D> luaOnTriggerEnter2D;
    Action<LuaTable, Collider2D> luaOnTriggerStay2D;
    Action<LuaTable, Collider2D> luaOnTriggerExit2D;

    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        base.Setup(luaBehaviour);

        // Uses the 2D names, so a 3D trigger function in the script is not picked up here.
        mLuaBehaviour.returnScriptEnv.Get("OnTriggerEnter2D", out luaOnTriggerEnter2D);
        mLuaBehaviour.returnScriptEnv.Get("OnTriggerStay2D", out luaOnTriggerStay2D);
        mLuaBehaviour.returnScriptEnv.Get("OnTriggerExit2D", out luaOnTriggerExit2D);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (luaOnTriggerEnter2D != null)
        {
            luaOnTriggerEnter2D(mLuaBehaviour.returnScriptEnv, col);
        }
    }
    void OnTriggerStay2D(Collider2D col)
    {
        if (luaOnTriggerStay2D != null)
        {
            luaOnTriggerStay2D(mLuaBehaviour.returnScriptEnv, col);
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        if (luaOnTriggerExit2D != null)
        {
            // The Collider2D passed on is the other collider involved in the trigger.
            luaOnTriggerExit2D(mLuaBehaviour.returnScriptEnv, col);
        }
    }
}
