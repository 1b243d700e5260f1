namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Editor loading: assets straight from the project through AssetDatabase.
    /// </summary>
    public class DefaultLoadPattern : IResourcesLoadPattern
    {
        public UnityEngine.Object Load(System.Type type, string path)
        {
            return UnityEditor.AssetDatabase.LoadAssetAtPath(path, type);
        }
    }
}
