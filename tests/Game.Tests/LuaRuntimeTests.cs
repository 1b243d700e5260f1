/*
 * Tests the two Lua runtimes and the per-frame driver. XLuaManagerMain loads CommonMain and
 * GameMain from the main app and forwards Update, scene loads and quit to them. It can reload one
 * script or restart with a fresh LuaEnv, and it resolves require through a bare path, then the
 * framework folder, then the container folder. XLuaManager is the sub-game runtime: its folder
 * comes from the resources setting, and RestartGame replaces its LuaEnv only when the folder
 * changed or after QuitGame. LuaUpdater calls the Lua globals FixedUpdate, Update and LateUpdate
 * each frame until released, logging errors and carrying on.
 */
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using UnityEngine.SceneManagement;
using XLua;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main Lua runtime, the sub-game Lua runtime and LuaUpdater.</summary>
    public class LuaRuntimeTests : StandInTest
    {
        /// <summary>
        /// The main app's script folder, searched after Framework by the main loader.
        /// </summary>
        const string Container = "Assets/MainApp/LuaScripts/";
        const string Framework = "Assets/BravaVanUnityContainerCore/XLua/LuaScripts/";

        // CommonMain starts the record and counts Update calls; GameMain records its hooks.
        const string CommonMain = "events = {'common'} frames = 0 function Update(dt, udt) frames = frames + 1 end";
        /// <summary>
        /// loads counts how often the file ran in the same LuaEnv, so a reload shows 2 while a
        /// fresh env starts again at 1.
        /// </summary>
        const string GameMain = "GameMain = {} loads = (loads or 0) + 1 " +
            "function GameMain.Start() table.insert(events, 'start') end " +
            "function GameMain.OnLevelWasLoaded(n) table.insert(events, 'level:' .. n) end " +
            "function GameMain.OnApplicationQuit() table.insert(events, 'quit') end";

        /// <summary>
        /// Returns the chunk's first result; Lua integers arrive as long, hence 3L and 2L in the
        /// assertions.
        /// </summary>
        static object Lua(LuaEnv env, string chunk) => env.DoString(chunk)[0];

        [Fact]
        public void MainRuntimeRunsCommonAndGameMainWithUpdateSceneAndQuitHooks()
        {
            WriteFile(Container + "CommonMain.lua.txt", CommonMain);
            WriteFile(Container + "GameMain.lua.txt", GameMain);
            LuaEnv env = XLuaManagerMain.Instance.GetLuaEnv();
            // The assertion expects three Update calls over these 0.05 s of frames.
            StandIn.RunFor(0.05f);
            Assert.Equal(3L, Lua(env, "return frames"));

            SceneManager.LoadSceneAsync("Level1");
            // Two frames let the asynchronous scene load finish and OnLevelWasLoaded receive
            // Level1.
            StandIn.Step();
            StandIn.Step();
            Application.Quit();
            Assert.Equal("common,start,level:Level1,quit", Lua(env, "return table.concat(events, ',')"));
        }

        [Fact]
        public void RestartGivesAFreshRuntimeAndReloadScriptRunsTheEditedFile()
        {
            WriteFile(Container + "CommonMain.lua.txt", CommonMain);
            WriteFile(Container + "GameMain.lua.txt", GameMain);
            XLuaManagerMain manager = XLuaManagerMain.Instance;
            // Set so the test can show that Restart drops the old env's globals.
            manager.SafeDoString("marker = 1");
            // The file edited since it was loaded: the reload runs the new text.
            WriteFile(Container + "GameMain.lua.txt", GameMain + " edited = true");
            manager.ReloadScript("GameMain");
            // loads is 2 because ReloadScript ran GameMain again in the same env, and edited shows
            // the new text was read.
            Assert.Equal((2L, true), (Lua(manager.GetLuaEnv(), "return loads"), Lua(manager.GetLuaEnv(), "return edited")));

            manager.Restart();
            // No dispose refusal is logged, because the old env holds no C# callbacks.
            Assert.DoesNotContain(StandIn.Logs, l => l.Contains("C# callback"));
            LuaEnv env = manager.GetLuaEnv();
            Assert.Null(Lua(env, "return marker"));
            // The new env has run CommonMain and GameMain.Start again, with no trace of the old
            // events.
            Assert.Equal("common,start", Lua(env, "return table.concat(events, ',')"));
            StandIn.Step();
            // One frame gives one Update call on the fresh counter.
            Assert.Equal(1L, Lua(env, "return frames"));
        }

        [Fact]
        public void AFailedGameMainStartIsLoggedAndNotCountedAsStarted()
        {
            // Only the framework GameMain exists and it throws; CommonMain is absent, so an error
            // naming it is logged as well.
            WriteFile(Framework + "GameMain.lua.txt", "GameMain = {} function GameMain.Start() error('no start') end");
            Assert.False(XLuaManagerMain.Instance.HasGameStart);
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("CommonMain"));
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("no start"));
            // Creating the sub-game env likewise leaves XLuaManager.HasGameStart false.
            XLuaManager.Instance.GetLuaEnv();
            Assert.False(XLuaManager.HasGameStart);
        }

        [Fact]
        public void MainLoaderTriesBarePathThenFrameworkThenContainer()
        {
            WriteFile(Framework + "Order.lua.txt", "return 'framework'");
            WriteFile(Container + "Order.lua.txt", "return 'container'");
            WriteFile(Container + "Only.lua.txt", "return 'container'");
            WriteFile("Assets/Lib/Bare.lua.txt", "return 'bare'");
            LuaEnv env = XLuaManagerMain.Instance.GetLuaEnv();
            // Order exists in both folders and the framework copy wins; Only exists only in the
            // container; the dotted name resolves to Assets/Lib/Bare.lua.txt through the bare-path
            // try.
            Assert.Equal("framework container bare",
                Lua(env, "return require('Order') .. ' ' .. require('Only') .. ' ' .. require('Assets.Lib.Bare')"));
        }

        [Fact]
        public void MainLuaAddsAProjectEventHandlerAndRemovesIt()
        {
            var tween = new GameObject("Tween").AddComponent<TweenerEventDelegate>();
            LuaEnv env = XLuaManagerMain.Instance.GetLuaEnv();
            env.Global.Set("tween", tween);
            // '+' adds onFinish as a handler; once '-' removes it, the second finish adds nothing,
            // so names holds Tween once.
            env.DoString("names = '' function onFinish(go) names = names .. go.name return true end tween:OnTweenerFinished('+', onFinish)");
            tween.OnPlayedFinished(tween.gameObject);
            env.DoString("tween:OnTweenerFinished('-', onFinish)");
            tween.OnPlayedFinished(tween.gameObject);
            Assert.Equal("Tween", Lua(env, "return names"));
        }

        [Fact]
        public void MainSafeDoStringLogsOnlyWhenAsked()
        {
            XLuaManagerMain manager = XLuaManagerMain.Instance;
            // Without the flag, the error is swallowed and nothing is logged.
            manager.SafeDoString("error('quiet')");
            Assert.DoesNotContain(StandIn.Logs, l => l.Contains("quiet"));
            manager.SafeDoString("error('loud')", true);
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("loud"));
        }

        [Fact]
        public void SubGameRuntimeTakesItsFolderFromSettingsAndRestartsOnlyForAnotherFolderOrAfterQuit()
        {
            WriteFile("Assets/Game/Game001/LuaScripts/GameMain.lua.txt", "GameMain = {} function GameMain.Start() game = 'one' end");
            WriteFile("Assets/Game/Game002/LuaScripts/GameMain.lua.txt", "GameMain = {} function GameMain.Start() game = 'two' end");
            XLuaManager manager = XLuaManager.Instance;
            // Settings point at Game001 here, so the first env runs that game's GameMain.
            Assert.Equal("Game001", ResourcesManager.GAME_FOLDER);
            Assert.Equal("one", Lua(manager.GetLuaEnv(), "return game"));

            LuaEnv first = manager.GetLuaEnv();
            // Same folder and no quit: RestartGame keeps the existing env.
            Run(manager.RestartGame());
            Assert.Same(first, manager.GetLuaEnv());

            // Changing the folder and launching Game002's bundles makes the next restart build a
            // new env that runs Game002's GameMain.
            ResourcesManager.SetGameFolderName("Game002");
            AssetBundleSubGameManager.Instance.Launch("Game002");
            Run(manager.RestartGame());
            Assert.NotSame(first, manager.GetLuaEnv());
            Assert.Equal("two", Lua(manager.GetLuaEnv(), "return game"));

            LuaEnv second = manager.GetLuaEnv();
            // After QuitGame, even the same folder gets a new env.
            manager.QuitGame();
            Run(manager.RestartGame());
            Assert.NotSame(second, manager.GetLuaEnv());
        }

        [Fact]
        public void SubGameRestartLogsADisposeRefusedForAHeldLuaCallback()
        {
            XLuaManager manager = XLuaManager.Instance;
            // The handler added from Lua leaves C# holding a Lua function, so disposing the env on
            // restart is refused and the refusal is logged.
            manager.GetLuaEnv().Global.Set("tween", new GameObject("Tween").AddComponent<TweenerEventDelegate>());
            manager.SafeDoString("tween:OnTweenerFinished('+', function() return true end)");
            ResourcesManager.SetGameFolderName("Game002");
            AssetBundleSubGameManager.Instance.Launch("Game002");
            Run(manager.RestartGame());
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("try to dispose a LuaEnv with C# callback!"));
        }

        [Fact]
        public void SubGameErrorsAreLogged()
        {
            XLuaManager manager = XLuaManager.Instance;
            manager.SafeDoString("error('boom')");
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("boom"));
            manager.SafeDoString("require('Missing')");
            // When a module is missing, the loader's error names the file it looked for after
            // trying every path.
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("Load lua script error with all paths:Missing.lua.txt"));
        }

        [Fact]
        public void UpdaterCallsTheLuaGlobalsEachFrameUntilReleased()
        {
            // A standalone env, so the updater is tested apart from either manager.
            var env = new LuaEnv();
            env.DoString("calls = {} function Update(dt, udt) calls[#calls + 1] = string.format('u%.2f/%.2f', dt, udt) end " +
                "function LateUpdate() calls[#calls + 1] = 'l' end function FixedUpdate(fdt) calls[#calls + 1] = string.format('f%.2f', fdt) end");
            var updater = new GameObject("Updater").AddComponent<LuaUpdater>();
            updater.OnInit(env);
            // One 0.03 s step yields FixedUpdate with a 0.02 s fixed step, Update with 0.03 for
            // both delta arguments, then LateUpdate, in that order.
            StandIn.Step(0.03f);
            Assert.Equal("f0.02,u0.03/0.03,l",
                Lua(env, "return table.concat(calls, ',')"));

            // After OnDispose, another frame adds no calls, leaving three.
            updater.OnDispose();
            StandIn.Step(0.02f);
            Assert.Equal(3L, Lua(env, "return #calls"));
        }

        [Fact]
        public void UpdaterLogsALuaErrorAndKeepsCalling()
        {
            var env = new LuaEnv();
            env.DoString("n = 0 function Update() n = n + 1 error('bad frame') end");
            new GameObject("Updater").AddComponent<LuaUpdater>().OnInit(env);
            StandIn.Step();
            StandIn.Step();
            Assert.Equal(2L, Lua(env, "return n"));
            // Each frame's error is logged under luaUpdate err with the Lua message, and the next
            // frame still calls Update.
            Assert.Equal(2, StandIn.Logs.FindAll(l => l.Contains("luaUpdate err") && l.Contains("bad frame")).Count);
        }
    }
}
