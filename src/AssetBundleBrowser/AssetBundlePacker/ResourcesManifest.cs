/*
 * Builds two lookup tables from the manifest data when constructed: lower-cased asset path to
 * every bundle that lists it, and scene name to one bundle. Lookups later read only these tables,
 * so changes made to Data after construction are not seen.
 */
using System.Collections.Generic;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Looks up bundles in a ResourcesManifestData.
    /// </summary>
    public class ResourcesManifest
    {
        public ResourcesManifestData Data;

        private Dictionary<string, List<string>> m_AssetTable = new Dictionary<string, List<string>>();
        private Dictionary<string, string> m_SceneTable = new Dictionary<string, string>();

        public ResourcesManifest(ResourcesManifestData data)
        {
            Data = data;
            foreach (var ab in data.AssetBundles.Values)
            {
                foreach (var asset in ab.Assets)
                {
                    // Lower-casing here and in GetAllAssetBundleName makes asset lookups
                    // case-insensitive; an asset listed by two bundles gets both names.
                    string key = asset.ToLower();
                    List<string> list;
                    if (!m_AssetTable.TryGetValue(key, out list))
                    {
                        list = new List<string>();
                        m_AssetTable.Add(key, list);
                    }
                    list.Add(ab.AssetBundleName);
                }
                foreach (var scene in ab.Scenes)
                {
                    // TryAdd keeps the first bundle found for a scene; scene names are not
                    // lower-cased, so their lookup is case-sensitive.
                    m_SceneTable.TryAdd(scene, ab.AssetBundleName);
                }
            }
        }

        /// <summary>
        /// Every bundle holding the asset (compared in lower case), or null when none does.
        /// </summary>
        public string[] GetAllAssetBundleName(string asset)
        {
            List<string> list;
            // ToArray hands out a copy, so callers cannot change the table through the result.
            return m_AssetTable.TryGetValue(asset.ToLower(), out list) ? list.ToArray() : null;
        }

        /// <summary>
        /// The bundle holding the scene, or null.
        /// </summary>
        public string GetAssetBundleNameBySceneLevelName(string scene_name)
        {
            string ret;
            m_SceneTable.TryGetValue(scene_name, out ret);
            return ret;
        }
    }
}
