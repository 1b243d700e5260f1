using System.Collections;
using System.IO;
using TORVILOR;
using UnityEngine;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Paths and config files of the bundle managers. Each app (mainapp or a game name in lower
    /// case) has its own folder: INITIAL_PATH/app holds the installed files, PATH/app the copies.
    /// </summary>
    public static class Common
    {
        private const string MAIN_MANIFEST_FILE_NAME = "AssetBundle";
        public const string RESOURCES_MANIFEST_FILE_NAME = "ResourcesManifest.cfg";
        private const string RESOURCES_PACKAGES_FILE_NAME = "ResourcesPackages.cfg";

        public static readonly string[] MAIN_CONFIG_NAME_ARRAY =
        {
            MAIN_MANIFEST_FILE_NAME,
            RESOURCES_MANIFEST_FILE_NAME,
            RESOURCES_PACKAGES_FILE_NAME,
        };

        // Read on every use, so they follow the application's paths.
        public static string PATH { get { return Application.persistentDataPath; } }
        public static string INITIAL_PATH { get { return Application.streamingAssetsPath; } }

        public static string GetFileFullName(string file_name, string app)
        {
            return PATH + "/" + app.ToLower() + "/" + file_name;
        }

        public static string GetInitialFileFullName(string file_name, string app)
        {
            return INITIAL_PATH + "/" + app.ToLower() + "/" + file_name;
        }

        /// <summary>
        /// A scratch place for a file read once and deleted, e.g. the installed manifest.
        /// </summary>
        public static string GetCacheFileFullName(string file_name, string app)
        {
            return Application.temporaryCachePath + "/" + app.ToLower() + "/" + file_name;
        }

        /// <summary>
        /// A missing source copies nothing.
        /// </summary>
        public static IEnumerator StartCopyFile(string src, string dest)
        {
            FileHelper.SyncCopyStreamingAssetsToFile(src, dest);
            yield return null;
        }

        public static IEnumerator StartCopyInitialFile(string file_name, string app)
        {
            return StartCopyFile(GetInitialFileFullName(file_name, app), GetFileFullName(file_name, app));
        }

        /// <summary>
        /// The AssetBundleManifest in the app's main manifest bundle, or null.
        /// </summary>
        public static AssetBundleManifest LoadMainManifest(string app)
        {
            AssetBundle main_ab = AssetBundle.LoadFromFile(GetFileFullName(MAIN_MANIFEST_FILE_NAME, app));
            if (main_ab == null) return null;

            AssetBundleManifest manifest = main_ab.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            // The manifest object stays usable; only the bundle is released.
            main_ab.Unload(false);
            return manifest;
        }

        public static ResourcesManifest LoadResourcesManifest(string app)
        {
            return LoadResourcesManifestByPath(GetFileFullName(RESOURCES_MANIFEST_FILE_NAME, app));
        }

        /// <summary>
        /// Null when the file is missing or unreadable.
        /// </summary>
        public static ResourcesManifest LoadResourcesManifestByPath(string full_name)
        {
            ResourcesManifestData data = LoadJson<ResourcesManifestData>(full_name);
            return data != null ? new ResourcesManifest(data) : null;
        }

        public static ResourcesPackages LoadResourcesPackages(string app)
        {
            ResourcesPackagesData data = LoadJson<ResourcesPackagesData>(GetFileFullName(RESOURCES_PACKAGES_FILE_NAME, app));
            return data != null ? new ResourcesPackages(data) : null;
        }

        private static T LoadJson<T>(string full_name) where T : class
        {
            if (!File.Exists(full_name)) return null;
            try
            {
                return SimpleJson.SimpleJson.DeserializeObject<T>(File.ReadAllText(full_name));
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Can't read " + full_name + "\n" + e.Message);
                return null;
            }
        }
    }
}
