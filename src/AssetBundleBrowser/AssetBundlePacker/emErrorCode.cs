namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Why a bundle manager failed to launch; None while it has not failed.
    /// </summary>
    public enum emErrorCode
    {
        None,
        LoadMainManifestFailed,
        LoadResourcesManiFestFailed,
    }
}
