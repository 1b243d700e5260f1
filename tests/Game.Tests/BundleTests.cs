/*
 * Writes installed bundle sets to disk for a main app and a sub-game, launches their bundle
 * managers, and checks launching, copying to the persistent folder, lookups, loading and timed
 * unloading. BundleTest writes each app under Assets/StreamingAssets/<app>/ as bundle files, a
 * manifest bundle holding each bundle's dependencies as JSON, and the ResourcesManifest.cfg and
 * ResourcesPackages.cfg files. The tests then step the managers until their launch finishes.
 * BothReady launches the main app before the sub-game, whose game001_res bundle depends on
 * mainapp_common. Held tells whether a manager still has a bundle open by trying to load that
 * bundle a second time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AssetBundleBrowser.AssetBundlePacker;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Installed bundle sets for "mainapp" and "game001", and their managers launched.</summary>
    public abstract class BundleTest : StandInTest
    {
        /// <summary>
        /// MainText is stored in mainapp_common. SubText and SubTex are stored in game001_res, and
        /// level1 lists both of them.
        /// </summary>
        protected const string MainText = "assets/mainapp/prefabs/hello.txt";
        protected const string SubText = "assets/game/game001/data/a.txt";
        protected const string SubTex = "assets/game/game001/data/b.png";

        /// <summary>
        /// Deps fills this bundle's entry in the manifest's dependency map. Native goes into
        /// ResourcesManifest.cfg as IsNative, and the tests expect a bundle with Native false not
        /// to be copied and to be reported as absent.
        /// </summary>
        protected class Ab
        {
            public string Name;
            public bool Native = true;
            public string[] Deps = { }, Scenes = { };
            public Dictionary<string, byte[]> Assets = new Dictionary<string, byte[]>();
        }

        protected static byte[] Utf8(string text) => Encoding.UTF8.GetBytes(text);

        /// <summary>
        /// Gives the path of a file in the installed (StreamingAssets) copy of an app, as opposed
        /// to the persistent copy.
        /// </summary>
        protected string Installed(string app, string file) => PathOf("Assets/StreamingAssets/" + app + "/" + file);

        /// <summary>StreamingAssets/app/: the bundles, the manifest bundle and the two cfg files.</summary>
        protected void WriteApp(string app, uint version, object packages, params Ab[] bundles)
        {
            string dir = "Assets/StreamingAssets/" + app + "/";
            // Each scene becomes an empty "<scene>.unity" entry next to the assets in the same
            // bundle. ToDictionary throws if an asset key repeats a scene entry.
            foreach (Ab b in bundles)
                WriteBundle(dir + b.Name, b.Assets.Concat(b.Scenes.Select(s => KeyValuePair.Create(s + ".unity", new byte[0]))).ToDictionary(e => e.Key, e => e.Value));
            // The manifest bundle is always named "AssetBundle" and has one entry,
            // "assetbundlemanifest", holding JSON shaped like
            // {"bundles":{"game001_res":["mainapp_common"],...}}. Deleting this file makes the
            // launch fail with LoadMainManifestFailed.
            WriteBundle(dir + "AssetBundle", new Dictionary<string, byte[]> { ["assetbundlemanifest"] =
                Utf8(JsonConvert.SerializeObject(new { bundles = bundles.ToDictionary(b => b.Name, b => b.Deps) })) });
            // Maps each bundle name to its native flag, asset keys and scene names under the given
            // Version. RelaunchCopiesAgainOnlyWhenNeeded compares this Version with the Version in
            // the persistent copy.
            WriteFile(dir + "ResourcesManifest.cfg", JsonConvert.SerializeObject(new { Version = version, AssetBundles = bundles.ToDictionary(b => b.Name,
                b => new { AssetBundleName = b.Name, IsNative = b.Native, Assets = b.Assets.Keys, Scenes = b.Scenes }) }));
            // For WriteGame001 this writes
            // {"Packages":{"level1":{"Name":"level1","AssetList":[SubText,SubTex]}}}. WriteMainApp
            // writes an empty Packages object.
            WriteFile(dir + "ResourcesPackages.cfg", JsonConvert.SerializeObject(new { Packages = packages }));
        }

        protected void WriteMainApp() => WriteApp("mainapp", 1, new { },
            new Ab { Name = "mainapp_common", Assets = { [MainText] = Utf8("main hello") } });

        /// <summary>
        /// Version defaults to 1. game001_res holds the text "alpha" and a 3×2 red PNG,
        /// game001_scene holds one scene, and game001_extra is the only non-native bundle.
        /// </summary>
        protected void WriteGame001(uint version = 1) => WriteApp("game001", version,
            new { level1 = new { Name = "level1", AssetList = new[] { SubText, SubTex } } },
            new Ab { Name = "game001_res", Deps = new[] { "mainapp_common" },
                Assets = { [SubText] = Utf8("alpha"), [SubTex] = Png(3, 2, new Color32(255, 0, 0, 255)) } },
            new Ab { Name = "game001_scene", Scenes = new[] { "Game001_TestScene" } },
            new Ab { Name = "game001_extra", Native = false, Assets = { ["assets/game/game001/data/extra.txt"] = Utf8("x") } });

        /// <summary>
        /// Only waits on WaitForLaunch and does not call Launch, unlike GameReady.
        /// </summary>
        protected static AssetBundleManager MainReady()
        {
            StepUntil(AssetBundleManager.Instance.WaitForLaunch);
            return AssetBundleManager.Instance;
        }

        protected static AssetBundleSubGameManager GameReady()
        {
            // The game is launched as "Game001", while its files sit in lower-case game001
            // folders.
            AssetBundleSubGameManager.Instance.Launch("Game001");
            StepUntil(AssetBundleSubGameManager.Instance.WaitForLaunch);
            return AssetBundleSubGameManager.Instance;
        }

        protected AssetBundleSubGameManager BothReady()
        {
            WriteMainApp();
            WriteGame001();
            MainReady();
            return GameReady();
        }

        /// <summary>The engine refuses to load a bundle twice, so a refused load means a manager holds it.</summary>
        protected static bool Held(string path)
        {
            // A null from the second load counts as held, so a missing file would also read as
            // held. A bundle that does load is unloaded again with Unload(false), so the check
            // itself leaves nothing open.
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null) return true;
            bundle.Unload(false);
            return false;
        }

        protected void WriteStores(string folder)
        {
            // Each store folder <lang>/productInfo.plist.txt gets a plist with one product id.
            // FirstLaunchCopiesInstalledFiles expects these files in the persistent Store folder
            // without the .txt suffix.
            foreach (var (lang, id) in new[] { ("Chinese", "cn.unlock"), ("English", "en.unlock"), ("HUAWEI", "hw.unlock") })
                WriteFile(folder + lang + "/productInfo.plist.txt",
                    "<plist><dict><key>products</key><array><string>" + id + "</string></array></dict></plist>");
        }
    }

    public class BundleTests : BundleTest
    {
        [Theory, InlineData(true), InlineData(false)]
        public void MainAppLaunchesReadyOrFailed(bool installed)
        {
            // Without installed files there is no main manifest, so the launch ends with
            // LoadMainManifestFailed and nothing is written to persistent/mainapp.
            if (installed) WriteMainApp();
            AssetBundleManager main = MainReady();
            Assert.Equal(installed, main.IsReady);
            Assert.Equal(installed ? emErrorCode.None : emErrorCode.LoadMainManifestFailed, main.ErrorCode);
            Assert.Equal(installed, File.Exists(PathOf("persistent/mainapp/ResourcesManifest.cfg")));
        }

        // First launch copies the installed configs (native bundles only under hot fix) and the store files.
        [Theory, InlineData(true), InlineData(false)]
        public void FirstLaunchCopiesInstalledFiles(bool hotFix)
        {
            // hotFix decides only whether the native game001_res is copied. The manifest bundle is
            // copied either way, and the non-native game001_extra is never copied.
            Setting.IsNeedHotFix = hotFix;
            WriteGame001(3);
            WriteStores("Assets/Game/Game001/Store/");
            ResourcesManager.SetGameFolderName("Game001");
            AssetBundleSubGameManager game = GameReady();
            Assert.True(game.IsReady);
            Assert.Equal(3u, game.Version);
            Assert.True(File.Exists(PathOf("persistent/game001/AssetBundle")));
            Assert.Equal(hotFix, File.Exists(PathOf("persistent/game001/game001_res")));
            Assert.False(File.Exists(PathOf("persistent/game001/game001_extra")));
            // The store files appear after the launch completes, so the test steps until the last
            // one exists before reading another.
            StepUntil(() => File.Exists(PathOf("persistent/game001/Store/HUAWEI/productInfo.plist")));
            Assert.Contains("en.unlock", File.ReadAllText(PathOf("persistent/game001/Store/English/productInfo.plist")));
        }

        // A later launch copies again only for an older, unreadable or interrupted copy, or a new single-game app version.
        [Theory]
        [InlineData("older", true)]
        [InlineData("same", false)]
        [InlineData("unreadable", true)]
        [InlineData("interrupted", true)]
        [InlineData("newAppVersion", true)]
        [InlineData("noInstalledManifest", false)]
        public void RelaunchCopiesAgainOnlyWhenNeeded(string local, bool copies)
        {
            // Installs version 2 and then copies every installed file into persistent, as if an
            // earlier launch had already copied them.
            WriteGame001(2);
            foreach (string file in Directory.GetFiles(PathOf("Assets/StreamingAssets/game001")))
                WriteBytes("persistent/game001/" + Path.GetFileName(file), File.ReadAllBytes(file));
            // With no installed ResourcesManifest.cfg there is nothing to compare against, and the
            // test expects no copy.
            if (local == "noInstalledManifest") File.Delete(Installed("game001", "ResourcesManifest.cfg"));
            // The persistent package list is left empty, so level1 can only be found if a new copy
            // overwrites it. This is how the test detects a copy.
            WriteFile("persistent/game001/ResourcesPackages.cfg", "{\"Packages\":{}}");
            // "older" writes Version 1 against the installed 2, "unreadable" writes text that is
            // not JSON, and every other case writes 2.
            WriteFile("persistent/game001/ResourcesManifest.cfg", local == "unreadable" ? "not json" : "{\"Version\":" + (local == "older" ? 1 : 2) + "}");
            // "interrupted" clears the finished flag. "newAppVersion" stores a copied app version
            // that differs from Application.version.
            PlayerPrefs.SetInt("CopyAllInitialFiles_IsFinish", local == "interrupted" ? 0 : 1);
            PlayerPrefs.SetString("Copied_Version", local == "newAppVersion" ? "0.9" : Application.version);
            Setting.isSingleGameApp = true;
            AssetBundleSubGameManager game = GameReady();
            Assert.True(game.IsReady);
            Assert.Equal(copies, game.ResourcesPackages.Find("level1") != null);
        }

        // Relaunching the running game, its name in any case, keeps the pack and what it loaded.
        [Fact]
        public void RelaunchOfTheRunningGameKeepsIt()
        {
            AssetBundleSubGameManager game = BothReady();
            // Loads game001_res so that the running game holds something the relaunch must keep.
            game.FindAllAssetNames("game001_res");
            // Relaunching the running game returns false, and its bundle is still open afterwards.
            Assert.False(game.Relaunch("Game001"));
            Assert.True(Held(Installed("game001", "game001_res")));
        }

        // A bundle held in the cache tier is used, not loaded a second time.
        [Fact]
        public void CachedBundleStillLoads()
        {
            AssetBundleSubGameManager game = BothReady();
            game.FindAllAssetNames("game001_res");
            // SaveAssetBundleToCache is non-public on the generic base class, so it is invoked by
            // reflection. The following load must then find the bundle in the cache tier.
            typeof(AssetBundleBaseGameManager<AssetBundleSubGameManager>).GetMethod("SaveAssetBundleToCache",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(game, null);
            Assert.Equal("alpha", game.LoadAsset<TextAsset>(SubText).text);
        }

        // Launch errors.
        [Theory]
        [InlineData("AssetBundle", emErrorCode.LoadMainManifestFailed)]
        [InlineData("ResourcesManifest.cfg", emErrorCode.LoadResourcesManiFestFailed)]
        public void LaunchFailsWithoutAManifest(string missing, emErrorCode error)
        {
            WriteGame001();
            // Each case deletes exactly one installed file. "AssetBundle" maps to
            // LoadMainManifestFailed and "ResourcesManifest.cfg" maps to
            // LoadResourcesManiFestFailed.
            File.Delete(Installed("game001", missing));
            AssetBundleSubGameManager game = GameReady();
            Assert.False(game.IsReady);
            Assert.Equal(error, game.ErrorCode);
        }

        // A sub-game asset loads after its main-app dependency; a missing dependency gives null.
        [Theory, InlineData(true), InlineData(false)]
        public void LoadAssetLoadsDependenciesFirst(bool dependencyInstalled)
        {
            AssetBundleSubGameManager game = BothReady();
            // The dependency is deleted after launch. The load then returns null and leaves
            // game001_res unheld.
            if (!dependencyInstalled) File.Delete(Installed("mainapp", "mainapp_common"));
            TextAsset text = game.LoadAsset<TextAsset>(SubText);
            Assert.Equal(dependencyInstalled, Held(Installed("game001", "game001_res")));
            if (!dependencyInstalled)
            {
                Assert.Null(text);
                return;
            }
            Assert.Equal("alpha", text.text);
            Assert.True(Held(Installed("mainapp", "mainapp_common")));
            // Uses the non-generic overload. The width of 3 comes from Png(3, 2, ...) in
            // WriteGame001.
            Assert.Equal(3, ((Texture2D)game.LoadAsset(typeof(Texture2D), SubTex)).width);
        }

        [Fact]
        public void LoadAssetAsyncAndSceneFinishLater()
        {
            AssetBundleSubGameManager game = BothReady();
            AssetBundleRequest request = game.LoadAssetAsync<TextAsset>(SubText);
            string loaded = null;
            // Records the name of the scene once it has actually loaded, which can happen only
            // after stepping.
            SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;
            AsyncOperation op = game.LoadSceneAsync("Game001_TestScene");
            // The scene bundle is held as soon as LoadSceneAsync returns, before the operation
            // finishes.
            Assert.True(Held(Installed("game001", "game001_scene")));
            // An unknown scene gives null instead of an operation.
            Assert.Null(game.LoadSceneAsync("Game001_Missing"));
            StepUntil(() => request.isDone && op.isDone);
            Assert.Equal("alpha", ((TextAsset)request.asset).text);
            Assert.Equal("Game001_TestScene", loaded);
        }

        // Existence checks and names, from the manifests and the copied files.
        [Fact]
        public void LookupsAnswerFromManifestsAndFiles()
        {
            // With hot fix, native bundles are copied to persistent. game001_extra, being
            // non-native, is reported as absent.
            Setting.IsNeedHotFix = true;
            AssetBundleSubGameManager game = BothReady();
            AssetBundleManager main = AssetBundleManager.Instance;
            Assert.True(main.IsExist("mainapp_common"));
            Assert.True(main.IsAssetExist(MainText));
            Assert.False(main.IsAssetExist(SubText));
            Assert.True(game.IsAssetExist(SubText));
            Assert.True(game.IsExist("game001_res"));
            Assert.False(game.IsExist("game001_extra"));
            Assert.True(game.IsSceneExist("Game001_TestScene"));
            Assert.False(game.IsSceneExist("Game002_TestScene"));
            // The result is sorted because the order FindAllAssetNames returns is not part of the
            // check.
            Assert.Equal(new[] { SubText, SubTex }, game.FindAllAssetNames("game001_res").OrderBy(n => n));
            Assert.Equal(new[] { "game001_res", "game001_scene" }, game.FindAllAssetBundleFilesNameByPackage("level1"));
            // An unknown package gives null, not an empty list.
            Assert.Null(game.FindAllAssetBundleFilesNameByPackage("level9"));
        }

        // Loaded bundles stay one second after the last load, then unload; UnloadAllAssetBundle at once.
        [Fact]
        public void TemporaryBundlesUnloadASecondAfterTheLastLoad()
        {
            // Timeline: the loads happen at 0 s and 0.5 s. At 1.2 s, 0.7 s after the last load,
            // the bundle is still held. At 1.6 s, 1.1 s after the last load, it has been released.
            AssetBundleSubGameManager game = BothReady();
            string res = Installed("game001", "game001_res");
            game.LoadAsset<TextAsset>(SubText);
            StandIn.RunFor(0.5f);
            game.LoadAsset<TextAsset>(SubText);
            StandIn.RunFor(0.7f);
            Assert.True(Held(res));
            StandIn.RunFor(0.4f);
            Assert.False(Held(res));
            // With false as the second argument, the bundle is still held 1.1 s later.
            // UnloadAllAssetBundle then releases it at once.
            game.LoadAsset<TextAsset>(SubText, false);
            StandIn.RunFor(1.1f);
            Assert.True(Held(res));
            game.UnloadAllAssetBundle(false);
            Assert.False(Held(res));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void ResourcesManagerLoadsThroughEitherPattern(bool bundles)
        {
            // Sets the game folder both patterns use. Relative paths resolve under
            // Assets/Game/Game001/.
            ResourcesManager.SetGameFolderName("Game001");
            if (bundles)
            {
                // The bundle case swaps in AssetBundleLoadPattern and launches both apps. The
                // other case keeps the current pattern and writes loose files with the same
                // contents.
                ResourcesManager.LoadPattern = new AssetBundleLoadPattern();
                BothReady();
            }
            else
            {
                WriteFile("Assets/MainApp/Prefabs/hello.txt", "main hello");
                WriteFile("Assets/Game/Game001/Data/a.txt", "alpha");
                WriteBytes("Assets/Game/Game001/Data/b.png", Png(3, 2, new Color32(255, 0, 0, 255)));
            }
            // LoadMainAppResource resolves under Assets/MainApp/ and LoadByRelativePath under the
            // game folder, so both patterns must return the same text.
            Assert.Equal("main hello", ((TextAsset)ResourcesManager.LoadMainAppResource("Prefabs/hello.txt")).text);
            Assert.Equal("alpha", ((TextAsset)ResourcesManager.LoadByRelativePath(typeof(TextAsset), "Data/a.txt")).text);
            Assert.Equal(3, ResourcesManager.Load<Texture2D>("Assets/Game/Game001/Data/b.png", false).width);
            // A missing asset with true as the second argument gives null, and no log line
            // mentions it.
            Assert.Null(ResourcesManager.Load<TextAsset>("Assets/Game/Game001/Data/none.txt", true));
            Assert.DoesNotContain(StandIn.Logs, l => l.Contains("none.txt"));
        }
    }
}
