using UnityEngine;

/// <summary>
/// Lua 给出的滚动项模板配置: JSON 对象 {"IsLocked":..,"CanGetFree":..,"GoldCosted":..}
/// </summary>
[System.Serializable]
public class ScrollItemTemplateData
{
    public bool IsLocked;
    public bool CanGetFree;
    public int GoldCosted;

    public ScrollItemTemplateData(string config)
    {
        JsonUtility.FromJsonOverwrite(config, this);
    }
}
