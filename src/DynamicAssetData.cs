/*
 * A ScriptableObject that pairs one texture path with a list of named SpriteInfo regions.
 * DynamicAsset reads path to load the texture and looks entries up by name. Editing helpers add,
 * update and remove entries, and GetSprite keeps an in-memory cache of sprites keyed by name,
 * which it rebuilds whenever the texture differs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class DynamicAssetData : ScriptableObject
{
    /// <summary>
    /// Handed to DynamicAssetManager.GetTexture by DynamicAsset, which treats the bare value
    /// ".bytes" as no path.
    /// </summary>
    [SerializeField]
    public string path = null;
    [SerializeField]
    public List<SpriteInfo> sprites = null;

    public int Count
    {
        get
        {
            if (sprites != null)
                return sprites.Count;
            return 0;
        }
    }


    /// <summary>
    /// Not serialized, so it starts empty after each load of the asset; an entry is replaced when
    /// its sprite is destroyed or was cut from another texture.
    /// </summary>
    [NonSerialized]
    Dictionary<string, Sprite> mSpriteDict = null;

    public bool Contains(string name)
    {
        bool result = false;
        // Creates an empty list as a side effect when none exists. The loop checks every entry and
        // reports whether any of them has the name.
        if (sprites == null)
        {
            sprites = new List<SpriteInfo>();
        }
        foreach (SpriteInfo v in sprites)
        {
            if (v.name == name)
            {
                result = true;
            }
        }
        return result;
    }

    public List<SpriteInfo> GetListOfSprites(string match)
    {
        // An empty filter returns the stored list itself, not a copy, so changes to it change the
        // asset.
        if (string.IsNullOrEmpty(match))
        {
            return sprites;
        }

        List<SpriteInfo> list = new List<SpriteInfo>();
        // Terms are split on spaces and lowercased, and a sprite is kept only when its lowercased
        // name contains every term, in any order. For example, "btn red" keeps "Btn_Red_01" but
        // not "Btn_Blue". Null or unnamed entries are skipped.
        string[] split = match.Split(new char[]
        {
            ' '
        }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < split.Length; i++)
        {
            split[i] = split[i].ToLower();
        }
        int j = 0;
        int count = sprites.Count;
        while (j < count)
        {
            SpriteInfo spriteInfo = sprites[j];
            if (spriteInfo != null && !string.IsNullOrEmpty(spriteInfo.name))
            {
                string lowerName = spriteInfo.name.ToLower();
                int matchCount = 0;
                for (int k = 0; k < split.Length; k++)
                {
                    if (lowerName.Contains(split[k]))
                    {
                        matchCount++;
                    }
                }
                if (matchCount == split.Length)
                {
                    list.Add(spriteInfo);
                }
            }
            j++;
        }
        return list;
    }

    /// <summary>
    /// Get current sprite by spritName
    /// </summary>
    /// <param name="spriteName"></param>
    /// <returns></returns>
    public Sprite GetSprite(string spriteName, Texture2D texture)
    {
        if (mSpriteDict == null)
        {
            mSpriteDict = new Dictionary<string, Sprite>();
        }
        // A cached sprite is reused only while it exists and was cut from this texture; otherwise
        // the first entry with the name is cut again, and null is returned when no entry matches.
        if (mSpriteDict.ContainsKey(spriteName) && mSpriteDict[spriteName] && mSpriteDict[spriteName].texture == texture)
        {
            return mSpriteDict[spriteName];
        }
        SpriteInfo spriteInfo = sprites.FirstOrDefault(t => t.name == spriteName);
        if (spriteInfo != null)
        {
            return GetSprite(spriteInfo, texture);
        }
        return null;
    }

    public Sprite GetSprite(SpriteInfo spriteInfo, Texture2D texture)
    {
        if (mSpriteDict == null)
        {
            mSpriteDict = new Dictionary<string, Sprite>();
        }
        // spriteInfo.name is read before the null check, so a null spriteInfo fails on that line
        // instead of returning null. A cached sprite is kept only while cut from this texture;
        // otherwise a new one is cut, whatever spriteInfo holds.
        if (mSpriteDict.ContainsKey(spriteInfo.name) && mSpriteDict[spriteInfo.name] && mSpriteDict[spriteInfo.name].texture == texture)
        {
            return mSpriteDict[spriteInfo.name];
        }
        if (spriteInfo != null)
        {
            // forceReload is true, so the entry's own cached sprite is not reused; the new sprite
            // is stored both on the entry and in the dictionary.
            spriteInfo.sprite = spriteInfo.CreateSprite(texture, true);
            mSpriteDict[spriteInfo.name] = spriteInfo.sprite;
            return spriteInfo.sprite;
        }
        return null;
    }

    public SpriteInfo RectAt(int index)
    {
        // Returns null for any index outside 0 to Count-1.
        if (index < sprites.Count && index >= 0)
        {
            return sprites[index];
        }
        return null;
    }

    public void Remove(SpriteInfo selected)
    {
        // List.Remove takes out only the first occurrence, so one copy of a duplicated entry stays
        // in the list.
        if (sprites.Contains(selected))
        {
            sprites.Remove(selected);
        }
    }

    public void Remove(List<SpriteInfo> selected)
    {
        foreach (var select in selected)
        {
            if (sprites.Contains(select))
            {
                sprites.Remove(select);
            }
        }
    }

    public void Add(string name, Rect rect = new Rect(), string guid = null)
    {
        if (sprites == null)
        {
            sprites = new List<SpriteInfo>();
        }
        // Works as an upsert by name. An existing entry gets the new rect and guid (even a null
        // guid) but keeps its border and pivot. The default zero-sized rect makes
        // SpriteInfo.CreateSprite use the whole texture.
        SpriteInfo current = sprites.FirstOrDefault(t => t.name == name);
        if (current == null)
        {
            current = new SpriteInfo()
            {
                name = name,
                rect = rect,
                textureGUID = guid
            };
            sprites.Add(current);
        }
        else
        {
            current.rect = rect;
            current.textureGUID = guid;
        }
    }
}
