/*
 * Hosts a Lua script on a Unity GameObject and forwards Unity lifecycle and application events to
 * it. StartScript runs the script text inside a per-instance environment table that falls back to
 * Lua globals, exposing this component as "this" and each Injection under its name. If the chunk
 * returns a table, its New function is called and the resulting object receives every forwarded
 * call as its first argument. Awake starts the script from the assigned TextAsset, while SetScript
 * loads one by asset name and starts it itself. The isManualSetScript flag keeps Start from
 * invoking the Lua Start a second time, and OnDestroy calls Delete and OnDestroy before disposing
 * the environment.
 */
using UnityEngine;
using System;
using XLua;
using AssetBundleBrowser.AssetBundlePacker;

/// <summary>
/// The whole Injection object, not one field, is stored in the Lua tables under name, so the script
/// reads whichever value field it needs.
/// </summary>
[System.Serializable]
public class Injection
{
    public string name;
    public UnityEngine.Object objValue;
    public System.Collections.Generic.List<UnityEngine.Object> listObjValue;
    public string strValue;
    public int intValue;
    public float floatValue;
    public Vector2 vec2Value;
    public Vector3 vec3Value;
    public System.Collections.Generic.List<string> listStrValue;
    public UnityEngine.Object atlasValue;
}

[LuaCallCSharp(XLua.GenFlag.No)]
public class LuaBehaviourMain : MonoBehaviour
{
    public TextAsset luaScript;
    public Injection[] injections;
	/// <summary>
	/// Null until StartScript runs; SetScript relies on this to refuse a second start.
	/// </summary>
	LuaEnv luaEnv;

    internal static float lastGCTime = 0;
    internal const float GCInterval = 1;//1 second 
	public LuaTable scriptEnv;


    Action<LuaTable> luaAwake;
    Action<LuaTable> luaStart;
    Action<LuaTable> luaUpdate;
    Action<LuaTable> luaLateUpdate;
    Action<LuaTable> luaFixedUpdate;
    Action<LuaTable> luaOnDestroy;
    Action<LuaTable> luaOnEnable;
    Action<LuaTable> luaOnDisable;
    Action<LuaTable> luaEnterForeground;
    Action<LuaTable> luaEnterBackground;
    Action<LuaTable, bool> luaApplicationFoucs;

	/// <summary>
	/// Object returned by the script's New function, passed as self to every Lua callback; stays
	/// null when the chunk returns nothing.
	/// </summary>
	public LuaTable returnScriptEnv;

    private bool isManualSetScript = false;

    void StartScript()
	{
        luaEnv = XLuaManagerMain.Instance.GetLuaEnv();
		scriptEnv = luaEnv.NewTable();

		// 为每个脚本设置一个独立的环境，可一定程度上防止脚本间全局变量、函数冲突
		LuaTable meta = luaEnv.NewTable();
		// Reads of unknown names fall through to the globals while assignments stay in scriptEnv,
		// so top-level names of two scripts do not clash.
		meta.Set("__index", luaEnv.Global);
		scriptEnv.SetMetaTable(meta);
		
        // Only this C# handle is released; scriptEnv still references the metatable on the Lua
        // side.
        meta.Dispose();
		scriptEnv.Set("this", this);
        if (injections != null)
        {
            foreach (var inject in injections)
            {
                scriptEnv.Set(inject.name, inject);
            }
        }
        // The asset name is used as the chunk name, and scriptEnv becomes the chunk's environment.
        object[] runReturn = luaEnv.DoString(luaScript.text, luaScript.name, scriptEnv);
        if (runReturn.Length > 0)
        {
            returnScriptEnv = runReturn[0] as LuaTable;
            // The chunk is expected to return a class table with New; the instance New returns
            // replaces the class table and is what gets "this" and the injections.
            LuaFunction LuaFunctionNew = returnScriptEnv.Get<LuaFunction>("New");
            runReturn = LuaFunctionNew.Call();
            returnScriptEnv = runReturn[0] as LuaTable;
            returnScriptEnv.Set("this", this);
            if (injections != null)
            {
                foreach (var inject in injections)
                {
                    returnScriptEnv.Set(inject.name, inject);
                }
            }

            // Looked up once; a function the object lacks leaves its delegate null and the
            // matching call site does nothing.
            returnScriptEnv.Get("Awake", out luaAwake);
            returnScriptEnv.Get("Start", out luaStart);
            returnScriptEnv.Get("OnDestroy", out luaOnDestroy);
            returnScriptEnv.Get("ApplicationDidEnterBackground", out luaEnterBackground);
            returnScriptEnv.Get("ApplicationWillEnterForeground", out luaEnterForeground);
            returnScriptEnv.Get("OnApplicationFocus", out luaApplicationFoucs);
        }
		if (luaAwake != null)
		{
			luaAwake(returnScriptEnv);
		}
	}

	void Awake()
	{
        if (luaScript != null && !isManualSetScript)
        {
            StartScript();
        }
    }

    void Start()
	{
		if (luaStart != null)
		{
            // SetScript already invoked the Lua Start right after starting the script, so it is
            // skipped here.
            if (!isManualSetScript)
            {
                luaStart(returnScriptEnv);
            }
        }
	}

	void OnDestroy()
	{
        if (returnScriptEnv != null)
        {
            // Delete receives the object itself and runs before the Lua OnDestroy.
            LuaFunction LuaFunctionDelete = returnScriptEnv.Get<LuaFunction>("Delete");
            LuaFunctionDelete.Call(returnScriptEnv);
        }

        if (luaOnDestroy != null)
		{
            luaOnDestroy(returnScriptEnv);
        }
		luaOnDestroy = null;
		luaUpdate = null;
		luaStart = null;
		if (scriptEnv != null)
		{
			scriptEnv.Dispose();
		}
        injections = null;
	}

    void OnApplicationFocus(bool focus)
    {
        if (luaApplicationFoucs != null)
        {
            luaApplicationFoucs(returnScriptEnv, focus);
        }
    }

    /// <summary>
    /// Not a Unity message name, so this and ApplicationWillEnterForeground run only when other
    /// code calls them.
    /// </summary>
    public void ApplicationDidEnterBackground()
    {
        if (luaEnterBackground != null)
        {
            luaEnterBackground(returnScriptEnv);
        }
    }

    public void ApplicationWillEnterForeground()
    {
        if (luaEnterForeground != null)
        {
            luaEnterForeground(returnScriptEnv);
        }
    }

    public void Native_Callback(string param)
    {
    }

    public LuaTable GetTable()
    {
        return returnScriptEnv;
    }

    /// <summary>
    /// manual setting this lua script
    /// </summary>
    public void SetScript(string assetname)
    {
        luaScript = ResourcesManager.LoadMainAppResource(assetname) as TextAsset;

        // Starts only if no environment exists yet; the Lua Start is called immediately because
        // the Unity Start may already have passed.
        if (luaScript != null && luaEnv == null)
        {
            isManualSetScript = true;
            StartScript();
            if (luaStart != null)
            {
                luaStart(returnScriptEnv);
            }
        }
        else if (luaEnv != null)
        {
            Debug.LogError("the script was setup!Don't set again");
        }
        else if (luaScript == null)
        {
            Debug.LogError("your script path is error!please check filepath!");
        }
    } 
}
