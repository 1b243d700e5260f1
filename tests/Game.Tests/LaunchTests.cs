/*
 * Tests startup through the GameLaunch component. It checks which load pattern is chosen in the
 * editor and when loading from bundles, whether the main app's bundle manager is ready or failed
 * when GameMain.Start runs, and the console route that runs Lua chunks in the main runtime.
 * WriteMainApp writes the main app's streaming assets: a bundle manifest, a resources manifest, a
 * packages file and one bundle, optionally holding the launch prefab and GameMain. The test
 * GameMain logs the manager's IsReady and IsFailed flags; Started finds that line, and Launch
 * steps frames until it appears.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests : StandInTest
    {
        const string PrefabPath = "Assets/MainApp/Prefabs/GameLaunch.prefab";
        const string LuaPath = "Assets/MainApp/LuaScripts/GameMain.lua.txt";
        const string GameMain = "GameMain = {}\nfunction GameMain.Start()\n" +
            " local m = CS.AssetBundleBrowser.AssetBundlePacker.AssetBundleManager.Instance\n" +
            " CS.UnityEngine.Debug.Log('GameMain.Start ready=' .. tostring(m.IsReady) .. ' failed=' .. tostring(m.IsFailed))\nend\n";

        /// <summary>
        /// Saved so Dispose can restore StandIn.IsEditor after a test changes it.
        /// </summary>
        readonly bool editor = StandIn.IsEditor;

        // The main app's installed files; bundled puts the prefab and GameMain in its one bundle.
        void WriteMainApp(bool bundled)
        {
            // The resources manifest lists these two asset paths only when bundled; otherwise
            // mainapp_launch lists no assets and its bundle is written empty.
            string assets = bundled ? "\"" + PrefabPath + "\",\"" + LuaPath + "\"" : "";
            WriteBundle("Assets/StreamingAssets/mainapp/AssetBundle", new Dictionary<string, byte[]> {
                ["assetbundlemanifest"] = Encoding.UTF8.GetBytes("{\"bundles\":{\"mainapp_launch\":[]}}") });
            WriteFile("Assets/StreamingAssets/mainapp/ResourcesManifest.cfg", "{\"Version\":1,\"AssetBundles\":{\"mainapp_launch\":" +
                "{\"AssetBundleName\":\"mainapp_launch\",\"IsNative\":true,\"Assets\":[" + assets + "],\"Scenes\":[]}}}");
            WriteFile("Assets/StreamingAssets/mainapp/ResourcesPackages.cfg", "{\"Packages\":{}}");
            WriteBundle("Assets/StreamingAssets/mainapp/mainapp_launch", bundled ? new Dictionary<string, byte[]> {
                [PrefabPath] = File.ReadAllBytes(PathOf(PrefabPath)), [LuaPath] = Encoding.UTF8.GetBytes(GameMain) }
                : new Dictionary<string, byte[]>());
        }

        static string Started()
        {
            // Returns the first log line containing GameMain.Start, or null before it has run.
            lock (StandIn.Logs) return StandIn.Logs.Find(l => l.Contains("GameMain.Start"));
        }

        // The start: GameLaunch on the first scene's object, frames until GameMain.Start has run.
        static void Launch()
        {
            new GameObject("GameLaunch").AddComponent<GameLaunch>();
            StepUntil(() => Started() != null);
        }

        [Theory]
        [InlineData(true, "Log: GameMain.Start ready=true failed=false")]
        [InlineData(false, "Log: GameMain.Start ready=false failed=true")]
        public void LaunchInEditorWaitsForMainAppThenStartsGameMain(bool withMainApp, string started)
        {
            // Without the main app's files the manager ends failed, yet GameMain.Start still runs
            // from the editor asset path, as the second data row expects.
            if (withMainApp) WriteMainApp(false);
            WriteFile(LuaPath, GameMain);
            Launch();
            Assert.IsType<DefaultLoadPattern>(ResourcesManager.LoadPattern);
            Assert.IsType<DefaultLoadPattern>(SceneResourcesManager.LoadPattern);
            Assert.True(SettingReader.ScriptableObject.IsNeedHotFix);
            Assert.Equal(started, Started());
            // XLuaManagerMain sits on the instantiated launch prefab, and the singleton refers to
            // that component.
            Assert.Same(XLuaManagerMain.Instance, GameObject.Find("GameLaunch(Clone)").GetComponent<XLuaManagerMain>());
            Assert.True(XLuaManagerMain.Instance.HasGameStart);
        }

        // A player, or the editor set to load from bundles: prefab and GameMain come from the main app's bundle.
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void LaunchFromBundlesInPlayerOrWhenSet(bool isEditor, bool fromBundle)
        {
            // The rows cover a player with the setting off and the editor with it on; both expect
            // bundle load patterns and a ready manager.
            StandIn.IsEditor = isEditor;
            Setting.isLoadFromAssetBundle = fromBundle;
            WriteMainApp(true);
            Launch();
            Assert.IsType<AssetBundleLoadPattern>(ResourcesManager.LoadPattern);
            Assert.IsType<AssetBundleLoadPattern>(SceneResourcesManager.LoadPattern);
            Assert.Equal("Log: GameMain.Start ready=true failed=false", Started());
            Assert.NotNull(GameObject.Find("GameLaunch(Clone)").GetComponent<XLuaManagerMain>());
        }

        static string Post(string chunk)
        {
            using (var client = new HttpClient())
            {
                // StepUntil keeps frames running while the request is pending, so the game loop
                // can serve the chunk before the reply is read.
                var reply = client.PostAsync("http://127.0.0.1:55055/dostring", new StringContent(chunk));
                StepUntil(() => reply.IsCompleted);
                return reply.Result.Content.ReadAsStringAsync().Result;
            }
        }

        [Fact]
        public void ConsoleRunsChunkInMainLuaAndAnswers()
        {
            WriteFile(LuaPath, GameMain);
            Launch();
            // The reply starts with DONE, followed by the log lines the chunk produced; seeing
            // GameMain proves the chunk ran in the main Lua state.
            Assert.Equal("DONE\nLog: console sees GameMain true",
                Post("CS.UnityEngine.Debug.Log('console sees GameMain ' .. tostring(GameMain ~= nil))"));
            string failed = Post("error('boom')");
            // A Lua error comes back as an Error line with the xLua exception text instead of
            // failing the request.
            Assert.StartsWith("DONE\nError: xLua exception : ", failed);
            Assert.Contains("boom", failed);
        }

        public override void Dispose()
        {
            StandIn.IsEditor = editor;
            base.Dispose();
        }
    }
}
