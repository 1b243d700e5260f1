/*
 * Supplies the resource name under which the shared SettingAsset is loaded and cached.
 */
namespace TORVILOR
{
    public class SettingReader : IScriptableObjectReader<SettingReader, SettingAsset>
    {
        protected override string AssetName
        {
            get { return "SettingAsset"; }
        }
    }
}
