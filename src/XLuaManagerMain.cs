/*
 * Runs one xLua runtime for the main app. Init builds it, requires CommonMain, attaches a
 * LuaUpdater, requires GameMain and calls GameMain.Start, then subscribes to scene loads. Update
 * drives the runtime each frame. The scene and quit hooks call into GameMain only after Start has
 * succeeded. Restart disposes of the runtime and builds it again in the same order. CustomLoader
 * turns module names into file paths and tries three locations in turn.
 */
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using XLua;

/// <summary>
/// 第三方Lua热更新管理器
/// </summary>
[Hotfix]
[LuaCallCSharp(GenFlag.No)]
public class XLuaManagerMain : MonoSingleton<XLuaManagerMain>
{
    public static string frameworkPathFolder = "Assets/BravaVanUnityContainerCore/XLua/LuaScripts/";
    public static string containerPathFolder = "Assets/MainApp/LuaScripts/";
    /// <summary>
    /// Lua打包的资源名称
    /// </summary>
    public const string luaAssetbundleAssetName = "Lua";
    /// <summary>
    /// lua脚本文件夹路径
    /// </summary>
    public const string luaScriptsFolder = "LuaScripts";
    /// <summary>
    /// Common脚本名称
    /// </summary>
    private const string commonMainScriptName = "CommonMain";
    /// <summary>
    /// Game脚本名称
    /// </summary>
    private const string gameMainScriptName = "GameMain";
    /// <summary>
    /// Hotfix脚本名称
    /// </summary>
    private const string hotfixMainScriptName = "XLua.HotfixMain";
    /// <summary>
    /// 是否已经初始化过
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Lua虚拟机
    /// </summary>
    private LuaEnv luaEnv;
    /// <summary>
    /// Lua更新脚本
    /// </summary>
    private LuaUpdater luaUpdater;

    protected override void Init()
    {
        base.Init();
        InitLuaEnv();
        OnInit();
        StartGame();
        StartHotfix(false);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public bool HasGameStart { get; protected set; }

    public LuaEnv GetLuaEnv()
    {
        return luaEnv;
    }

    private void InitLuaEnv()
    {
        luaEnv = new LuaEnv();
        // Keeps the scene and quit hooks quiet until StartGame succeeds on the new runtime.
        HasGameStart = false;
        if (luaEnv != null)
        {
            luaEnv.AddLoader(CustomLoader);
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void OnInit()
    {
        // Calling this again without a Dispose in between does nothing.
        if (!isInit)
        {
            if (luaEnv != null)
            {
                LoadScript(commonMainScriptName);
                luaUpdater = gameObject.GetComponent<LuaUpdater>();
                if (luaUpdater == null)
                {
                    luaUpdater = gameObject.AddComponent<LuaUpdater>();
                }
                luaUpdater.OnInit(luaEnv);
                // 先执行CommonMain，再执行GameMain
                // 以确保C#侧脚本组件添加良好后，GameMain里才进行C#侧脚本调用
            }
            isInit = true;
        }
    }

    /// <summary>
    /// 获取已打包Lua脚本的AssetBundle的资源短名称（不包含.Unity3D）
    /// </summary>
    public string AssetbundleName
    {
        get; protected set;
    }

    public void Restart()
    {
        StopHotfix();
        Dispose();
        InitLuaEnv();
        OnInit();
        // Runs after OnInit, so the updater has already been given the new runtime through OnInit
        // before Restart receives it as well.
        luaUpdater.Restart(luaEnv);
        StartGame();
        StartHotfix(false);
    }
    /// <summary>
    /// 安全执行Lua脚本（能检测堆栈）
    /// </summary>
    /// <param name="scriptContent">Lua脚本文件内容</param>
    public bool SafeDoString(string scriptContent,bool isLoggingError=false)
    {
        // Errors are logged only when isLoggingError is true; this class asks for it on its own
        // requires, Start and the scene and quit hooks. Returns whether the chunk ran.
        if (luaEnv != null)
        {
            try
            {
                luaEnv.DoString(scriptContent);
                return true;
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("xLua exception : {0}\n {1}", ex.Message, ex.StackTrace);
                // Without the flag a failure is silent; only the false return shows it.
                if (isLoggingError)
                {
                    Debug.LogError(msg);
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 启动热更
    /// </summary>
    public void StartHotfix(bool restart=false)
    {
        if (luaEnv == null)
        {
            return;
        }
        if (restart)
        {
            StopHotfix();
        }
    }
    /// <summary>
    /// 停止热更
    /// </summary>
    public void StopHotfix()
    {
  
    }
    /// <summary>
    /// 启动游戏
    /// </summary>
    public void StartGame()
    {
        if (luaEnv != null)
        {
            // HasGameStart becomes true only if the Start call ran without an exception.
            LoadScript(gameMainScriptName); HasGameStart = SafeDoString(gameMainScriptName + ".Start()", true);
        }
    }

    /// <summary>
    /// 加载脚本（Reload）
    /// </summary>
    public void ReloadScript(string scriptName)
    {
        // Clearing the package.loaded entry makes the following require run the module file again
        // instead of returning the cached module.
        SafeDoString(string.Format("package.loaded['{0}'] = nil", scriptName), false);
        LoadScript(scriptName);
    }
    /// <summary>
    /// 加载脚本（Require）
    /// </summary>
    private void LoadScript(string scriptName)
    {
        SafeDoString(string.Format("require('{0}')", scriptName), true);
    }

    /// <summary>
    /// 自定义Lua脚本加载器
    /// </summary>
    /// <returns>The loader.</returns>
    /// <param name="filepath">lua文件名</param>
    public static byte[] CustomLoader(ref string filepath)
    {
        // A module name such as "ui.login" becomes "ui/login.lua.txt". It is tried as it stands,
        // then under the framework folder, then under the container folder.
        filepath = filepath.Replace(".", "/") + ".lua.txt";
        TextAsset luaTextAsset = ResourcesManager.Load<UnityEngine.Object>(filepath, true) as TextAsset;

        if (luaTextAsset == null)
        {
           luaTextAsset = ResourcesManager.Load<UnityEngine.Object>(frameworkPathFolder + filepath, true) as TextAsset;
        }

        if (luaTextAsset == null)
        {
             luaTextAsset = ResourcesManager.Load<UnityEngine.Object>(containerPathFolder + filepath, true) as TextAsset;
        }

        if (luaTextAsset != null)
        {
            return luaTextAsset.bytes;
        }
        // Null is returned when none of the three paths yields a text asset. No error is logged
        // here.
        return null;
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    void Update()
    {
        if (luaEnv != null)
        {
            luaEnv.Tick();
            // A full Lua garbage collection runs on every hundredth frame, for example frames 100
            // and 200.
            if (Time.frameCount % 100 == 0)
            {
                luaEnv.FullGc();
            }
        }
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
    {
        if (luaEnv != null && HasGameStart)
        {
            // The scene name is inserted between double quotes to form the Lua string argument.
            SafeDoString("GameMain.OnLevelWasLoaded(\"" + scene.name + "\")", true);
        }
    }

    private void OnApplicationQuit()
    {
        if (luaEnv != null && HasGameStart)
        {
            // The scene handler is removed only inside this branch, that is, only when the game
            // had started.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            SafeDoString("GameMain.OnApplicationQuit()", true);
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public override void Dispose()
    {
        // Reset first, so the next OnInit requires CommonMain again and hands the new runtime to
        // the updater.
        isInit = false;
        if (luaUpdater != null)
        {
            luaUpdater.OnDispose();
        }
        if (luaEnv != null)
        {
            try
            {
                luaEnv.Dispose();
                luaEnv = null;
            }
            catch (System.Exception ex)
            {
                // Refused while a C# delegate still holds a Lua function, which keeps the old runtime alive.
                Debug.LogError(string.Format("xLua exception : {0}\n {1}", ex.Message, ex.StackTrace));
                luaEnv = null;
            }
        }
    }
}
