// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// An asset bundle is a zip file whose entry names are lower-case asset paths
// ("assets/game/g1/luascripts/gamemain.lua.txt"); a scene is an empty entry "<name>.unity"; the
// main manifest bundle holds "assetbundlemanifest": {"bundles":{"<bundle>":["<dependency>", ...]}}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        const string ManifestEntry = "assetbundlemanifest";
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        static BundleRunner s_Runner;

        string m_Path;
        Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_Objects = new Dictionary<string, Object>();

        static AssetBundle()
        {
            StandIn.OnReset += () => { s_Loaded.Clear(); s_Runner = null; };
        }

        // Null when the file is absent or not a zip, or (as in Unity) when it is already loaded.
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (s_Loaded.Any(b => b.m_Path == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle();
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(full))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (var ms = new MemoryStream())
                        {
                            using (Stream s = e.Open()) s.CopyTo(ms);
                            bundle.m_Entries[e.FullName.ToLowerInvariant()] = ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            bundle.m_Path = full;
            bundle.name = Path.GetFileName(full);
            s_Loaded.Add(bundle);
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            return m_Entries.Keys.Where(k => !k.EndsWith(".unity")).ToArray();
        }

        // By full asset path, or by file name without its last extension, ignoring case.
        string FindEntry(string name)
        {
            // A null name quietly finds no entry here and gives null, whereas Unity's LoadAsset
            // throws ArgumentException for a null or empty asset name.
            string key = (name ?? "").ToLowerInvariant();
            if (m_Entries.ContainsKey(key)) return key;
            return m_Entries.Keys.FirstOrDefault(k => !k.EndsWith(".unity") && Path.GetFileNameWithoutExtension(k) == key);
        }

        // The same object is returned for the same asset and type while the bundle stays loaded.
        public Object LoadAsset(string name, Type type)
        {
            string entry = FindEntry(name);
            if (entry == null) return null;
            type = type ?? typeof(Object);
            string key = entry + "|" + type.FullName;
            Object obj;
            if (m_Objects.TryGetValue(key, out obj) && obj != null) return obj;
            obj = entry == ManifestEntry
                ? AssetBundleManifest.FromJson(m_Entries[entry])
                : AssetFiles.Decode(entry, m_Entries[entry], type);
            if (obj == null || !type.IsInstanceOfType(obj)) return null;
            m_Objects[key] = obj;
            return obj;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        // Done next frame, when the asset is read (the bundle must still be loaded then).
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            if (s_Runner == null) s_Runner = Engine.HiddenRunner<BundleRunner>("[AssetBundleRequests]");
            s_Runner.StartCoroutine(Finish(request, name, type));
            return request;
        }

        IEnumerator Finish(AssetBundleRequest request, string name, Type type)
        {
            yield return null;
            request.asset = LoadAsset(name, type);
            request.isDone = true;
        }

        // true also destroys the objects loaded from this bundle.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Objects.Values)
                    if (o != null) DestroyImmediate(o);
            }
            m_Objects.Clear();
            m_Entries = new Dictionary<string, byte[]>();
            s_Loaded.Remove(this);
            DestroyImmediate(this);
        }

        internal class BundleRunner : MonoBehaviour
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        Dictionary<string, string[]> m_Bundles = new Dictionary<string, string[]>();

        internal static AssetBundleManifest FromJson(byte[] bytes)
        {
            var json = JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes));
            var manifest = new AssetBundleManifest();
            manifest.name = "AssetBundleManifest";
            var bundles = json["bundles"] as JObject;
            if (bundles != null)
            {
                foreach (var p in bundles.Properties())
                    manifest.m_Bundles[p.Name] = p.Value.Select(v => (string)v).ToArray();
            }
            return manifest;
        }

        // Every direct and indirect dependency of the bundle.
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var todo = new Queue<string>();
            todo.Enqueue(assetBundleName);
            while (todo.Count > 0)
            {
                string[] deps;
                if (!m_Bundles.TryGetValue(todo.Dequeue(), out deps)) continue;
                foreach (string d in deps)
                {
                    if (d == assetBundleName || result.Contains(d)) continue;
                    result.Add(d);
                    todo.Enqueue(d);
                }
            }
            return result.ToArray();
        }
    }
}
