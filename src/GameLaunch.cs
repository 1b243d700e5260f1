/*
 * Boots the app from Unity's Start coroutine. In debug builds it first opens a remote console that
 * runs Lua text. It then picks asset-bundle or default loading for scenes and resources, waits
 * until the bundle manager reports it is ready, and instantiates the launch prefab.
 */
using System.Collections;
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using UnityEngine;
using UnityToolbag.ConsoleServer;

public class GameLaunch : MonoBehaviour
{
    
    IEnumerator Start()
    {
        // Init Console Beg
        if (Debug.isDebugBuild)
        {
            ConsoleServer.Instance.StartServer(55055, true);
            // The handler answers "DONE" on success, or the exception message plus stack trace on
            // failure, so the console always gets a text reply.
            ConsoleServer.Instance.AddLuaStartAction(str =>
            {
                try
                {
                    XLuaManagerMain.Instance.SafeDoString(str, true);
                    return "DONE";
                }
                catch (System.Exception e)
                {
                    return e.Message + "\n" + e.StackTrace;
                }
            }, "dostring");
        }
        // Init Console End
        #region //ForceUpdata Manager
        SettingReader.ScriptableObject.IsNeedHotFix = true;
        #endregion
        // Outside the editor bundles are always used; inside it they are used only when the
        // setting asks for them.
        if (SettingReader.ScriptableObject.isLoadFromAssetBundle == true || !UnityEngine.Application.isEditor)
        {
            SceneResourcesManager.LoadPattern = new AssetBundleLoadPattern();
            ResourcesManager.LoadPattern = new AssetBundleLoadPattern();
        }
        else
        {
            SceneResourcesManager.LoadPattern = new DefaultLoadPattern();
            ResourcesManager.LoadPattern = new DefaultLoadPattern();
        }
        yield return new WaitUntil(() => AssetBundleManager.Instance.WaitForLaunch());
        GameObject.Instantiate(
                ResourcesManager.LoadMainAppResource(typeof(GameObject), "Prefabs/GameLaunch.prefab"));

    }
}
