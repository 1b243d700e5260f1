/*
 * Reads the language from the cached settings asset and reduces it to two values for
 * channel-dependent text.
 */
using TORVILOR;
using UnityEngine;

/// <summary>
/// 按渠道（设置资源）决定的信息
/// </summary>
public static class WJChannelUtils
{
    /// <summary>
    /// 设置语言为中文（简体、繁体）时返回 Chinese，否则 English
    /// </summary>
    public static SystemLanguage GetLanguageByChannel()
    {
        // With no SettingAsset resource the asset is null and this read throws.
        SystemLanguage lang = SettingReader.ScriptableObject.Language;
        if (lang == SystemLanguage.Chinese || lang == SystemLanguage.ChineseSimplified || lang == SystemLanguage.ChineseTraditional)
        {
            return SystemLanguage.Chinese;
        }
        return SystemLanguage.English;
    }
}
