namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Looks up packages in a ResourcesPackagesData (ResourcesPackages.cfg).
    /// </summary>
    public class ResourcesPackages
    {
        public ResourcesPackagesData Data;

        public ResourcesPackages(ResourcesPackagesData data)
        {
            Data = data;
        }

        /// <summary>
        /// The package under the key, or null.
        /// </summary>
        public ResourcesPackagesData.Package Find(string name)
        {
            if (Data == null || Data.Packages == null || string.IsNullOrEmpty(name)) return null;

            ResourcesPackagesData.Package ret;
            Data.Packages.TryGetValue(name, out ret);
            return ret;
        }
    }
}
