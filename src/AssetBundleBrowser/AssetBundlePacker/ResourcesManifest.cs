using System.Collections.Generic;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Looks up bundles in a ResourcesManifestData.
    /// </summary>
    public class ResourcesManifest
    {
        public ResourcesManifestData Data;

        private Dictionary<string, List<string>> m_AssetTable;
        private Dictionary<string, string> m_SceneTable;

        public ResourcesManifest(ResourcesManifestData data)
        {
            Data = data;
        }

        /// <summary>
        /// Every bundle holding the asset (compared in lower case), or null when none does.
        /// </summary>
        public string[] GetAllAssetBundleName(string asset)
        {
            if (string.IsNullOrEmpty(asset)) return null;
            BuildTables();

            List<string> list;
            if (m_AssetTable.TryGetValue(asset.ToLower(), out list)) return list.ToArray();
            return null;
        }

        /// <summary>
        /// The bundle holding the scene, or null.
        /// </summary>
        public string GetAssetBundleNameBySceneLevelName(string scene_name)
        {
            if (string.IsNullOrEmpty(scene_name)) return null;
            BuildTables();

            string ret;
            m_SceneTable.TryGetValue(scene_name, out ret);
            return ret;
        }

        private void BuildTables()
        {
            if (m_AssetTable != null) return;

            m_AssetTable = new Dictionary<string, List<string>>();
            m_SceneTable = new Dictionary<string, string>();
            if (Data == null || Data.AssetBundles == null) return;

            foreach (var ab in Data.AssetBundles.Values)
            {
                if (ab.Assets != null)
                {
                    foreach (var asset in ab.Assets)
                    {
                        string key = asset.ToLower();
                        List<string> list;
                        if (!m_AssetTable.TryGetValue(key, out list))
                        {
                            list = new List<string>();
                            m_AssetTable.Add(key, list);
                        }
                        list.Add(ab.AssetBundleName);
                    }
                }
                if (ab.Scenes != null)
                {
                    foreach (var scene in ab.Scenes)
                    {
                        if (!m_SceneTable.ContainsKey(scene)) m_SceneTable.Add(scene, ab.AssetBundleName);
                    }
                }
            }
        }
    }
}
