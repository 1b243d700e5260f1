using UnityEngine;

/// <summary>
/// Lua 给出的滚动项模板配置: JSON 对象 {"IsLocked":..,"CanGetFree":..,"GoldCosted":..}
/// </summary>
public class ScrollItemTemplateData
{
    [System.Serializable]
    private class Config
    {
        public bool IsLocked;
        public bool CanGetFree;
        public int GoldCosted;
    }

    public bool IsLocked;
    public bool CanGetFree;
    public int GoldCosted;

    public ScrollItemTemplateData(string config)
    {
        Config data = JsonUtility.FromJson<Config>(config);
        IsLocked = data.IsLocked;
        CanGetFree = data.CanGetFree;
        GoldCosted = data.GoldCosted;
    }
}
