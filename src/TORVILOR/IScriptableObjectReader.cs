using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Gives the settings asset of type ASSET_T, loaded once from Resources under the name the
    /// reader READER_T gives (e.g. SettingReader reads Resources/SettingAsset).
    /// </summary>
    public abstract class IScriptableObjectReader<READER_T, ASSET_T>
        where READER_T : IScriptableObjectReader<READER_T, ASSET_T>, new()
        where ASSET_T : UnityEngine.ScriptableObject
    {
        private static ASSET_T m_ScriptableObject;

        public static ASSET_T ScriptableObject
        {
            get
            {
                // A missing (or destroyed) asset is looked up again on the next read.
                if (m_ScriptableObject == null)
                {
                    m_ScriptableObject = Resources.Load<ASSET_T>(new READER_T().AssetName);
                }
                return m_ScriptableObject;
            }
        }

        /// <summary>
        /// The asset's path under a Resources folder, without extension.
        /// </summary>
        protected abstract string AssetName { get; }
    }
}
