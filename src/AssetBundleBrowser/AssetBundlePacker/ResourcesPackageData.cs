/*
 * Plain data holders: a string-keyed map of resource packages, each with a name and asset list,
 * and a map of download-cache entries pairing a bundle name with a hash.
 */
using System.Collections.Generic;

namespace AssetBundleBrowser.AssetBundlePacker
{
    public class ResourcesPackagesData
    {
        public Dictionary<string, Package> Packages = new Dictionary<string, Package>();

        public class Package
        {
            public string Name;
            public List<string> AssetList = new List<string>();
        };
    };

    public class DownloadCacheData
    {
        public Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle>();

        public class AssetBundle
        {
            public string AssetBundleName;
            public string Hash;
        };
    };
}
