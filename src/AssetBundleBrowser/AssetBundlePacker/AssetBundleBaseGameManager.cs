/*
 * Finds the asset bundles that hold a named asset or scene, loads them together with their
 * dependencies, and releases them again, for a singleton manager type. Asset and scene names are
 * looked up in ResourcesManifest, and dependencies come from MainManifest. Both must be set and
 * IsReady must be true before any load succeeds. A newly loaded bundle goes into a temporary tier,
 * and a coroutine unloads that tier once a one-second wait has passed with no newer disposal
 * request. Bundles can also be moved to a cache tier or held in a permanent tier until they are
 * unloaded explicitly.
 */
using TORVILOR;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundleBrowser.AssetBundlePacker
{
    public class AssetBundleBaseGameManager<T> : MonoSingleton<T> where T : MonoSingleton<T>
	{
		public uint Version;

		/// <summary>
		/// Static fields of a generic class exist once per closed type, so every manager built on
		/// the same T shares these three tiers. A bundle name is normally held in only one of them
		/// at a time.
		/// </summary>
		protected static Dictionary<string, AssetBundle> assetbundle_permanent_;
		protected static Dictionary<string, AssetBundle> assetbundle_cache_;
		protected static Dictionary<string, AssetBundle> assetbundle_temporary_;
		/// <summary>
		/// Counts the delayed disposals still waiting, so that only the last one to finish unloads
		/// the temporary tier.
		/// </summary>
		protected int waitForDisposeCount;
		
		public bool IsReady { get; set; }
        /// <summary>
        /// Error is what sets ErrorCode, so any code other than None marks the manager as failed.
        /// </summary>
        public bool IsFailed
        {
            get {
                return (ErrorCode != emErrorCode.None);
            }
        }
        public emErrorCode ErrorCode { get; set; }
        public AssetBundleManifest MainManifest { get; protected set; }
        public ResourcesManifest ResourcesManifest { get; set; }
        public ResourcesPackages ResourcesPackages { get; protected set; }

        /// <summary>
        /// Works as a wait condition: it stops blocking on success and also on failure, so a caller
        /// waiting on it cannot hang after an error.
        /// </summary>
        public bool WaitForLaunch()
        {
            return IsReady || IsFailed;
        }

        public T LoadAsset<T>(string asset, bool unload_assetbundle = true, bool unload_all_loaded_objects = false) where T : Object
		{
			try
			{
				if (IsReady == false) return null;

				// Unity stores asset names inside bundles in lower case, so the lookup and the
				// LoadAsset call both use the lowered name.
				asset = asset.ToLower();

				T ret = null;	//just primitive
				
				// Tries each candidate bundle in manifest order and stops at the first one that
				// loads with all its dependencies. That bundle is used even if it yields no asset
				// of type T.
				string[] assetbundles = FindAllAssetBundleNameByAsset(asset);
				if (assetbundles != null)
				{
					for (int i = 0; i < assetbundles.Length; i++)
					{
						var _assetbundle = LoadAssetBundleAndDependencies(assetbundles[i]);
						if (_assetbundle != null)
						{
							ret = _assetbundle.LoadAsset<T>(asset);
							break;
						}
					}
					// Disposal is requested even when no bundle loaded. It is skipped only when an
					// exception jumps to the catch.
					DisposeAssetBundleTemporary(unload_assetbundle, unload_all_loaded_objects);
				}
				return ret;
			}
			catch (System.Exception e)
			{
				// Any exception, including one from a null asset name, is logged and turned into a
				// null result.
				Debug.LogError("AssetBundleSubGameManager.LoadAsset is failed!\n" + e.Message);
			}

			return null;
		}

        public Object LoadAsset(System.Type type, string asset, bool unload_assetbundle = true, bool unload_all_loaded_objects = false)
        {
            try
            {
                if (IsReady == false) return null;

                asset = asset.ToLower();

                Object ret = null;  //just primitive

                string[] assetbundles = FindAllAssetBundleNameByAsset(asset);
                if (assetbundles != null)
                {
                    for (int i = 0; i < assetbundles.Length; i++)
                    {
                        var _assetbundle = LoadAssetBundleAndDependencies(assetbundles[i]);
                        if (_assetbundle != null)
                        {
                            ret = _assetbundle.LoadAsset(asset, type);
                            break;
                        }
                    }
                    DisposeAssetBundleTemporary(unload_assetbundle, unload_all_loaded_objects);
                }

                return ret;
            }
            catch (System.Exception e)
            {
                Debug.LogError("AssetBundleSubGameManager.LoadAsset is falid!  " + e.Message + "\n" + e.StackTrace);
            }

            return null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string asset, bool unload_assetbundle = true, bool unload_all_loaded_objects = false) where T : Object
		{
			try
			{
				if (IsReady == false) return null;

				asset = asset.ToLower();

				AssetBundleRequest ret = null;	//just primitive

				string[] assetbundles = FindAllAssetBundleNameByAsset(asset);
				if (assetbundles != null)
				{
					for (int i = 0; i < assetbundles.Length; i++)
					{
						var _assetbundle = LoadAssetBundleAndDependencies(assetbundles[i]);
						if (_assetbundle != null)
						{
							ret = _assetbundle.LoadAssetAsync<T>(asset);
							break;
						}
					}
					DisposeAssetBundleTemporary(unload_assetbundle, unload_all_loaded_objects);
				}
				return ret;
			}
			catch (System.Exception e)
			{
				Debug.LogError("AssetBundleSubGameManager.LoadAsset is falid!\n" + e.Message);
			}

			return null;
		}

		public AssetBundleRequest LoadAssetAsync(System.Type type, string asset, bool unload_assetbundle = true, bool unload_all_loaded_objects = false)
		{
			try
			{
				if (IsReady == false) return null;

				asset = asset.ToLower();

				AssetBundleRequest ret = null;	//just primitive

				string[] assetbundles = FindAllAssetBundleNameByAsset(asset);
				if (assetbundles != null)
				{
					for (int i = 0; i < assetbundles.Length; i++)
					{
						var _assetbundle = LoadAssetBundleAndDependencies(assetbundles[i]);
						if (_assetbundle != null)
						{
							ret = _assetbundle.LoadAssetAsync(asset, type);
							break;
						}
					}
					DisposeAssetBundleTemporary(unload_assetbundle, unload_all_loaded_objects);
				}
				return ret;
			}
			catch (System.Exception e)
			{
				Debug.LogError("AssetBundleSubGameManager.LoadAsset is falid!\n" + e.Message);
			}

			return null;
		}

		public AsyncOperation LoadSceneAsync(string scene_name, LoadSceneMode mode = LoadSceneMode.Single, bool unload_assetbundle = true, bool unload_all_loaded_objects = false)
		{
			try
			{
				if (IsReady == false) return null;

				// An unknown scene, or a manager that is not ready, gives an empty name and a null
				// result with no log.
				string assetbundlename = FindAssetBundleNameByScene(scene_name);
				if (!string.IsNullOrEmpty(assetbundlename))
				{
					var _assetbundle = LoadAssetBundleAndDependencies(assetbundlename);
					if (_assetbundle == null)
					{
						Debug.LogWarning("AssetBundleManager.LoadScene() - Can't Load AssetBundle(" + assetbundlename + ")");
						return null;
					}
                    
					// Unity can load the scene by name only because its bundle was loaded just
					// above.
					var ret = SceneManager.LoadSceneAsync(scene_name, mode);
					DisposeAssetBundleTemporary(unload_assetbundle, unload_all_loaded_objects);	//此方法不能馬上卸載emm...
					return ret;
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("AssetBundleManager.LoadAsset is falid!\n" + e.Message);
			}

			return null;
		}

		public bool IsExist(string assetbundlename)
		{
			if (IsReady == false) return false;

			if (string.IsNullOrEmpty(assetbundlename)) return false;
			
			// This only checks for the file on disk in the manager's own folder; nothing is loaded.
			string exist_path = Common.GetFileFullName(assetbundlename, this is AssetBundleSubGameManager ? (this as AssetBundleSubGameManager).GamePackName : "mainapp");
			if (!File.Exists(exist_path)) return false;

			return true;
		}

		public bool IsAssetExist(string asset)
		{
			if (IsReady == false) return false;

			// True as soon as any one listed bundle file exists on disk. No bundle is loaded by
			// this check.
			string[] assetbundles = FindAllAssetBundleNameByAsset(asset);
			if (assetbundles != null)
			{
				for (int i = 0; i < assetbundles.Length; i++)
				{
					if (IsExist(assetbundles[i])) return true;
				}
			}
			
			return false;
		}

		public bool IsSceneExist(string scene_name)
		{
			// Gives false when the manager is not ready, because the lookup returns null in that
			// case.
			string assetbundlename = FindAssetBundleNameByScene(scene_name);
			return !string.IsNullOrEmpty(assetbundlename);
		}

		public string[] FindAllAssetNames(string assetbundlename)
		{
			// Loads only the bundle itself, without its dependencies, through the overridable
			// overload. The bundle stays in the temporary tier until something disposes of it.
			var _assetbundle = LoadAssetBundle(assetbundlename);
			if (_assetbundle != null)
			{
				return _assetbundle.GetAllAssetNames();
			}
			return null;
		}

		public string[] FindAllAssetBundleNameByAsset(string asset)
		{
			if (IsReady == false)
			{
				Debug.LogError(name + " not ready, can not load " + asset);
				return null;
			}

			if (this.ResourcesManifest == null)
			{
				Debug.LogErrorFormat("ResourceManifest is null, can not load {0}", asset);
				return null;
			}
			return this.ResourcesManifest.GetAllAssetBundleName(asset);
		}

		public string FindAssetBundleNameByScene(string scene_name)
		{
            
			if (IsReady == false) return null;
            if(this.ResourcesManifest == null) return null;

            return ResourcesManifest.GetAssetBundleNameBySceneLevelName(scene_name);
        }
        public List<string> FindAllAssetBundleFilesNameByPackage(string package_name)
        {


            if (IsReady == false)  return null;

            if (this.ResourcesPackages == null) return null;

            var package = ResourcesPackages.Find(package_name);

            if (package == null) return null;

            // Keeps only the first bundle name reported for each asset, in first-seen order and
            // without duplicates.
            List<string> strs = new List<string>();
            for (int i = 0; i < package.AssetList.Count; i++)
            {
                string[] allab = FindAllAssetBundleNameByAsset(package.AssetList[i]);
                if (allab != null&&allab.Length>0&& !string.IsNullOrEmpty(allab[0]))
                {
                    if (strs.Contains(allab[0]) == false )
                        strs.Add(allab[0]);
                }
            }

           // The bundles holding these two named scenes are added to the list whatever the package
           // contains.
           string lankabattle =  FindAssetBundleNameByScene("Game002_TestScene")  ; // battle
           if (lankabattle != null &&lankabattle.Length>0 && !string.IsNullOrEmpty(lankabattle))
           {
               if (strs.Contains(lankabattle) == false)
                   strs.Add(lankabattle);
           }
           string landast = FindAssetBundleNameByScene("Game001_TestScene");  // landast

           if (landast != null && landast.Length > 0 && !string.IsNullOrEmpty(landast))
           {
               if (strs.Contains(landast) == false)
                   strs.Add(landast);
           }




            // An empty result is returned as null rather than as an empty list.
            return strs.Count > 0 ? strs : null;
        }
        public void UnloadAllAssetBundle(bool unload_all_loaded_objects)
		{
			// Clears all three tiers. Only the flag decides whether objects already loaded from
			// the bundles are destroyed as well.
			UnloadAssetBundleCache(unload_all_loaded_objects);
			UnloadAssetBundlePermanent(unload_all_loaded_objects);
			UnloadAssetBundleTemporary(unload_all_loaded_objects);
		}

		public void UnloadAssetBundleCache(bool unload_all_loaded_objects)
		{
			foreach (var item in assetbundle_cache_.Values)
			{
				item.Unload(unload_all_loaded_objects);
			}
			assetbundle_cache_.Clear();
		}

		public void UnloadAssetBundle(string assetbundlename, bool unload_all_loaded_objects)
		{
			AssetBundle _assetbundle = null;
			// The bundle is removed from the first tier that holds it, checking permanent, then
			// cache, then temporary. An unknown name does nothing.
			if (assetbundle_permanent_.TryGetValue(assetbundlename, out _assetbundle))
			{
				assetbundle_permanent_.Remove(assetbundlename);
			}
			else if (assetbundle_cache_.TryGetValue(assetbundlename, out _assetbundle))
			{
				assetbundle_cache_.Remove(assetbundlename);
			}
			else if (assetbundle_temporary_.TryGetValue(assetbundlename, out _assetbundle))
			{
				assetbundle_temporary_.Remove(assetbundlename);
			}
			if (_assetbundle != null)
				_assetbundle.Unload(unload_all_loaded_objects);
		}
		//-------------------------------------------------------
		protected AssetBundle LoadAssetBundleAndDependencies(string assetbundlename)
		{
			if (assetbundlename == null)
			{
				Debug.LogError("assetbundlename is null!");
				return null;
			}

			if (MainManifest == null)
			{
                Debug.LogError("Main manifest is null!");
				return null;
			}

			// Every dependency must load before the bundle itself. Each one is asked of the
			// sub-game manager first and then of the main manager. One missing dependency returns
			// null, while the dependencies already loaded stay in their tiers.
			string[] depend_assetbundlenames = MainManifest.GetAllDependencies(assetbundlename);
			for (int i = 0; i < depend_assetbundlenames.Length; i++)
			{
				var _assetbundle = AssetBundleSubGameManager.Instance.LoadAssetBundle(depend_assetbundlenames[i]);
				if(_assetbundle==null) _assetbundle= AssetBundleManager.Instance.LoadAssetBundle(depend_assetbundlenames[i]);
				if(_assetbundle==null) 
				{
					Debug.LogError(assetbundlename + "'s Dependencie AssetBundle can't find. Name is " + depend_assetbundlenames[i] + "!");
					return null;
				}
			}
			var ret = AssetBundleSubGameManager.Instance.LoadAssetBundle(assetbundlename);
			if(ret==null) ret = AssetBundleManager.Instance.LoadAssetBundle(assetbundlename);
			return ret;
		}

		/// <summary>
		/// The default overload fixes the folder to "mainapp". Subclasses may override it to use
		/// their own folder.
		/// </summary>
		protected virtual AssetBundle LoadAssetBundle(string assetBundleName)
		{
			return LoadAssetBundle(assetBundleName, "mainapp");
		}

		protected AssetBundle LoadAssetBundle(string assetbundlename, string subapp)
		{
			if (assetbundlename == null) return null;

			if (MainManifest == null) return null;

			AssetBundle ret = null;

			// Returns the held bundle from any tier instead of loading it again, since Unity
			// refuses a second load of an already loaded bundle.
			if (assetbundle_permanent_.ContainsKey(assetbundlename))
			{
				ret = assetbundle_permanent_[assetbundlename];
			}
			else if (assetbundle_cache_.ContainsKey(assetbundlename))
			{
				ret = assetbundle_cache_[assetbundlename];
			}
			else if (assetbundle_temporary_.ContainsKey(assetbundlename))
			{
				ret = assetbundle_temporary_[assetbundlename];
			}
			else
			{
				// The bundle name must contain the folder name, ignoring case. With folder
				// "mainapp", a name such as "mainapp_ui" passes, while "game_ui" returns null so
				// that the other manager can answer instead.
				if (assetbundlename.ToLower().Contains(subapp.ToLower()) == false) return null;

				// The hot-fix setting decides whether the persistent root or the initial root is
				// tried first.
				string path = ((SettingReader.ScriptableObject.IsNeedHotFix) ? Common.PATH : Common.INITIAL_PATH) + "/" + subapp.ToLower() + "/" + assetbundlename;
				if (File.Exists(path))
				{
					ret = AssetBundle.LoadFromFile(path);
				}
                else
                {
                    // If the file is missing, it is copied from the initial root to the persistent
                    // root and then loaded from the persistent copy.
                    string streaming = Common.INITIAL_PATH + "/" + subapp.ToLower() + "/" + assetbundlename;
                    string persist = Common.PATH + "/" + subapp.ToLower() + "/" + assetbundlename;
                    FileHelper.SyncCopyStreamingAssetsToFile(streaming, persist);
                    if(File.Exists(persist))
                    {
                        ret = AssetBundle.LoadFromFile(persist);
                    }

                }

				// Only a bundle that actually loaded is recorded. A failed load leaves no entry,
				// so the next call tries the disk again.
				if (ret != null) assetbundle_temporary_.Add(assetbundlename, ret);		// 暫時存放
			}

			return ret;
		}

		private void UnloadAssetBundlePermanent(bool unload_all_loaded_objects)
		{
			foreach (var item in assetbundle_permanent_.Values)
			{
				item.Unload(unload_all_loaded_objects);
			}
			assetbundle_permanent_.Clear();
		}

		protected void UnloadAssetBundleTemporary(bool unload_all_loaded_objects)
		{
			foreach (var item in assetbundle_temporary_.Values)
			{
				item.Unload(unload_all_loaded_objects);
			}
			assetbundle_temporary_.Clear();
		}

		/// <summary>
		/// Moves the temporary bundles into the cache so that delayed disposal no longer unloads
		/// them. Dictionary.Add throws if a name is already cached.
		/// </summary>
		protected void SaveAssetBundleToCache()
		{
			foreach (var item in assetbundle_temporary_)
			{
				assetbundle_cache_.Add(item.Key, item.Value);
			}
			assetbundle_temporary_.Clear();
		}

		public void DisposeAssetBundleTemporary(bool unload_assetbundle, bool unload_all_loaded_objects)
		{
			// With unload_assetbundle false, nothing is scheduled and the loaded bundles remain in
			// the temporary tier.
			if (unload_assetbundle) StartCoroutine(WaitForDisposeTemporary(unload_all_loaded_objects));
		}

		private System.Collections.IEnumerator WaitForDisposeTemporary(bool unload_all_loaded_objects)
		{
			// For example, calls at 0 s and 0.5 s raise the count to 2. At 1 s it falls to 1 and
			// nothing happens. At 1.5 s it reaches 0 and the temporary tier is unloaded.
			waitForDisposeCount++;
			yield return new WaitForSeconds(1);
			waitForDisposeCount--;

			if (waitForDisposeCount == 0)
			{
				// Unloads with false, so objects already taken from these bundles stay alive.
				UnloadAssetBundleTemporary(false);
			}
		}

		protected void Error(emErrorCode ec, string message = null)
		{
			// Setting the code makes IsFailed true, which also releases anyone waiting on
			// WaitForLaunch.
			ErrorCode = ec;

			var str = new StringBuilder("[AssetBundleError] - ");
			str.Append(ErrorCode.ToString());
			if (!string.IsNullOrEmpty(message))
			{
				str.Append("\n");
				str.Append(message);
			}

			Debug.LogWarning(str);
		}
		protected void ShutDown()
		{
			// Clears the pending-disposal count and unloads every tier with true, destroying the
			// objects loaded from those bundles.
			waitForDisposeCount = 0;
			UnloadAllAssetBundle(true);
		}

		//******************************************************************

		protected System.Collections.IEnumerator _WaitUnloadAssetBundleCacheFor(AsyncOperation ao)
		{
			// Checks once per frame until the operation finishes, then unloads the cache tier
			// while keeping the objects already loaded from it.
			while (ao.isDone == false)
			{
				yield return 1;
			}
			UnloadAssetBundleCache(false);
		}
        

	    public override void OnDestroy()
        {
            // A manager that never became ready does not unload on destroy.
            if (IsReady) ShutDown();
        }
    }
}
