// Stand-in for NGUI: plain components with the members this project calls, not NGUI's code.
using UnityEngine;

// Scrolls its child widgets inside the visible area of the UIPanel on the same object. Moving
// the content moves this transform; the visible area stays where it is, so in this object's
// local space its centre moves the opposite way (scale 1 and no rotation assumed).
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Horizontal;

    Vector3 viewCenter;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    // The box around the active child widgets, in this object's local space.
    public Bounds bounds
    {
        get
        {
            Vector3 min, max;
            if (!WidgetBounds(out min, out max))
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    // Moves the content so that its left edge (horizontal) or top edge (vertical) lines up
    // with the visible area's.
    public void ResetPosition()
    {
        Vector3 min, max;
        if (!WidgetBounds(out min, out max))
        {
            return;
        }
        Vector3 delta = Vector3.zero;
        if (movement == Movement.Horizontal)
        {
            delta.x = viewCenter.x - ViewWidth * 0.5f - min.x;
        }
        else
        {
            delta.y = viewCenter.y + ViewHeight * 0.5f - max.y;
        }
        MoveRelative(delta);
    }

    // Moves the content by relative (local units), keeping the visible area in place.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        viewCenter = viewCenter - relative;
    }

    // Brings content that has left its allowed place back: content larger than the visible
    // area may leave no gap at either edge, smaller content stays inside. At once when
    // instant, else by a SpringPanel. True when the content had to move.
    public bool RestrictWithinBounds(bool instant)
    {
        Vector3 min, max;
        if (!WidgetBounds(out min, out max))
        {
            return false;
        }
        Vector3 offset = Vector3.zero;
        if (movement == Movement.Horizontal)
        {
            offset.x = ConstrainOffset(min.x, max.x, viewCenter.x - ViewWidth * 0.5f, viewCenter.x + ViewWidth * 0.5f);
        }
        else
        {
            offset.y = ConstrainOffset(min.y, max.y, viewCenter.y - ViewHeight * 0.5f, viewCenter.y + ViewHeight * 0.5f);
        }
        if (offset.x == 0f && offset.y == 0f)
        {
            return false;
        }
        if (instant)
        {
            MoveRelative(offset);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
        }
        return true;
    }

    static float ConstrainOffset(float contentMin, float contentMax, float viewMin, float viewMax)
    {
        bool larger = contentMax - contentMin > viewMax - viewMin;
        if (larger ? contentMin > viewMin : contentMin < viewMin)
        {
            return viewMin - contentMin;
        }
        if (larger ? contentMax < viewMax : contentMax > viewMax)
        {
            return viewMax - contentMax;
        }
        return 0f;
    }

    float ViewWidth
    {
        get { return panel != null ? panel.width : 0f; }
    }

    float ViewHeight
    {
        get { return panel != null ? panel.height : 0f; }
    }

    bool WidgetBounds(out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        for (int i = 0; i < transform.childCount; i++)
        {
            AddWidgets(transform.GetChild(i), ref min, ref max, ref any);
        }
        if (!any)
        {
            min = max = Vector3.zero;
        }
        return any;
    }

    // Widens min/max by the corners of each active widget at or below t (centred rectangles).
    void AddWidgets(Transform t, ref Vector3 min, ref Vector3 max, ref bool any)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        UIWidget w = t.GetComponent<UIWidget>();
        if (w != null && w.enabled)
        {
            for (int corner = 0; corner < 4; corner++)
            {
                float x = (corner & 1) == 0 ? -w.width * 0.5f : w.width * 0.5f;
                float y = (corner & 2) == 0 ? -w.height * 0.5f : w.height * 0.5f;
                Vector3 p = transform.InverseTransformPoint(t.TransformPoint(new Vector3(x, y, 0f)));
                min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
                max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
            }
            any = true;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            AddWidgets(t.GetChild(i), ref min, ref max, ref any);
        }
    }
}

// Moves an object's local position toward a target a little each frame, faster with a
// higher strength, and stops there. On a scroll view it moves the content (MoveRelative).
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        float k = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
        Vector3 after = before + (target - before) * k;
        if ((target - after).magnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        UIScrollView scrollView = GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            scrollView.MoveRelative(after - before);
        }
        else
        {
            transform.localPosition = after;
        }
    }
}
