/*
 * Prepares the main app's bundles. Init makes the three bundle dictionaries and starts Preprocess
 * as a coroutine. Preprocess compares the local ResourcesManifest.cfg with the installed one and,
 * when needed, runs CopyAllInitialFiles to bring the installed configs (and, under hot fix, the
 * native bundles) into the persistent folder. PreprocessFinished then loads the main manifest,
 * resources manifest and packages from that folder and sets Version and IsReady. A PlayerPrefs
 * marker kept by CopyAllInitialFiles lets the next launch notice a copy that stopped part way.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TORVILOR;
using UnityEngine;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// The main app's bundles (folder "mainapp"), launched once when the singleton starts.
    /// Loading and unloading come from AssetBundleBaseGameManager.
    /// </summary>
    public class AssetBundleManager : AssetBundleBaseGameManager<AssetBundleManager>
    {
        private const string MAIN_APP_NAME = "mainapp";

        // Its own marker, so an interrupted main-app copy and a sub-game copy do not mix.
        private const string COPY_FINISH_KEY = "MainApp_CopyAllInitialFiles_IsFinish";

        protected override void Init()
        {
            base.Init();

            // Each dictionary is created only while still null, so one that is already set keeps
            // its contents.
            if (assetbundle_permanent_ == null) assetbundle_permanent_ = new Dictionary<string, AssetBundle>();
            if (assetbundle_cache_ == null) assetbundle_cache_ = new Dictionary<string, AssetBundle>();
            if (assetbundle_temporary_ == null) assetbundle_temporary_ = new Dictionary<string, AssetBundle>();

            // Launch spans several frames; IsReady is set only once PreprocessFinished has loaded
            // both manifests.
            StartCoroutine(Preprocess());
        }

        //========================================================================
        //		Coroutine
        //========================================================================
        private IEnumerator Preprocess()
        {
            // As for a sub-game: copy the installed files when the local manifest is missing,
            // unreadable, older than the installed one, or the last copy was interrupted.
            bool do_initial_copy = true;
            string full_name = Common.GetFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, MAIN_APP_NAME);
            if (File.Exists(full_name))
            {
                string initial_full_name = Common.GetInitialFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, MAIN_APP_NAME);
                string cache_full_name = Common.GetCacheFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, MAIN_APP_NAME);

                // The installed manifest is first copied to the cache path so the same file loader
                // can read it; the copy is deleted below.
                yield return Common.StartCopyFile(initial_full_name, cache_full_name);
                ResourcesManifest initial = Common.LoadResourcesManifestByPath(cache_full_name);
                ResourcesManifest current = Common.LoadResourcesManifestByPath(full_name);
                // A missing or unreadable installed manifest counts as version 0, so any readable
                // local manifest is then kept.
                uint initial_version = initial != null ? initial.Data.Version : 0;

                // Example: local 3 and installed 5 copies; both 5 with the marker at 0 copies
                // again; both 5 with the marker at 1, or never set (default 1), keeps the local
                // files, as does local 6 with installed 5.
                do_initial_copy = current == null
                    || current.Data.Version < initial_version
                    || (current.Data.Version == initial_version && PlayerPrefs.GetInt(COPY_FINISH_KEY, 1) == 0);

                if (File.Exists(cache_full_name))
                {
                    File.Delete(cache_full_name);
                }
            }

            // With no local manifest the flag stays true, so a first launch always copies.
            if (do_initial_copy)
            {
                yield return CopyAllInitialFiles();
            }

            if (!PreprocessFinished())
            {
                Debug.LogError("AssetBundleManager Launch Fail!");
            }
        }

        /// <summary>
        /// A missing main or resources manifest stops the launch with its error code, but a null
        /// ResourcesPackages does not.
        /// </summary>
        private bool PreprocessFinished()
        {
            MainManifest = Common.LoadMainManifest(MAIN_APP_NAME);
            if (MainManifest == null)
            {
                Error(emErrorCode.LoadMainManifestFailed, "Can't load MainManifest file!");
                return false;
            }

            ResourcesManifest = Common.LoadResourcesManifest(MAIN_APP_NAME);
            if (ResourcesManifest == null)
            {
                Error(emErrorCode.LoadResourcesManiFestFailed, "Can't load ResourcesInfo file!");
                return false;
            }

            ResourcesPackages = Common.LoadResourcesPackages(MAIN_APP_NAME);

            Version = ResourcesManifest.Data.Version;
            IsReady = true;

            Debug.Log("AssetBundleManager launch finish:" + MAIN_APP_NAME);
            return true;
        }

        private IEnumerator CopyAllInitialFiles()
        {
            // Set to 0 before the first file and back to 1 only after the last, so quitting
            // mid-copy leaves 0 and, at equal versions, the next launch copies again.
            PlayerPrefs.SetInt(COPY_FINISH_KEY, 0);
            for (int i = 0; i < Common.MAIN_CONFIG_NAME_ARRAY.Length; i++)
            {
                yield return Common.StartCopyInitialFile(Common.MAIN_CONFIG_NAME_ARRAY[i], MAIN_APP_NAME);
            }

            ResourcesManifest resources_manifest = Common.LoadResourcesManifest(MAIN_APP_NAME);
            if (resources_manifest == null)
            {
                Debug.LogWarning("Can't load ResourcesManifest file!");
                // Leaves the marker at 0, so the next launch retries the copy; PreprocessFinished
                // then fails on the same missing file.
                yield break;
            }

            // Without hot fix the bundles are read from the installed folder: only the configs are copied.
            if (SettingReader.ScriptableObject.IsNeedHotFix)
            {
                foreach (var ab in resources_manifest.Data.AssetBundles.Values)
                {
                    // Only bundles marked native are copied; the rest are not brought over here.
                    if (ab.IsNative)
                    {
                        yield return Common.StartCopyInitialFile(ab.AssetBundleName, MAIN_APP_NAME);
                    }
                }
            }

            PlayerPrefs.SetInt(COPY_FINISH_KEY, 1);
        }
    }
}
