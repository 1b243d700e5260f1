/*
 * Prepares one named game pack for loading asset bundles and lets the shared base class serve
 * bundles from that pack's folder. Launch resets the state and starts the Preprocess coroutine.
 * Preprocess makes sure the pack folder exists, then compares the local and bundled resource
 * manifests and several PlayerPrefs keys to decide whether the installed files must be copied
 * again. It copies them if needed, loads the manifests and marks the manager ready, then writes
 * the store product files into the pack folder. Relaunch switches packs by shutting down and
 * launching again, and OnDestroy shuts down a ready manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using Ionic.Zip;
using TORVILOR;

namespace AssetBundleBrowser.AssetBundlePacker
{
    public class AssetBundleSubGameManager : AssetBundleBaseGameManager<AssetBundleSubGameManager>
    {
        //========================================================================
        //		Public
        //========================================================================
        public string GamePackName;

        //========================================================================
        //		System
        //========================================================================
        public bool Relaunch(string gamePackName)
        {
            // While not ready, which includes a launch still in progress, a call launches and
            // returns true; the restart inside Launch cancels the earlier Preprocess.
            if (IsReady == false)
            {
                Launch(gamePackName);
                return true;
            }

            // A ready manager relaunches only for a different pack and only if it has not failed;
            // names are compared in lower case, so "Pack" against a stored "pack" returns false
            // without doing anything.
            if (IsReady && GamePackName != gamePackName.ToLower() && IsFailed == false)
            {
                ShutDown();
                Launch(gamePackName);
                return true;
            }

            // false means nothing was started: either the same pack is already ready, or the
            // manager has failed.
            return false;
        }

        public void Launch(string gamePackName)
        {
            GamePackName = gamePackName.ToLower();

            // The three bundle dictionaries are created only when missing, so a relaunch reuses
            // the same instances.
            if (assetbundle_permanent_ == null)
            {
                assetbundle_permanent_ = new Dictionary<string, AssetBundle>();
            }
            if (assetbundle_cache_ == null)
            {
                assetbundle_cache_ = new Dictionary<string, AssetBundle>();
            }
            if (assetbundle_temporary_ == null)
            {
                assetbundle_temporary_ = new Dictionary<string, AssetBundle>();
            }
            // Readiness and the error code are reset before the coroutine starts, so callers see a
            // fresh launch until PreprocessFinished sets IsReady again.
            IsReady = false;
            ErrorCode = emErrorCode.None;

            // Stops every coroutine on this component, including a Preprocess or copy still
            // running from an earlier launch.
            StopAllCoroutines();
            StartCoroutine(Preprocess());
        }

        //========================================================================
        //		Protected
        //========================================================================
        protected override AssetBundle LoadAssetBundle(string assetbundlename)
        {
            // With no pack launched there is no folder to look in, so null is returned; otherwise
            // the two-argument overload is given the pack name.
            if (!string.IsNullOrEmpty(GamePackName))
                return LoadAssetBundle(assetbundlename, GamePackName.ToLower());
            else
                return null;
        }

        //========================================================================
        //		Coroutine
        //========================================================================
        private IEnumerator Preprocess()
        {
            //创建目录
            if (!Directory.Exists(Common.PATH + "/" + GamePackName.ToLower()))
            {
                Directory.CreateDirectory(Common.PATH + "/" + GamePackName.ToLower());
            }

            // Becomes true in any branch below that finds the local files missing or out of date.
            bool do_initial_copy = false;
            string resources_manifest_file = Common.GetFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, GamePackName.ToLower());
            // No local resources manifest means the pack was never installed, so a copy is needed
            // without further checks.
            if (File.Exists(resources_manifest_file) == false)
            {
                do_initial_copy = true;
            }
            else
            {
                string full_name = Common.GetFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, GamePackName.ToLower());
                string initial_full_name = Common.GetInitialFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, GamePackName.ToLower());
                string cache_full_name = Common.GetCacheFileFullName(Common.RESOURCES_MANIFEST_FILE_NAME, GamePackName.ToLower());

                // The bundled manifest is copied to a cache path and read from there once the copy
                // has finished; that cache file is deleted afterwards.
                yield return Common.StartCopyFile(initial_full_name, cache_full_name);
                ResourcesManifest initial = Common.LoadResourcesManifestByPath(cache_full_name);
                ResourcesManifest current = Common.LoadResourcesManifestByPath(full_name);
                // The bundled files are copied again when the local manifest cannot be read or its
                // version is older than the bundled one; without a bundled manifest no version is
                // compared.
                if (current == null)
                {
                    do_initial_copy = true;
                }
                else if (initial != null && current.Data.Version < initial.Data.Version)
                {
                    // 增加版本检查，拷贝安装目录下的Assetbundle
                    //current 版本小于 initial时，拷贝Initial文件至目标路径
                    do_initial_copy = true;
                }
                // 如果  current version == initial version 情况下: 
                // 如果PlayerPrefs没有设置为1, 则认为从来没有拷贝过initial files，因此需要拷贝initial.

                else if (initial != null && current.Data.Version == initial.Data.Version
                         && PlayerPrefs.GetInt("CopyAllInitialFiles_IsFinish", 1) == 0)
                {
                    // A flag of 0 means an earlier copy began but never finished, while the
                    // default of 1 treats a missing key as finished; for example, versions 3 and 3
                    // with the flag at 0 lead to a fresh copy.
                    do_initial_copy = true;
                }
                else if (SettingReader.ScriptableObject.isSingleGameApp && WJUtils.GetThisAppVerName() != PlayerPrefs.GetString("Copied_Version"))
                {
                    // In a single-game app whose version name differs from the one recorded after
                    // the last full copy, files are copied again. IsNeedHotFix is forced on, so
                    // CopyAllInitialFiles also copies the native bundles and records the new name.
                    Debug.Log("do_initial_copy ===> Sub true");
                    do_initial_copy = true;
                    SettingReader.ScriptableObject.IsNeedHotFix = true;
                }

                if (File.Exists(cache_full_name))
                {
                    File.Delete(cache_full_name);
                }
            }

            //拷贝安装文件
            if (do_initial_copy)
            {
                yield return CopyAllInitialFiles();
            }
            // Runs even when the copy stopped early; a failure is only logged, and the coroutine
            // goes on.
            if (!PreprocessFinished())
            {
                Debug.LogError("AssetBundleSubGameManager Launch Fail!");

            }
            // Store files are written after a copy, or on every launch when hot fixing is off.
            if (do_initial_copy || !SettingReader.ScriptableObject.IsNeedHotFix)
            {
                yield return UnbundleStoreFile();
            }

        }

        /// <summary>
        /// Loads both manifests and the package list for the pack. It returns true once both
        /// manifests load, but IsReady also requires that no error was recorded earlier.
        /// </summary>
        private bool PreprocessFinished()
        {
            MainManifest = Common.LoadMainManifest(GamePackName.ToLower());
            if (MainManifest == null)
            {
                Error(emErrorCode.LoadMainManifestFailed, "Can't load MainManifest file!");
                return false;
            }

            ResourcesManifest = Common.LoadResourcesManifest(GamePackName.ToLower());
            if (ResourcesManifest == null)
            {
                Error(emErrorCode.LoadResourcesManiFestFailed, "Can't load ResourcesInfo file!");
                return false;
            }

            ResourcesPackages = Common.LoadResourcesPackages(GamePackName.ToLower());

            Version = ResourcesManifest.Data.Version;
            IsReady = ErrorCode == emErrorCode.None;

            Debug.Log("AssetbundleSubGameManager launch finish:" + GamePackName.ToLower());
            return true;
        }

        /// <summary>
        /// Copies the pack's bundled files into its local folder, waiting for each file in turn.
        /// </summary>
        private IEnumerator CopyAllInitialFiles()
        {
            // The flag is cleared first, so a copy that is cut short leaves it at 0 and Preprocess
            // repeats the copy on the next launch.
            PlayerPrefs.SetInt("CopyAllInitialFiles_IsFinish", 0);
            for (int i = 0; i < Common.MAIN_CONFIG_NAME_ARRAY.Length; i++)
            {
                yield return Common.StartCopyInitialFile(Common.MAIN_CONFIG_NAME_ARRAY[i], GamePackName);
            }

            ResourcesManifest resources_manifest = Common.LoadResourcesManifest(GamePackName);
            if (resources_manifest == null)
            {
                Debug.LogWarning("Can't load ResourcesManifest file!");
                // Returning here leaves the flag at 0.
                yield break;
            }
            // Without hot fixing only the main config files are copied; the flag is set, but
            // Copied_Version is not updated.
            if (!SettingReader.ScriptableObject.IsNeedHotFix)
            {
                PlayerPrefs.SetInt("CopyAllInitialFiles_IsFinish", 1);
                yield break;
            }
		
            Dictionary<string, ResourcesManifestData.AssetBundle>.Enumerator itr = resources_manifest.Data.AssetBundles.GetEnumerator();
            while (itr.MoveNext())
            {
                // Only bundles marked native are copied, each after its target directory has been
                // created.
                if (itr.Current.Value.IsNative)
                {
                    string assetbundlename = itr.Current.Value.AssetBundleName;
                    string dest = Common.GetFileFullName(assetbundlename, GamePackName);
                    string directory = Path.GetDirectoryName(dest);

                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    yield return Common.StartCopyInitialFile(assetbundlename, GamePackName);
                }
            }
            itr.Dispose();
            
            PlayerPrefs.SetInt("CopyAllInitialFiles_IsFinish", 1);
            // Recording the app version name lets Preprocess detect in a single-game app that a
            // different build is installed.
            PlayerPrefs.SetString("Copied_Version", WJUtils.GetThisAppVerName());
        }

        IEnumerator UnbundleStoreFile()
        {
            // Nothing is written when launching recorded an error.
            if (ErrorCode != emErrorCode.None)
            {
                yield break;
            }

            string[] STORE_CONFIG_NAME_ARRAY =
            {
                "Store/Chinese/productInfo.plist.txt",
                "Store/English/productInfo.plist.txt",
                "Store/HUAWEI/productInfo.plist.txt",
            };

            for (int i = 0; i < STORE_CONFIG_NAME_ARRAY.Length; i++)
            {
                // Each store file is read from resources, and a missing asset is skipped.
                TextAsset text = ResourcesManager.LoadByRelativePath(STORE_CONFIG_NAME_ARRAY[i]) as TextAsset;
                if (text)
                {
                    string dest = Common.PATH + "/" + GamePackName + "/" + STORE_CONFIG_NAME_ARRAY[i];

                    // The target is the destination path passed through GetPathWithoutExtension.
                    // If that file already exists, the coroutine ends here and later entries are
                    // not written.
                    if (File.Exists(FileHelper.GetPathWithoutExtension(dest)))
                    {
                        yield break;
                    }

                    dest = FileHelper.GetPathWithoutExtension(dest);
                    // Written in the frame the pack turns ready, before GameManager syncs the plist.
                    FileHelper.WriteTextToFile(dest, text.text);
                }
            }
        }

        //========================================================================
        //		Unity
        //========================================================================
        void Awake()
        {
        }

        void OnDestroy()
        {
            // Only a ready manager is shut down, so destroying one that is still preparing or has
            // failed calls no ShutDown.
            if (IsReady == true)
            {
                this.ShutDown();
            }
        }
    }
}
