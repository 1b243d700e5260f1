using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
/// 第三方Lua热更新管理器
/// </summary>
[Hotfix]
[LuaCallCSharp(GenFlag.No)]
public class XLuaManager : MonoSingleton<XLuaManager>
{
    /// <summary>
    /// One of three folders CustomLoader searches, tried after the bare module path and before
    /// gamePathFolder.
    /// </summary>
    public static string frameworkPathFolder = "Assets/BravaVanUnityContainerCore/XLua/LuaScripts/";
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
    /// Lua虚拟机
    /// </summary>
    private LuaEnv luaEnv;
    /// <summary>
    /// Lua更新脚本
    /// </summary>
    private LuaUpdater luaUpdater;

    public static string gamePathFolder
    {
        get
        {
            // Built from CurrentGameFolder on every read, so the loader follows the current
            // sub-game. An empty folder gives "Assets/Game//LuaScripts/".
            return "Assets/Game/" + CurrentGameFolder + "/LuaScripts/";
        }
    }

    public static string CurrentGameFolder { get; private set; }

    protected override void Init()
    {
        // The game folder must be set before the runtime starts, because the first require already
        // resolves through gamePathFolder.
        if (ResourcesManager.GAME_FOLDER == string.Empty)
        {
            ResourcesManager.SetGameFolderName(SettingReader.ScriptableObject.GameName);
        }
        CurrentGameFolder = ResourcesManager.GAME_FOLDER;

        // Order matters: new runtime, CommonMain and the updater, then GameMain.Start. The scene
        // hook is attached last so no scene event reaches GameMain before it has started.
        base.Init();
        InitLuaEnv();
        OnInit();
        StartGame();
        StartHotfix(false);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;

    }

    /// <summary>
    /// Waits until the sub-game manager reports ready or failed, so this also continues after a
    /// failed launch.
    /// </summary>
    private IEnumerator InitGame()
    {
        yield return new WaitUntil(() => AssetBundleSubGameManager.Instance.WaitForLaunch());
        InitLuaEnv();
        OnInit();
        StartGame();
        StartHotfix(false);
        yield return null;
    }

    public static bool HasGameStart { get; protected set; }

    public LuaEnv GetLuaEnv()
    {
        return luaEnv;
    }

    private void InitLuaEnv()
    {
        luaEnv = new LuaEnv();
        // Reset so OnSceneLoaded and OnApplicationQuit do not call GameMain in a fresh runtime
        // before StartGame has run.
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
        // Dispose releases the updater and nulls luaEnv, so the old runtime is gone (or its refusal
        // logged) before a new one is created.
        Dispose();

        InitLuaEnv();
        OnInit();
         StartGame();
        StartHotfix(false);
    }

    public IEnumerator RestartGame()
    {
        // Only a changed sub-game folder triggers a restart; with the same folder this does
        // nothing.
        if (CurrentGameFolder != ResourcesManager.GAME_FOLDER)
        {
            // Updated before the new runtime loads so gamePathFolder points at the new sub-game's
            // scripts.
            CurrentGameFolder = ResourcesManager.GAME_FOLDER;

            StopHotfix();
            Dispose();
          
            yield return new WaitUntil(() => AssetBundleSubGameManager.Instance.WaitForLaunch());

            InitLuaEnv();
            OnInit();
            StartGame();
            StartHotfix(false);
        }
        yield return null;

    }
    /// <summary>
    /// 安全执行Lua脚本（能检测堆栈）
    /// </summary>
    /// <param name="scriptContent">Lua脚本文件内容</param>
    public bool SafeDoString(string scriptContent)
    {
        // Lua errors are logged and swallowed; returns whether the chunk ran. It does nothing when
        // there is no runtime.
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
                Debug.LogError(msg);
            }
        }
        return false;
    }
    /// <summary>
    /// 启动热更
    /// </summary>
    public void StartHotfix(bool restart = false)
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
            LoadScript(gameMainScriptName);
            // Set only when Start ran; a failed require leaves GameMain nil, so Start fails too.
            HasGameStart = SafeDoString(gameMainScriptName + ".Start()");
        }
    }

    public void QuitGame()
    {
        // Clearing the folder means the next RestartGame sees a difference from GAME_FOLDER and
        // rebuilds, unless GAME_FOLDER is empty too.
        CurrentGameFolder = string.Empty;
    }

    /// <summary>
    /// 加载脚本（Reload）
    /// </summary>
    public void ReloadScript(string scriptName)
    {
        // Clearing package.loaded makes the following require run the file again instead of
        // returning the cached module.
        SafeDoString(string.Format("package.loaded['{0}'] = nil", scriptName));
        LoadScript(scriptName);
    }
    /// <summary>
    /// 加载脚本（Require）
    /// </summary>
    private void LoadScript(string scriptName)
    {
        SafeDoString(string.Format("require('{0}')", scriptName));
    }

    /// <summary>
    /// 自定义Lua脚本加载器
    /// </summary>
    /// <returns>The loader.</returns>
    /// <param name="filepath">lua文件名</param>
    public static byte[] CustomLoader(ref string filepath)
    {
        // A dotted module name becomes a path, e.g. "XLua.HotfixMain" becomes
        // "XLua/HotfixMain.lua.txt". Because filepath is passed by ref, xLua receives this
        // rewritten name.
        filepath = filepath.Replace(".", "/") + ".lua.txt";
        string loadPath = filepath;
        TextAsset luaTextAsset = ResourcesManager.Load<UnityEngine.Object>(loadPath, false) as TextAsset;

        if (luaTextAsset == null) 
        {
            loadPath = frameworkPathFolder + filepath;
            luaTextAsset = ResourcesManager.Load<UnityEngine.Object>(loadPath, true) as TextAsset;
        }
        if (luaTextAsset == null)
        {
            loadPath = gamePathFolder + filepath;
            luaTextAsset = ResourcesManager.Load<UnityEngine.Object>(loadPath, false) as TextAsset;
        }
        if (luaTextAsset != null)
        {
            return luaTextAsset.bytes;
        }

        Debug.LogError("Load lua script error with all paths:" + filepath);
        // Returning null leaves the module to xLua's other loaders; the error is logged first.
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
            // A full Lua GC runs every 100th frame, roughly every 1.7 s at 60 fps.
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
            // The scene name is placed inside a double-quoted Lua string, so a name with a quote
            // or backslash makes the chunk fail.
            SafeDoString("GameMain.OnLevelWasLoaded(\"" + scene.name + "\")");
        }
    }

    private void OnApplicationQuit()
    {
        if (luaEnv != null && HasGameStart)
        {
            // The handler is detached before the quit hook runs, so no scene event reaches
            // GameMain during shutdown.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            SafeDoString("GameMain.OnApplicationQuit()");
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public override void Dispose()
    {
        // The updater is released before the runtime it was given. An exception from LuaEnv.Dispose
        // is logged and luaEnv is cleared all the same.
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
