// Stand-in for NGUI: plain components with the members this project calls, not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

// A sprite atlas: the list of its sprites by name and native size.
public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    // The sprite with this name, or null.
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (UISpriteData sprite in spriteList)
        {
            if (sprite != null && sprite.name == name)
            {
                return sprite;
            }
        }
        return null;
    }
}

[System.Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}
