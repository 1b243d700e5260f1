// Stand-in for NGUI: plain helpers with the members this project calls, not NGUI's code.
using UnityEngine;

public static class NGUITools
{
    // The first T on the transform or one of its parents, or null.
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null)
            {
                return c;
            }
        }
        return null;
    }

    // A new empty object under parent, at its origin with no rotation and unit scale.
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    // A new child of go holding a UISprite; a depth of int.MaxValue puts it above every widget
    // already under go.
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth)
    {
        if (depth == int.MaxValue)
        {
            depth = MaxDepth(go.transform) + 1;
        }
        GameObject child = AddChild(go);
        child.name = "Sprite";
        UISprite sprite = child.AddComponent<UISprite>();
        sprite.depth = depth;
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    // The highest widget depth in the hierarchy below t (itself included), -1 when none.
    static int MaxDepth(Transform t)
    {
        int max = -1;
        UIWidget w = t.GetComponent<UIWidget>();
        if (w != null)
        {
            max = w.depth;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            max = System.Math.Max(max, MaxDepth(t.GetChild(i)));
        }
        return max;
    }
}
