/*
 * Static helpers the game calls for app and device info, a shared random source, an MD5 digest, a
 * plist reader that hands product ids to the store, file reads, child lookup and prefab loading,
 * and screen capture. Capture renders every camera into a cached screen-size RenderTexture and
 * keeps the last result in public statics. The watermark part pairs one shared AppendWatermarkInfo
 * with a hidden updater object created on the first read of s_watermarkInfo. Callers set the
 * info's fields and then NeedAppendWatermark. Each frame the updater waits out WaitTime, captures
 * the screen, hides the template, sets the UI camera depth and calls back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TORVILOR;
using UnityEngine;

/// <summary>
/// 平台与应用信息、文件读取、截屏与水印等静态工具
/// </summary>
public static class WJUtils
{
    /// <summary>
    /// One generator seeded once, so calls made close together still differ; System.Random is not
    /// thread-safe, so it is meant for one thread.
    /// </summary>
    private static readonly System.Random s_random = new System.Random();

    #region App Info
    /// <summary>
    /// 包体渠道号（设置资源中的渠道）
    /// </summary>
    public static string GetChannelName()
    {
        // Same cached asset as SettingReader.ScriptableObject; if no SettingAsset resource exists
        // the asset is null and reading Channel throws.
        return IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Channel;
    }

    public static string GetThisAppVerName()
    {
        return Application.version;
    }

    public static string GetAppBundleID()
    {
        return Application.identifier;
    }

    public static string GetDeviceUID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
    #endregion

    /// <summary>
    /// 0 到 n-1 的随机整数
    /// </summary>
    public static int RandomInt(int n)
    {
        // RandomInt(0) and RandomInt(1) both return 0, and a negative n throws
        // ArgumentOutOfRangeException.
        return s_random.Next(n);
    }

    /// <summary>
    /// UTF-8 字节的 MD5，十六进制小写
    /// </summary>
    public static string Md5(string text)
    {
        // Convert.ToHexString gives uppercase, hence the lowering; the result is always 32
        // characters, and a null text throws in GetBytes.
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    /// <summary>
    /// 读取商品配置 plist，把 products 数组下的每个 string 作为商品 id 交给商店
    /// </summary>
    public static void SyncIapPlist(string path)
    {
        // A missing file is logged and the store is not called at all, while a file with no
        // products key still syncs an empty list.
        if (!File.Exists(path))
        {
            Debug.LogError("SyncIapPlist: no file at " + path);
            return;
        }
        // The plist's DOCTYPE is skipped and nothing outside the file is fetched.
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        XDocument doc;
        using (XmlReader reader = XmlReader.Create(path, settings))
        {
            doc = XDocument.Load(reader);
        }
        List<string> productIds = new List<string>();
        // Every key in the whole document is checked, so several products keys add their ids to
        // one list in document order.
        foreach (XElement key in doc.Descendants("key"))
        {
            // In a plist dict the value follows its key.
            XElement array = key.ElementsAfterSelf().FirstOrDefault();
            // Example: <key>products</key><array><string>a</string><string>b</string></array> adds
            // "a" and "b"; a products key followed by something other than an array, or by
            // nothing, is skipped.
            if (key.Value.Trim() != "products" || array == null || array.Name != "array")
            {
                continue;
            }
            // Descendants also finds strings inside arrays or dicts nested in the array; values
            // are trimmed, but duplicates and empty strings are kept.
            foreach (XElement item in array.Descendants("string"))
            {
                productIds.Add(item.Value.Trim());
            }
        }
        Store.StoreService.SyncProducts(productIds);
    }

    #region File
    public static string ReadFileAllText(string path)
    {
        return File.ReadAllText(path);
    }

    /// <summary>
    /// 读取 StreamingAssets 下的文件，不存在时返回空字符串
    /// </summary>
    public static string ReadStreamingAssetsFileAllText(string name)
    {
        // Read straight from disk, so where streamingAssetsPath is an archive URL rather than a
        // folder (as on Android), File.Exists is false and the empty string comes back.
        string path = Application.streamingAssetsPath + "/" + name;
        if (!File.Exists(path))
        {
            // An empty file also gives the empty string, so callers can't tell it from a missing
            // one.
            return string.Empty;
        }
        return File.ReadAllText(path);
    }
    #endregion

    #region GameObject
    /// <summary>
    /// 在所有子孙节点中按名字查找（深度优先），找不到返回 null
    /// </summary>
    public static GameObject FindGameObjectByNameInAllChildren(GameObject go, string name)
    {
        // Depth-first preorder over the children only, never go itself. Example: children A (with
        // child C) and B, searching "C" checks A, then C, and returns before B. A match deep under
        // an earlier child wins over a later direct child.
        Transform trans = go.transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            GameObject child = trans.GetChild(i).gameObject;
            if (child.name == name)
            {
                return child;
            }
            GameObject found = FindGameObjectByNameInAllChildren(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// 从 Resources 实例化 prefab 并挂到 parent 下（保持 prefab 的本地变换）
    /// </summary>
    public static GameObject InstantiatePrefab(string resourcePath, GameObject parent)
    {
        // Resources.Load gives null for a missing path and Instantiate then throws; a null parent
        // throws at parent.transform.
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(resourcePath));
        go.transform.SetParent(parent.transform, false);
        return go;
    }
    #endregion

    #region Capture Screen
    public static RenderTexture s_lastCSRender;
    public static Texture2D s_lastCSTexture;
    /// <summary>
    /// 最近一次截屏来自的文件名; 截屏都来自摄像机，故为 null
    /// </summary>
    public static string s_lastCSFromFileName;

    /// <summary>
    /// 把摄像机按深度依次渲染到屏幕大小的 RenderTexture，再读进 Texture2D
    /// </summary>
    public static Texture2D CaptureScreen(bool isTransparent = false, int cullingMask = -1)
    {
        int width = Screen.width;
        int height = Screen.height;
        // Compared with the current screen size so that a resize or rotation gets a matching
        // texture; 24 is the depth-buffer bit count.
        if (s_lastCSRender == null || s_lastCSRender.width != width || s_lastCSRender.height != height)
        {
            s_lastCSRender = new RenderTexture(width, height, 24);
        }

        RenderTexture oldActive = RenderTexture.active;
        RenderTexture.active = s_lastCSRender;
        // Colour and depth are cleared once, before any camera renders, so cameras that don't
        // clear draw over black, or over transparent when isTransparent is set.
        GL.Clear(true, true, isTransparent ? Color.clear : Color.black);

        List<Camera> cameras = new List<Camera>(Camera.allCameras);
        // Ascending depth, so higher-depth cameras draw over lower ones.
        cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
        foreach (Camera camera in cameras)
        {
            // Example: a camera seeing layers 0 and 5 given cullingMask 1<<5 renders only layer 5;
            // the default -1 keeps each camera's own mask, and a camera sharing no layer is
            // skipped.
            int mask = camera.cullingMask & cullingMask;
            if (mask == 0)
            {
                continue;
            }
            // Each camera's own mask and target are put back right after its render.
            int oldMask = camera.cullingMask;
            RenderTexture oldTarget = camera.targetTexture;
            camera.cullingMask = mask;
            camera.targetTexture = s_lastCSRender;
            camera.Render();
            camera.targetTexture = oldTarget;
            camera.cullingMask = oldMask;
        }

        // ReadPixels copies from the active RenderTexture, so the capture target is made active
        // right before the read.
        RenderTexture.active = s_lastCSRender;
        s_lastCSTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        s_lastCSTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Apply uploads the read pixels so the texture can be drawn; the previous active target is
        // then restored.
        s_lastCSTexture.Apply();
        RenderTexture.active = oldActive;
        return s_lastCSTexture;
    }
    #endregion

    #region WaterMark
    public delegate void EventAppendWatermarkOver(Texture2D texture);

    /// <summary>
    /// 水印配置: NeedAppendWatermark 为 true 时，等待 WaitTime 后再次截屏（带水印模板）
    /// </summary>
    public class AppendWatermarkInfo
    {
        public GameObject CurWatermarkTemp;
        public float WaitTime;
        public bool NeedAppendWatermark;
        public EventAppendWatermarkOver OnAppendWatermarkOver;
        public float UICameraDepth;
    }

    /// <summary>
    /// The single instance read by the updater; callers change its fields rather than replacing it.
    /// </summary>
    private static readonly AppendWatermarkInfo m_watermarkInfo = new AppendWatermarkInfo();
    private static WatermarkUpdater m_watermarkUpdater;

    /// <summary>
    /// Using the watermark info makes sure the updater that acts on it is running.
    /// </summary>
    public static AppendWatermarkInfo s_watermarkInfo
    {
        get
        {
            // Unity's null check is also true for a destroyed component, so a new updater object
            // is made in that case too.
            if (m_watermarkUpdater == null)
            {
                GameObject go = new GameObject("WJUtils");
                GameObject.DontDestroyOnLoad(go);
                m_watermarkUpdater = go.AddComponent<WatermarkUpdater>();
            }
            return m_watermarkInfo;
        }
    }

    /// <summary>
    /// 等待 WaitTime 后截屏、隐藏模板、恢复 UI 摄像机深度并回调
    /// </summary>
    private class WatermarkUpdater : MonoBehaviour
    {
        /// <summary>
        /// Seconds waited since NeedAppendWatermark was seen set; reset to zero while it is clear
        /// and after each capture.
        /// </summary>
        private float m_waited;

        void Update()
        {
            AppendWatermarkInfo info = m_watermarkInfo;
            if (!info.NeedAppendWatermark)
            {
                m_waited = 0f;
                return;
            }
            // Example: with WaitTime 0.5 at 60 fps, the capture runs on the frame where the summed
            // deltaTime reaches 0.5, about the 30th; a WaitTime of 0 or less captures on the first
            // frame.
            m_waited += Time.deltaTime;
            if (m_waited < info.WaitTime)
            {
                return;
            }
            m_waited = 0f;

            // The capture runs before the template is hidden, so the template appears in the
            // image; CurWatermarkTemp must be set or SetActive throws.
            Texture2D texture = CaptureScreen();
            info.CurWatermarkTemp.SetActive(false);
            UICamera.mainCamera.depth = info.UICameraDepth;
            // Cleared before the callback, so a callback that sets NeedAppendWatermark again
            // starts a fresh wait from zero on the next frame.
            info.NeedAppendWatermark = false;
            if (info.OnAppendWatermarkOver != null)
            {
                info.OnAppendWatermarkOver(texture);
            }
        }
    }
    #endregion
}
