/*
 * Exercises GameManager's sub-game switching against files written into the test's asset tree.
 * Starting Game001 sets the resource and Lua folders, readies the sub-game bundle manager, loads
 * the store product list and runs the game's GameMain.Start. Quitting sends the main app's Lua to
 * its loading scene and releases the sub-game's bundles. StartGame001 is the shared setup: it
 * writes the game's bundles, store plists and a GameMain that creates a marker object, then steps
 * frames until onStartGameCallback fires. The last test runs the main app's store sync twice and
 * shows that a deleted persisted plist is restored on the second run.
 */
using System.IO;
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameManagerTests : BundleTest
    {
        void StartGame001()
        {
            WriteGame001();
            WriteStores("Assets/Game/Game001/Store/");
            WriteFile("Assets/Game/Game001/LuaScripts/GameMain.lua.txt",
                "GameMain = {} function GameMain.Start() CS.UnityEngine.GameObject('Game001Started') end");
            bool raised = false;
            // The callback sets the flag, so StepUntil waits however many frames the start takes
            // instead of a fixed count.
            GameManager.Instance.onStartGameCallback += () => raised = true;
            GameManager.Instance.StartGame("Game001");
            StepUntil(() => raised);
        }

        // The store plist follows the language, and the HUAWEI channel before it.
        [Theory]
        [InlineData(SystemLanguage.English, "GooglePlay", "en.unlock")]
        [InlineData(SystemLanguage.ChineseSimplified, "GooglePlay", "cn.unlock")]
        [InlineData(SystemLanguage.English, "HUAWEI", "hw.unlock")]
        public void StartGameLaunchesSyncsStoreAndRestartsLua(SystemLanguage language, string channel, string product)
        {
            (Setting.Language, Setting.Channel, Setting.GameName) = (language, channel, "Game002");
            // The runtime exists on Game002, taken from Setting.GameName, before the switch, so
            // the later assertions show the folder really changed.
            Assert.NotNull(XLuaManager.Instance.GetLuaEnv());
            Assert.Equal("Game002", XLuaManager.CurrentGameFolder);
            StartGame001();
            Assert.Equal("Game001", ResourcesManager.GAME_FOLDER);
            Assert.Equal("Game001", XLuaManager.CurrentGameFolder);
            Assert.True(AssetBundleSubGameManager.Instance.IsReady);
            // The list holds only the product of the one plist picked; for example, English with
            // the channel that gives hw.unlock yields hw.unlock, not en.unlock.
            Assert.Equal(new[] { product }, Store.StoreService.Products);
            Assert.NotNull(GameObject.Find("Game001Started"));
        }

        [Fact]
        public void QuitGameGoesToMainSceneAndDropsTheSubGame()
        {
            WriteFile("Assets/MainApp/LuaScripts/CommonMain.lua.txt",
                "LoadingSceneBase = {} function LoadingSceneBase:GotoScene(a, b, t) CS.UnityEngine.GameObject(a .. '|' .. b .. '|' .. t) end");
            Assert.NotNull(XLuaManagerMain.Instance.GetLuaEnv());
            StartGame001();
            // Reading the asset names installs game001_res, so the check before quitting shows the
            // bundle is held and the one after shows QuitGame released it.
            AssetBundleSubGameManager.Instance.FindAllAssetNames("game001_res");
            Assert.True(Held(Installed("game001", "game001_res")));
            // Created before quitting so the test can see QuitGame destroy an object of this name.
            new GameObject("_LBLibrarySubGameUnity_");
            GameManager.Instance.QuitGame();
            StandIn.Step();
            // The CommonMain stub names an object from GotoScene's three arguments, so this object
            // proves the call was GotoScene('MainApp_MainScene', 'MainApp_LoadingScene', 1).
            Assert.NotNull(GameObject.Find("MainApp_MainScene|MainApp_LoadingScene|1"));
            Assert.Equal("", XLuaManager.CurrentGameFolder);
            Assert.Null(GameObject.Find("_LBLibrarySubGameUnity_"));
            Assert.False(Held(Installed("game001", "game001_res")));
        }

        // The main app's plists are copied when missing, and synced on every run.
        [Fact]
        public void MainAppStoreSyncCopiesAndSyncsEachRun()
        {
            WriteStores("Assets/MainApp/Store/");
            GameManager.Instance.DoMainAppIAPDataSync();
            // A tenth of a second of frames gives the sync time to copy and read the plists before
            // the check.
            StandIn.RunFor(0.1f);
            Assert.Equal(new[] { "en.unlock" }, Store.StoreService.Products);
            Assert.Contains("hw.unlock", File.ReadAllText(PathOf("persistent/mainapp/Store/HUAWEI/productInfo.plist")));
            // Clearing the products and deleting the persisted English plist makes the second run
            // prove both the copy of a missing file and a fresh sync.
            Store.StoreService.Reset();
            File.Delete(PathOf("persistent/mainapp/Store/English/productInfo.plist"));
            GameManager.Instance.DoMainAppIAPDataSync();
            StandIn.RunFor(0.1f);
            Assert.Equal(new[] { "en.unlock" }, Store.StoreService.Products);
        }
    }
}
