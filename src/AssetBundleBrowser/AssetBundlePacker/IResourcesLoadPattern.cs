namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// How ResourcesManager reads an asset given by its full path ("Assets/...").
    /// </summary>
    public interface IResourcesLoadPattern
    {
        /// <summary>
        /// The asset, or null when it cannot be found.
        /// </summary>
        UnityEngine.Object Load(System.Type type, string path);
    }
}
