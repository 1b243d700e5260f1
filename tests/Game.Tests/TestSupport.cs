using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: a clean engine, and its own temporary data and persistent folders.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        protected readonly string Root;
        readonly int screenWidth = StandIn.ScreenWidth, screenHeight = StandIn.ScreenHeight;
        WebServer.FileServer web;

        protected StandInTest()
        {
            StandIn.Reset();
            Store.StoreService.Reset();
            ResourcesManager.LoadPattern = new DefaultLoadPattern();
            SceneResourcesManager.LoadPattern = ResourcesManager.LoadPattern;
            ResourcesManager.SetGameFolderName(string.Empty);
            Root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            StandIn.DataPath = Path.Combine(Root, "Assets");
            StandIn.PersistentDataPath = Path.Combine(Root, "persistent");
            Directory.CreateDirectory(StandIn.PersistentDataPath);
            // What ships under the repo's Assets/ (settings, views and their placeholder assets).
            foreach (string file in Directory.GetFiles(Path.Combine(Repo, "Assets"), "*", SearchOption.AllDirectories))
                WriteBytes(Path.GetRelativePath(Repo, file), File.ReadAllBytes(file));
        }

        static readonly string Repo = FindRepo(AppContext.BaseDirectory);

        static string FindRepo(string dir) => File.Exists(Path.Combine(dir, "Game.sln")) ? dir : FindRepo(Path.GetDirectoryName(dir.TrimEnd('/')));

        /// <summary>The shipped settings, loaded; a test changes them in memory.</summary>
        protected static TORVILOR.SettingAsset Setting => TORVILOR.SettingReader.ScriptableObject;

        /// <summary>Full path of a path relative to the test's root ("Assets/..." or "persistent/...").</summary>
        protected string PathOf(string relative) => Path.Combine(Root, relative);

        protected string WriteFile(string relative, string text) => WriteBytes(relative, Encoding.UTF8.GetBytes(text));

        protected string WriteBytes(string relative, byte[] bytes)
        {
            string path = PathOf(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>A bundle in the stand-in's form: a zip whose entries are lower-case asset paths.</summary>
        protected string WriteBundle(string relative, IDictionary<string, byte[]> entries)
        {
            string path = PathOf(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using (Stream stream = zip.CreateEntry(entry.Key.ToLowerInvariant()).Open())
                        stream.Write(entry.Value, 0, entry.Value.Length);
                }
            }
            return path;
        }

        /// <summary>A PNG of the given size filled with one colour.</summary>
        protected static byte[] Png(int width, int height, Color32 color)
        {
            var texture = new Texture2D(width, height);
            var pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture.EncodeToPNG();
        }

        /// <summary>Steps frames until the condition holds; fails after the given time.</summary>
        protected static void StepUntil(Func<bool> condition, float seconds = 5f)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "condition not reached in time");
                StandIn.Step();
                if (Time.frameCount % 10 == 0) System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>Runs a coroutine on a host behaviour to its end.</summary>
        protected static void Run(IEnumerator routine)
        {
            bool done = false;
            IEnumerator Wrap() { yield return routine; done = true; }
            new GameObject("Host").AddComponent<Host>().StartCoroutine(Wrap());
            StepUntil(() => done);
        }

        class Host : MonoBehaviour
        {
        }

        protected static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f) =>
            Assert.True((expected - actual).magnitude < eps, "expected " + expected + ", got " + actual);

        protected static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>Serves the test's web/ folder on 127.0.0.1 for the given hosts until Dispose.</summary>
        protected void ServeWeb(params string[] hosts)
        {
            Directory.CreateDirectory(PathOf("web"));
            web = new WebServer.FileServer(PathOf("web"));
            web.Start();
            foreach (string host in hosts) StandIn.WebHosts[host] = "127.0.0.1:" + web.Port;
        }

        /// <summary>The requests the web server has had, one a line.</summary>
        protected string[] Requests() => File.Exists(PathOf("web/requests.log")) ? File.ReadAllLines(PathOf("web/requests.log")) : new string[0];

        public virtual void Dispose()
        {
            web?.Stop();
            StandIn.ScreenWidth = screenWidth;
            StandIn.ScreenHeight = screenHeight;
            StandIn.Reset();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
