/*
 * Bridges four C# queries to Lua functions on the main script's table. Setup reads the functions
 * from returnScriptEnv once, and each Super method calls its delegate with that same table as the
 * first argument, or returns its fallback when the function was not found. Functions added to the
 * table after Setup are not picked up until Setup runs again.
 */
using System;
using XLua;

/// <summary>
/// C#向Lua询问数据的中间基类: 调用主脚本Lua实例上的函数 (self, key)。
/// 函数在 Setup 时取一次; Setup 之前或没有该函数时返回 "" 或 false。
/// </summary>
public class Cs2LuaMessage : LuaBehaviourMessageBase
{
    Func<LuaTable, string, string> luaGetScrollItemTemplate;
    Func<LuaTable, string, bool> luaIsGameCost;
    Func<LuaTable, string, bool> luaCanGameCost;
    Func<LuaTable, string, bool> luaGameCost;

    public override void Setup(LuaBehaviourMain luaBehaviour)
    {
        // Runs before the lookups below, which read mLuaBehaviour.
        base.Setup(luaBehaviour);

        mLuaBehaviour.returnScriptEnv.Get("GetScrollItemTemplate", out luaGetScrollItemTemplate);
        mLuaBehaviour.returnScriptEnv.Get("IsGameCost", out luaIsGameCost);
        mLuaBehaviour.returnScriptEnv.Get("CanGameCost", out luaCanGameCost);
        mLuaBehaviour.returnScriptEnv.Get("GameCost", out luaGameCost);
    }

    /// <summary>
    /// 模板配置（JSON），没有时为 ""
    /// </summary>
    public string SuperGetScrollItemTemplate(string key)
    {
        if (luaGetScrollItemTemplate == null)
        {
            return "";
        }
        // Passing the table first gives the Lua function its self, as a method defined with a
        // colon expects.
        return luaGetScrollItemTemplate(mLuaBehaviour.returnScriptEnv, key);
    }

    /// <summary>
    /// 是否已用金币购买
    /// </summary>
    public bool SuperIsGameCost(string key)
    {
        if (luaIsGameCost == null)
        {
            return false;
        }
        return luaIsGameCost(mLuaBehaviour.returnScriptEnv, key);
    }

    /// <summary>
    /// 金币是否足够购买
    /// </summary>
    public bool SuperCanGameCost(string key)
    {
        if (luaCanGameCost == null)
        {
            return false;
        }
        return luaCanGameCost(mLuaBehaviour.returnScriptEnv, key);
    }

    /// <summary>
    /// 用金币购买，成功返回 true
    /// </summary>
    public bool SuperGameCost(string key)
    {
        if (luaGameCost == null)
        {
            return false;
        }
        return luaGameCost(mLuaBehaviour.returnScriptEnv, key);
    }
}
