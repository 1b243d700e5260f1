using UnityEngine;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Loads assets by their project path through the chosen LoadPattern (set at start by
    /// GameLaunch).
    /// </summary>
    public static class ResourcesManager
    {
        public static IResourcesLoadPattern LoadPattern;

        /// <summary>
        /// The current sub-game's folder under Assets/Game/.
        /// </summary>
        public static string GAME_FOLDER = string.Empty;

        public static void SetGameFolderName(string name)
        {
            GAME_FOLDER = name;
        }

        /// <summary>
        /// Loads Assets/MainApp/path.
        /// </summary>
        public static Object LoadMainAppResource(string path)
        {
            return LoadMainAppResource(typeof(Object), path);
        }

        public static Object LoadMainAppResource(System.Type type, string path)
        {
            return Load(type, "Assets/MainApp/" + path, false);
        }

        /// <summary>
        /// Loads Assets/Game/GAME_FOLDER/path.
        /// </summary>
        public static Object LoadByRelativePath(string path)
        {
            return LoadByRelativePath(typeof(Object), path);
        }

        public static Object LoadByRelativePath(System.Type type, string path)
        {
            return Load(type, "Assets/Game/" + GAME_FOLDER + "/" + path, false);
        }

        /// <summary>
        /// Loads a full path ("Assets/..."). quiet: a miss returns null without a log.
        /// </summary>
        public static T Load<T>(string path, bool quiet) where T : Object
        {
            return Load(typeof(T), path, quiet) as T;
        }

        private static Object Load(System.Type type, string path, bool quiet)
        {
            Object ret = LoadPattern.Load(type, path);
            if (ret == null && !quiet)
            {
                Debug.LogWarning("ResourcesManager.Load - can't load " + path);
            }
            return ret;
        }
    }
}
