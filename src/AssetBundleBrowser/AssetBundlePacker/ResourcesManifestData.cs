using System.Collections.Generic;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// ResourcesManifest.cfg: the version of an app's bundles and, for each bundle, its assets
    /// (lower-case paths) and scenes.
    /// </summary>
    public class ResourcesManifestData
    {
        public uint Version;
        public Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle>();

        public class AssetBundle
        {
            public string AssetBundleName;
            // Installed with the app: copied from the streaming assets under hot fix.
            public bool IsNative;
            public List<string> Assets = new List<string>();
            public List<string> Scenes = new List<string>();
        };
    };
}
