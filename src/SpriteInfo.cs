/*
 * Serializable record of one named region of a texture, with its border, pivot and source GUID,
 * plus runtime-only fields such as the last created Sprite and a dirty flag. CreateSprite reuses
 * that sprite or cuts a new one clamped to the texture.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteInfo
{
    [SerializeField]
    public string name;
    [SerializeField]
    public Rect rect;
    [SerializeField]
    public Vector4 border;
    [SerializeField]
    public Vector2 pivot = new Vector2(0.5f, 0.5f);
    [SerializeField]
    public string textureGUID;
    [NonSerialized]
    public string originalName;
    [NonSerialized]
    public SpriteAlignment alignment;
    [NonSerialized]
    public Sprite sprite;
    [NonSerialized]
    public Texture2D texture;
    [NonSerialized]
    public bool isDirty;


    public Sprite CreateSprite(Texture2D texture, bool forceReload=false)
    {
        if (!texture)
        {
            return null;
        }
        if (sprite != null && sprite.texture && !isDirty && !forceReload)
        {
            return sprite;
        }

        Rect currentRect = this.rect;
        isDirty = false;

        // A zero width or height means the whole texture.
        if (currentRect.width == 0 || currentRect.height == 0)
        {
            currentRect.width = texture.width;
            currentRect.height = texture.height;
        }

        // Each edge is clamped into the texture while the opposite edge stays fixed. For example,
        // xMin -10 and xMax 50 on a 40-pixel-wide texture become 0 and 40.
        currentRect.xMin = Mathf.Max(0, currentRect.xMin);
        currentRect.xMax = Mathf.Min(texture.width, currentRect.xMax);
        currentRect.yMin = Mathf.Max(0, currentRect.yMin);
        currentRect.yMax = Mathf.Min(texture.height, currentRect.yMax);

        // Uses 100 pixels per unit, extrude 1, a full-rect mesh, and the border for nine-slicing.
        this.sprite = Sprite.Create(texture, currentRect, this.pivot, 100.0f, 1, SpriteMeshType.FullRect, this.border);
        this.sprite.name = name ?? texture.name;
        return sprite;
    }
}
