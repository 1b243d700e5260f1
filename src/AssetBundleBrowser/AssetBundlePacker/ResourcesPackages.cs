namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Looks up packages in a ResourcesPackagesData (ResourcesPackages.cfg).
    /// </summary>
    public class ResourcesPackages
    {
        private ResourcesPackagesData m_Data;

        public ResourcesPackages(ResourcesPackagesData data)
        {
            m_Data = data;
        }

        /// <summary>
        /// The package under the key, or null.
        /// </summary>
        public ResourcesPackagesData.Package Find(string name)
        {
            ResourcesPackagesData.Package ret;
            m_Data.Packages.TryGetValue(name, out ret);
            return ret;
        }
    }
}
