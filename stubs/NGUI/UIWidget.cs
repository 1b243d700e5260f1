// Stand-in for NGUI: plain components with the members this project calls, not NGUI's code.
using UnityEngine;

// A 2D element with a tint, a draw depth and a size in NGUI units (pixels at a pixel size of 1).
public class UIWidget : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);
    public int depth;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    // The sprite named spriteName in the atlas, or null.
    public UISpriteData GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(spriteName) : null;
    }

    // Takes the atlas sprite's native size and snaps the local position to whole units.
    public void MakePixelPerfect()
    {
        UISpriteData sprite = GetAtlasSprite();
        if (sprite != null)
        {
            width = sprite.width;
            height = sprite.height;
        }
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
