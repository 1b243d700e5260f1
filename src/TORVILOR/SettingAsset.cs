using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// The build's settings, shipped as Assets/Resources/SettingAsset.asset.
    /// </summary>
    public class SettingAsset : ScriptableObject
    {
        // Set at start by GameLaunch; bundles are then read from the persistent copies.
        public bool IsNeedHotFix;
        // In the editor: load from bundles instead of AssetDatabase.
        public bool isLoadFromAssetBundle;
        public SystemLanguage Language = SystemLanguage.English;
        // Sub-game folder used when none has been set (Assets/Game/<GameName>/).
        public string GameName;
        public bool isSingleGameApp;
        public bool isUseProductionServerInDebug;
        public bool IsStaging;
        // The build's store channel, e.g. "HUAWEI".
        public string Channel;
    }
}
