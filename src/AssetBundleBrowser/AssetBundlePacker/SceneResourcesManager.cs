namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Holds the load pattern chosen for scenes at start (GameLaunch sets it with ResourcesManager's).
    /// </summary>
    public static class SceneResourcesManager
    {
        public static IResourcesLoadPattern LoadPattern;
    }
}
