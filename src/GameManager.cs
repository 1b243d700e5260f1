/*
 * Switches the active game and keeps the in-app-purchase product list in sync. StartGame runs a
 * coroutine that points resource loading at the game's folder, relaunches and waits on its
 * bundles, syncs purchase data, restarts the Lua game, then raises onStartGameCallback.
 * DoMainAppIAPDataSync copies the main app's bundled store config texts to persistent files before
 * the same sync. QuitGame undoes a launch by sending Lua back to the main scene, clearing game
 * resources and unloading sub-game bundles.
 */
using System.Collections;
using System.IO;
using TORVILOR;
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using AssetBundleBrowser;

public class GameManager : MonoSingleton<GameManager>
{

    public event OnStartGameCallback onStartGameCallback;
    public delegate void OnStartGameCallback();
    #region 成员变量
    public MainApp.SummaryModel SummaryInfo;
    public MainApp.LocalGameStateInfo localGameStateInfo;
    #endregion

    

    #region 调用接口

    public void StartGame(string gameName)
    {
        StartCoroutine(StartGameAsync(gameName));
    }

    public void DoMainAppIAPDataSync()
    {
        ResourcesManager.SetGameFolderName("mainapp");
        StartCoroutine(UnbundleMainAppStoreFile());
    }

    #endregion


    #region 辅助函数
    private IEnumerator StartGameAsync(string gameName)
    {
        // SyncIapData builds its plist path from ResourcesManager.GAME_FOLDER, so the folder name
        // is set before any later step.
        ResourcesManager.SetGameFolderName(gameName);
        yield return AssetBundleSubGameManager.Instance.Relaunch(gameName);
        // Each step is yielded in turn, so the callback fires only after the Lua restart has
        // finished and one more frame has passed.
        yield return new WaitUntil(AssetBundleSubGameManager.Instance.WaitForLaunch);
        yield return SyncIapData();
        yield return XLuaManager.Instance.RestartGame();
        yield return null;
        
        if (onStartGameCallback != null)
        {
            onStartGameCallback();
        }
    }
    
    private IEnumerator UnbundleMainAppStoreFile()
    {
        string[] STORE_CONFIG_NAME_ARRAY = 
        {
            "Store/Chinese/productInfo.plist.txt",
            "Store/English/productInfo.plist.txt",
            "Store/HUAWEI/productInfo.plist.txt"
        };
        
        for (int i = 0; i < STORE_CONFIG_NAME_ARRAY.Length; i++)
        {
            Debug.Log("==> Start Copy: " + STORE_CONFIG_NAME_ARRAY[i]);
            
            var text = ResourcesManager.LoadMainAppResource(STORE_CONFIG_NAME_ARRAY[i]) as TextAsset;
            
            if (text == null)
            {
                Debug.LogError("==> No file at:" + STORE_CONFIG_NAME_ARRAY[i]);
                continue;
            }
            
            var dest = Common.PATH + "/" + ResourcesManager.GAME_FOLDER + "/" + STORE_CONFIG_NAME_ARRAY[i];

            // The existence check uses the same stripped path that is written to, so a file
            // already present is left as is and not overwritten.
            if (File.Exists(FileHelper.GetPathWithoutExtension(dest)))
            {
                Debug.Log("==> File exist: " + dest);
                continue;
            }
            
            dest = FileHelper.GetPathWithoutExtension(dest);
            
            FileHelper.WriteTextToFile(dest, text.text);
            
            Debug.Log("==> Copied: " + STORE_CONFIG_NAME_ARRAY[i] + " " + dest);
            
            // One copy per frame; a missing source asset is logged and skipped, and the sync still
            // runs afterwards.
            yield return null;
        }
        
        yield return SyncIapData();
    }
    
    private IEnumerator SyncIapData()
    {
        SystemLanguage lang = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language;
            
        string oldIapFile;
            
        // Any of the three Chinese language values selects the Chinese plist and every other
        // language the English one; the channel check below then overrides both.
        if (lang == SystemLanguage.ChineseSimplified || lang == SystemLanguage.Chinese || lang == SystemLanguage.ChineseTraditional)
        {
            oldIapFile = Common.PATH + "/" + ResourcesManager.GAME_FOLDER.ToLower() + "/Store/Chinese/productInfo.plist";
        }
        else
        {
            oldIapFile = Common.PATH + "/" + ResourcesManager.GAME_FOLDER.ToLower() + "/Store/English/productInfo.plist";
        }
            
        if (WJUtils.GetChannelName() == "HUAWEI")
        {
            oldIapFile = Common.PATH + "/" + ResourcesManager.GAME_FOLDER.ToLower() + "/Store/HUAWEI/productInfo.plist";
        }
            
        Debug.Log("==> WJUtils.SyncIapPlist: " + oldIapFile);

        WJUtils.SyncIapPlist(oldIapFile);
        
        yield return null;
    }
    
    #endregion
    
    /// <summary>
    /// Lua is sent to the main scene before game resources are cleared and bundles unloaded.
    /// </summary>
    public void QuitGame()
    {
        // Restart LoadScene, clear game logic instances
        XLuaManagerMain.Instance.SafeDoString("LoadingSceneBase:GotoScene(\"MainApp_MainScene\",\"MainApp_LoadingScene\",1)", false);

        // Clear game res
        XLuaManager.Instance.QuitGame();
        
        //clear levelManager
        GameObject lbLevelManagerObj = GameObject.Find("_LBLibrarySubGameUnity_");
        if(lbLevelManagerObj)
            GameObject.Destroy(lbLevelManagerObj);

        // Passing false unloads the bundles while leaving objects already loaded from them in
        // place.
        AssetBundleSubGameManager.Instance.UnloadAllAssetBundle(false);
    }

    public MainApp.GameStateInfo GetGameStateInfo(string gameName)
    {
        MainApp.GameStateInfo gameStateInfo;
        // Returns null when the game has no local record.
        if (localGameStateInfo.mLocalGameStateInfo.TryGetValue(gameName, out gameStateInfo))
        {
            return gameStateInfo;
        }

        return null;
    }

    public MainApp.AppResInfo GetAppResInfo(string gameName)
    {
        // The indexer throws KeyNotFoundException for an unknown name, unlike GetGameStateInfo.
        return SummaryInfo.gameconfig[gameName];
    }
}
