namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Player loading: assets from bundles, through the sub-game manager when its manifest holds
    /// the asset, else through the main-app manager.
    /// </summary>
    public class AssetBundleLoadPattern : IResourcesLoadPattern
    {
        public UnityEngine.Object Load(System.Type type, string path)
        {
            var sub = AssetBundleSubGameManager.Instance;
            if (sub.IsReady && sub.FindAllAssetBundleNameByAsset(path) != null)
            {
                return sub.LoadAsset(type, path);
            }
            return AssetBundleManager.Instance.LoadAsset(type, path);
        }
    }
}
