/*
 * Caches textures decoded from byte assets under a key made of the path and the writability flag,
 * and counts references per entry. GetTexture adds one reference and either loads or reuses the
 * texture. RemoveTexture subtracts one; when the count reaches zero, the entry destroys its
 * texture but stays in the cache, so a later GetTexture decodes into a fresh Texture2D. Init
 * starts a coroutine that logs a memory report every two seconds while logDetails is set, and a
 * shared transparent sprite is also provided.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using AssetBundleBrowser.AssetBundlePacker;

public class DynamicAssetManager : MonoSingleton<DynamicAssetManager>
{
    public bool logDetails = false;

    private DynamicAssetManager mInstance;
    /// <summary>
    /// Keys are the path plus "_" plus the bool, so "ui/icon.bytes_True" and "ui/icon.bytes_False"
    /// are separate entries with separate counts.
    /// </summary>
    Dictionary<string, TextureInfo> mCached = new Dictionary<string, TextureInfo>();

    IEnumerator CheckReference()
    {
        // The loop ends for good once the manager is disabled or its GameObject is inactive; only
        // Init starts it.
        while (enabled && gameObject.activeSelf)
        {
            if (logDetails)
            {
                Debug.Log(DynamicAssetManager.Instance.LogStatusInfo());
            }
            yield return TwoSecond;
        }
    }

    public void DisposeDynamicAsset()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public string LogStatusInfo()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        string format = "Total Textures: {0}  <color=red>Memories: {1:F1}MB/{2:F1}MB</color>\n";
        string referenceFormat = "References: {0} <-- <color=green>{4:F1}MB {1}</color> writable: {2}   GO: <color=green>{3}</color>\n";
        int textureCount = 0;
        float allTextureSize = 0;
        string referenceInfo = string.Empty;
        foreach (var cached in this.mCached)
        {
            if (cached.Value.texture)
            {
                var textureInfo = cached.Value;
                // Bytes are divided by 1048576 (1024 × 1024) to get megabytes, so 4194304 bytes
                // reads as 4.0MB. Entries whose texture was destroyed are left out of the report.
                var size = UnityEngine.Profiling.Profiler.GetRuntimeMemorySizeLong(textureInfo.texture) * 1f / 1048576f;
                allTextureSize += size;
                textureCount++;
                referenceInfo += string.Format(referenceFormat, textureInfo.count, textureInfo.path.PadRight(60), textureInfo.writeable.ToString().PadRight(10), textureInfo.gameObjectName, size);
            }
        }
        float allSize = UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong() * 1f / 1048576f;

        stringBuilder.AppendFormat(format, textureCount, allTextureSize, allSize);
        stringBuilder.Append(referenceInfo);
        // Backslashes in paths are shown as forward slashes.
        return stringBuilder.ToString().Replace('\\', '/');
    }

    protected override void Init()
    {
        base.Init();
        StartCoroutine(CheckReference());
    }

    /// <summary>
    /// 引用记数量 
    /// </summary>
    public class TextureInfo
    {
        int _count = 0;

        public int count
        {
            get
            {
                return _count;
            }
            set
            {
                // Counts are clamped at zero, and every assignment that leaves zero disposes the
                // texture, including a decrement on an entry that is already at zero.
                _count = value;
                if (_count < 0)
                {
                    _count = 0;
                }
                if (_count == 0)
                {
                    Dispose(false);
                }
            }
        }

        public UnityEngine.Texture2D texture;
        public bool writeable;

        public string path;
        public string gameObjectName;


        /// <summary>
        /// With force set, the texture is destroyed even while references are still counted;
        /// UnloadUnusedAssets runs on every disposal.
        /// </summary>
        public void Dispose(bool force = false)
        {
            if (count == 0 || force)
            {
                UnityEngine.Object.Destroy(texture);
                UnityEngine.Resources.UnloadUnusedAssets();
            }
        }
    }

    static readonly YieldInstruction OneSecond = new WaitForSeconds(1);
    static readonly YieldInstruction TwoSecond = new WaitForSeconds(2);
    static readonly YieldInstruction FiveSecond = new WaitForSeconds(5);

    /// <summary>
    /// 获取texture
    /// </summary>
    /// <param name="path">MobilePlatform Package Path: xx/xx.bytes </param>
    /// <param name="textureWritable"></param>
    /// <returns></returns>
    public Texture2D GetTexture(string path, bool textureWritable, string name = "")
    {
        try
        {
            TextureInfo textureInfo = null;
            string cacheKey = path + "_" + textureWritable;
            if (mCached.ContainsKey(cacheKey))
            {
                textureInfo = mCached[cacheKey];
                // A hit adds a reference here, but only when the texture still exists and is
                // returned as it is; a reload below adds its own.
                if (textureInfo.texture != null && textureInfo.texture.width > 2)
                    textureInfo.count++;
            }

            // A new entry records the caller's name, while an existing entry keeps the name it was
            // created with.
            if (textureInfo == null)
            {
                textureInfo = new TextureInfo()
                {
                    writeable = textureWritable,
                    path = path,
                    gameObjectName = name,
                };
            }
            else if (textureInfo.texture != null && textureInfo.texture.width > 2)
            {
                return textureInfo.texture;
            }
            //如果没找到图片，直接报错

            var textAsset = ResourcesManager.Load<TextAsset>(path, false);

            // If Load returns null, reading bytes throws; the catch then logs the path and returns
            // null, and no reference is added.
            var bytes = textAsset.bytes;
            // A destroyed or never-created texture is replaced by a 2×2 placeholder that LoadImage
            // resizes; a cached texture that is still only 2 pixels wide is reused and refilled.
            if (!textureInfo.texture)
                textureInfo.texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            textureInfo.texture.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
            textureInfo.texture.name = path.Split('/').Last();
            textureInfo.texture.wrapMode = TextureWrapMode.Clamp;
            // The second argument marks the texture non-readable unless a writable entry was
            // requested, so only writable entries keep CPU-side pixel data.
            textureInfo.texture.LoadImage(bytes, !textureInfo.writeable);
            // For example, an entry released to zero and then fetched again finds its texture
            // destroyed, skips the hit increment, decodes anew and ends at count 1.
            textureInfo.count++;

            mCached[cacheKey] = textureInfo;
            return textureInfo.texture;
        }
        catch (Exception)
        {
            Debug.LogError("Load Faild:" + path + "\n");
        }
        return null;
    }

    public void RemoveTexture(string path, bool textureWritable)
    {
        // A null or empty path is ignored, and an unknown key only logs a warning.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        string removeKey = path + "_" + textureWritable;
        if (mCached.ContainsKey(removeKey))
        {
            mCached[removeKey].count--;
        }
        else
        {
            Debug.LogWarning("not find: " + removeKey);
        }
    }

    static Sprite m_TransparentSprite = null;
    public static Sprite transparentSprite
    {
        get
        {
            // Built once and shared: a 2×2 white texture with zero alpha, a pivot of (0, 0)
            // because zero times 0.5 is zero, and 100 pixels per unit.
            if (m_TransparentSprite == null)
            {
                Texture2D t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                t.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
                Color32 c = new Color32(255, 255, 255, 0);
                t.SetPixels32(new Color32[] { c, c, c, c });
                t.Apply();
                m_TransparentSprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), Vector2.zero * 0.5f, 100.0f, 0, SpriteMeshType.FullRect);
                m_TransparentSprite.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
                m_TransparentSprite.name = "transparentSprite";
            }
            return m_TransparentSprite;
        }
    }
}
