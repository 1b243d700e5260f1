// Stand-in for NGUI: plain components with the members this project calls, not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

// The top of an NGUI hierarchy.
public class UIRoot : MonoBehaviour
{
    // 0: pixel-perfect (one NGUI unit per screen pixel); otherwise the UI is laid out for a
    // screen of this height and scaled to the real one.
    public int manualHeight;

    // NGUI units per screen pixel.
    public float pixelSizeAdjustment
    {
        get { return manualHeight > 0 ? manualHeight / (float)Screen.height : 1f; }
    }
}

// The event camera of an NGUI hierarchy; mainCamera is the camera of the first enabled one.
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list)
            {
                if (c != null)
                {
                    return c.GetComponent<Camera>();
                }
            }
            return null;
        }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}

// A panel: its widgets' shared alpha and the size of its visible area.
public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public float width;
    public float height;
}
