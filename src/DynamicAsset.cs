/*
 * Loads a texture by path through DynamicAssetManager's reference-counted cache and hands it to
 * the first renderer found on the same GameObject, in the order Image, RawImage, SpriteRenderer,
 * SkeletonGraphic, MeshRenderer, SkinnedMeshRenderer, then a SetTextureScript material. The path
 * comes from assetData when it is usable, otherwise from targetPath. Sprites are cut from the
 * loaded texture by looking up _spriteName in assetData.sprites. With autoLoad set, LoadTexture
 * runs in Awake, Start and every Update, but only calls LoadImage when the texture is missing, too
 * small or on a changed path. currentPath records the path whose reference is held; LoadImage
 * swaps it and OnDestroy releases it, and both releases happen only in play mode.
 */
using System;
using System.Linq;
using TORVILOR;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DynamicAsset : MonoBehaviour
{
    /// <summary>
    /// Takes precedence over targetPath whenever it is set and its path is not the bare value
    /// ".bytes"; it also supplies the sprite list.
    /// </summary>
    [SerializeField]
    public DynamicAssetData assetData;
    /// <summary>
    /// Part of the cache key, and it selects a readable texture; it must keep the same value
    /// between fetching and releasing a path, or RemoveTexture looks up a different entry.
    /// </summary>
    [SerializeField]
    public bool textureWriteEnable;
    /// <summary>
    /// When true, LoadTexture only fills a target slot (sprite, texture or override) that is still
    /// empty and leaves an assigned one alone.
    /// </summary>
    [SerializeField]
    public bool isForceNoUpdate;

    [SerializeField]
    private string _spriteName = null;
    /// <summary>
    /// Set by CreateSprite to the entry matching _spriteName; it is not serialized, so rect and
    /// pivot return their defaults until a sprite has been created.
    /// </summary>
    [NonSerialized]
    private SpriteInfo spriteInfo = null;

    public Rect rect
    {
        get
        {
            if (spriteInfo != null)
            {
                return spriteInfo.rect;
            }
            return Rect.zero;
        }
    }

    public Vector2 pivot
    {
        get
        {
            if (spriteInfo != null)
            {
                return spriteInfo.pivot;
            }
            // Centre pivot, (0.5, 0.5), used while no sprite entry has been found.
            return Vector2.one * 0.5f;
        }
    }

    public string spriteName
    {
        get
        {
            if (_spriteName != null) return _spriteName;
            return string.Empty;
        }
        set
        {
            // Without assetData the setter does nothing, and it does not even store the name.
            if (assetData != null)
            {
                Sprite sprite = null;
                // A null or empty name clears the displayed sprite; any other name is looked up
                // and can still yield null when no entry matches.
                if (string.IsNullOrEmpty(value))
                {
                    _spriteName = string.Empty;
                }
                else
                {
                    _spriteName = value;
                    sprite = CreateSprite();
                }
                // Only an Image, or failing that a SpriteRenderer, is updated here; other targets
                // keep what they show.
                if (this.mImage)
                {
                    mImage.sprite = sprite;
                }
                else if (this.mSpriteRender)
                {
                    mSpriteRender.sprite = sprite;
                }
            }
        }
    }

    public Texture2D mainTexture
    {
        get
        {
            return mTexture;
        }
    }

    /// <summary>
    /// The component or material that last received the texture; LoadTexture sets it, and OnEnable
    /// sets it for most renderer kinds.
    /// </summary>
    [NonSerialized]
    public UnityEngine.Object target;

    /// <summary>
    /// The path whose cache reference this component holds; LoadImage releases it when the path
    /// changes and OnDestroy releases it at the end.
    /// </summary>
    [NonSerialized]
    public string currentPath;
    /// <summary>
    /// Used as the texture path when assetData is null or its path is unusable.
    /// </summary>
    [NonSerialized]
    public string targetPath;
    Texture2D mTexture;
    RawImage _RawImage;
    /// <summary>
    /// Each lookup of this kind caches the component once found; while the component is absent,
    /// GetComponent runs again on every access.
    /// </summary>
    private RawImage mRawImage
    {
        get
        {
            if (_RawImage == null)
            {
                _RawImage = GetComponent<RawImage>();
            }
            return _RawImage;
        }
    }

    Image _Image;
    private Image mImage
    {
        get
        {
            if (_Image == null)
            {
                _Image = GetComponent<Image>();
            }
            return _Image;
        }
    }

    /// <summary>
    /// Reading this property also fills mSkeleton, so code reads IsSpine before it uses mSkeleton.
    /// </summary>
    public bool IsSpine
    {
        get
        {
            if (mSkeleton == null)
            {
                mSkeleton = GetComponent<SkeletonRenderer>();
            }
            return mSkeleton != null;
        }
    }
    SkeletonRenderer mSkeleton;
    public bool autoLoad = true;

    public bool IsSpineUI
    {
        get
        {
            return mSkeletonUI != null;
        }
    }
    SkeletonGraphic _SkeletonUI;
    SkeletonGraphic mSkeletonUI
    {
        get
        {
            if (_SkeletonUI == null)
            {
                _SkeletonUI = GetComponent<SkeletonGraphic>();
            }
            return _SkeletonUI;
        }
    }

    SpriteRenderer _SpriteRender;
    private SpriteRenderer mSpriteRender
    {
        get
        {
            if (_SpriteRender == null)
            {
                _SpriteRender = GetComponent<SpriteRenderer>();
            }
            return _SpriteRender;
        }
    }

    /// <summary>
    /// Index into the renderer's shared materials; the default -1 makes the MeshRenderer and
    /// SkinnedMeshRenderer paths skip setting a texture and makes the Spine path log an error.
    /// </summary>
    public int materialIndex = -1;
    MeshRenderer _mMeshRenderer;
    private MeshRenderer mMeshRenderer
    {
        get
        {
            if (_mMeshRenderer == null)
            {
                _mMeshRenderer = GetComponent<MeshRenderer>();
            }
            return _mMeshRenderer;
        }
    }

    private SkinnedMeshRenderer _mSkinnedMeshRenderer;
    private SkinnedMeshRenderer mSkinnedMeshRenderer
    {
        get
        {
            if (_mSkinnedMeshRenderer == null)
            {
                _mSkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            }
            return _mSkinnedMeshRenderer;
        }
    }


    /// <summary>
    /// Shader property that receives the texture on every material this component writes.
    /// </summary>
    [SerializeField]
    public string nameId = "_MainTex";
    /// <summary>
    /// Atlas material used as the key in the skeleton's CustomMaterialOverride; it is filled once
    /// from the atlas and then re-resolved on each load.
    /// </summary>
    private Material mOriginalMat;

    /// <summary>
    /// The reference to the previous path is released before the new texture is fetched, so the
    /// count for currentPath drops before GetTexture adds one for the new path. A reload on an
    /// unchanged path releases the held reference after GetTexture has added one, so the count is
    /// as it was and never reaches 0 in between. isForceReload is not read here.
    /// </summary>
    void LoadImage(bool isAssetReady, bool isPathReady, bool isForceReload)
    {
        // Taken before currentPath changes, so the check after GetTexture can tell whether the
        // path stayed the same.
        string heldPath = currentPath;
        // LoadTexture, the caller, never passes both flags as false, so one branch always sets
        // currentPath; when both are true, assetData wins.
        if (isAssetReady)
        {
            // An empty path is logged and nothing is loaded; mTexture and currentPath keep their
            // values.
            if (string.IsNullOrEmpty(assetData.path))
            {
                Debug.LogError("Missing Path: " + assetData.name, assetData);
                return;
            }
            if (Application.isPlaying && currentPath != assetData.path)
            {
                DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable);
            }
            currentPath = assetData.path;
        }
        else if (isPathReady)
        {
            if (Application.isPlaying && currentPath != targetPath)
            {
                DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable);
            }
            currentPath = targetPath;
        }

        // Adds one reference for currentPath, or returns null when loading fails; the hierarchy
        // path is recorded only when the cache entry is first created.
        mTexture = DynamicAssetManager.Instance.GetTexture(currentPath, textureWriteEnable,
            gameObject.GetHierarchyPath());
        if (Application.isPlaying && heldPath == currentPath)
        {
            DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable);
        }
    }

    /// <summary>
    /// 手动切换Spine骨骼数据
    /// </summary>
    /// <param name="dataAsset"></param>
    /// <param name="assetData"></param>
    public void ChangeSpineSkeleton(SkeletonDataAsset dataAsset, DynamicAssetData assetData)
    {
        // Only acts on the object's SkeletonAnimation (whose target is its MeshRenderer) or on a
        // SkeletonGraphic target; otherwise assetData is left unchanged.
        SkeletonAnimation spineAnimation = IsSpine ? mSkeleton as SkeletonAnimation : null;
        if (spineAnimation)
        {
            spineAnimation.skeletonDataAsset = dataAsset;
            // Initialize(true) re-initializes from the new data asset, and assetData is assigned
            // only after it returns.
            spineAnimation.Initialize(true);
            this.assetData = assetData;
            return;
        }

        // target holds a SkeletonGraphic only after LoadTexture has taken that branch.
        SkeletonGraphic spineUI = target as SkeletonGraphic;
        if (spineUI)
        {
            spineUI.skeletonDataAsset = dataAsset;
            spineUI.Initialize(true);
            this.assetData = assetData;
        }
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="forceLoad">Force updating texture</param>
    public void LoadTexture(bool forceLoad = false)
    {
        // Returns early when there is neither a targetPath nor an assetData path other than
        // ".bytes"; a null assetData counts as missing.
        bool isNoPath = string.IsNullOrEmpty(targetPath);
        bool isPathMissing = assetData == null || assetData.path == ".bytes";
        if (isNoPath && isPathMissing)
        {
            return;
        }

        // Reloads when forced, when the texture is Unity's white placeholder, when it is missing
        // or destroyed, when it is at most 32 pixels wide, or when the path in use differs from
        // assetData's path (or from targetPath when there is no assetData). For example, a 32×32
        // image counts as not loaded, so every autoLoad call fetches it again through the cache.
        if (forceLoad || mTexture == Texture2D.whiteTexture || !mTexture || mTexture.width <= 32 ||
            (assetData && currentPath != assetData.path) ||
            ((currentPath != targetPath && !assetData)))
        {
            // Passing !isPathMissing lets a usable assetData path win over targetPath inside
            // LoadImage.
            LoadImage(!isPathMissing, !isNoPath, forceLoad);
        }

        // Only the first matching component in this chain is updated and becomes target, so the
        // order decides which one wins when several are present.
        if (mImage != null)
        {
            // isForceNoUpdate keeps an assigned sprite, but an empty slot is always filled.
            if (mImage.sprite == null || !isForceNoUpdate)
            {
                mImage.sprite = CreateSprite(forceLoad);
            }
            target = mImage;
        }
        else if (mRawImage != null)
        {
            if (mRawImage.texture == null || !isForceNoUpdate)
            {
                mRawImage.texture = mTexture;
            }
            target = mRawImage;
        }
        else if (mSpriteRender != null)
        {
            if (mSpriteRender.sprite == null || !isForceNoUpdate)
            {
                mSpriteRender.sprite = CreateSprite(forceLoad);
            }
            target = mSpriteRender;
        }
        else if (mSkeletonUI != null)
        {
            if (mSkeletonUI.OverrideTexture == null || !isForceNoUpdate)
            {
                mSkeletonUI.OverrideTexture = mainTexture;
            }
            target = mSkeletonUI;
        }
        else if (mMeshRenderer != null)
        {
            target = mMeshRenderer;
            Material[] matList = mMeshRenderer.sharedMaterials;


            // Skips all further work when the material at materialIndex already shows this texture
            // and the texture is at least 128 pixels wide; a narrower texture is applied again on
            // each call. This return comes before the Spine checks.
            bool noUpdate = matList != null && materialIndex >= 0 && materialIndex < matList.Length && matList[materialIndex] != null
                && matList[materialIndex].mainTexture != null && matList[materialIndex].mainTexture == mTexture && matList[materialIndex].mainTexture.width >= 128;
            if (noUpdate)
            {
                return;
            }
            if (IsSpine)
            {
                // Each guard below logs and returns without changing any material.
                if (materialIndex < 0)
                {
                    Debug.LogError("Please set the right material index.", gameObject);
                    return;
                }
                if (!mSkeleton.SkeletonDataAsset)
                {
                    Debug.LogError("No SkeletonDataAsset set", gameObject);
                    return;
                }
                if (mSkeleton.SkeletonDataAsset.atlasAssets.Length > 1)
                {
                    Debug.LogError("Not support more than 1 atlas, but you may have more than 1 page for 1 atlas",
                        gameObject);
                    return;
                }

                if (mSkeleton.SkeletonDataAsset.atlasAssets.Length < 1)
                {
                    Debug.LogError("Not atlas, error file need be fixed", gameObject);
                    return;
                }
                //因为支持一张图包含多页，但是spine为包含多个Material，且R3无法正确生成，因此实际只支持 atlasAssets 中一个atlas文件
                SpineAtlasAsset atlasAsset = mSkeleton.SkeletonDataAsset.atlasAssets[0] as SpineAtlasAsset;
                // An atlas of any other type ends the call with no message.
                if (atlasAsset == null)
                {
                    return;
                }

                // The atlas material is looked up by index only while mOriginalMat is still empty;
                // an index at or beyond MaterialCount leaves it null, and the next check reports
                // that.
                if (mSkeleton.SkeletonDataAsset.atlasAssets != null && mOriginalMat == null)
                {
                    if (materialIndex < atlasAsset.MaterialCount)
                    {
                        mOriginalMat = atlasAsset.materials[materialIndex];
                    }
                    else
                    {

                        Debug.LogError("Please fixed atlas file config, using materials larger than atlas have", gameObject);
                    }
                }
                if (mOriginalMat == null)
                {
                    Debug.LogError(string.Format("material with index {0} could not be found.", materialIndex), gameObject);
                    return;
                }
                // A cloned material is swapped back for the atlas material of the same name, so
                // "Body(Clone)" maps to "Body". Otherwise the material at materialIndex is read
                // again.
                if (mOriginalMat.name.Contains("Clone"))
                {
                    string raw = mOriginalMat.name.Replace("(Clone)", string.Empty);

                    var mate = atlasAsset.materials.FirstOrDefault(t => t.name == raw);
                    if (mate != null)
                    {
                        mOriginalMat = mate;
                    }
                }
                else
                {
                    var mate = atlasAsset.materials[materialIndex];
                    if (mate != null)
                    {
                        mOriginalMat = mate;
                    }
                }
                // Each call creates a new material instance. The instance held under the key is
                // destroyed and the key removed first, because Dictionary.Add throws on a
                // duplicate key.
                Material mat = Instantiate(mOriginalMat);
                // The texture is set on the new instance, so the atlas material itself keeps its
                // own texture.
                mat.SetTexture(nameId, mainTexture);
                if (mSkeleton.CustomMaterialOverride.ContainsKey(mOriginalMat))
                {
                    Destroy(mSkeleton.CustomMaterialOverride[mOriginalMat]);
                    mSkeleton.CustomMaterialOverride.Remove(mOriginalMat);
                }
                mSkeleton.CustomMaterialOverride.Add(mOriginalMat, mat);

            }
            else if (materialIndex >= 0)
            {
                // materialIndex must be below the shared material count. The texture is written
                // into the shared material, so every renderer using that material shows it.
                Material currentMaterial = mMeshRenderer.sharedMaterials[materialIndex];
                currentMaterial.SetTexture(nameId, mainTexture);
            }
        }
        else if (mSkinnedMeshRenderer != null)
        {
            // Follows the same skip rule as the MeshRenderer branch, without any Spine handling.
            target = mSkinnedMeshRenderer;

            Material[] matList = mSkinnedMeshRenderer.sharedMaterials;
            bool noUpdate = matList != null && materialIndex >= 0 && materialIndex < matList.Length && matList[materialIndex] != null
                && matList[materialIndex].mainTexture != null && matList[materialIndex].mainTexture == mTexture && matList[materialIndex].mainTexture.width >= 128;
            if (noUpdate)
            {
                return;
            }
            if (materialIndex >= 0)
            {
                Material currentMaterial = mSkinnedMeshRenderer.sharedMaterials[materialIndex];
                currentMaterial.SetTexture(nameId, mainTexture);
            }
        }
        else
        {
            // Last fallback. The base SetTextureScript returns null from GetMaterial, so target
            // becomes null and no texture is applied unless a subclass supplies a material.
            SetTextureScript setTextureScript = GetComponent<SetTextureScript>();
            if (setTextureScript)
            {
                Material material = setTextureScript.GetMaterial(materialIndex);
                target = material;
                if (target != null)
                {
                    material.SetTexture(nameId, mainTexture);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when assetData is null or no entry has the name _spriteName, and the failure
    /// is logged only at log level.
    /// </summary>
    private Sprite CreateSprite(bool forceReload = false)
    {
        // Looks the entry up again on every call, so a changed _spriteName or sprite list takes
        // effect; the first entry with the name wins.
        this.spriteInfo = assetData == null ? null : assetData.sprites.FirstOrDefault(t => t.name == _spriteName);
        if (spriteInfo == null)
        {
            Debug.Log("ERROR: Not sprite info set for this with name:" + _spriteName, this.gameObject);
            return null;
        }
        // SpriteInfo returns its cached sprite unless forceReload is set or the entry is dirty,
        // and it returns null when mTexture is missing.
        return spriteInfo.CreateSprite(mTexture, forceReload);
    }

    void Awake()
    {
        if (autoLoad)
        {
            LoadTexture();
        }
    }

    /// <summary>
    /// Once a texture wider than 32 pixels is loaded on an unchanged path, later calls skip
    /// LoadImage and only reassign the target.
    /// </summary>
    void Start()
    {
        if (autoLoad)
        {
            LoadTexture();
        }
    }


    /// <summary>
    /// Only caches target and loads nothing. A SkeletonGraphic is not checked here, so its target
    /// is set only by LoadTexture.
    /// </summary>
    void OnEnable()
    {
        if (mImage != null)
        {
            target = mImage;
        }
        else if (mRawImage != null)
        {
            target = mRawImage;
        }
        else if (mSpriteRender != null)
        {
            target = mSpriteRender;
        }
        else if (mMeshRenderer != null)
        {
            target = mMeshRenderer;
        }
        else if (mSkinnedMeshRenderer != null)
        {
            target = mSkinnedMeshRenderer;
        }
    }

    /// <summary>
    /// Running every frame picks up changes to assetData or targetPath; because of
    /// ExecuteInEditMode this also runs in the editor.
    /// </summary>
    void Update()
    {
        if (autoLoad)
            LoadTexture();
    }

    /// <summary>
    /// Releases the held reference in play mode only; RemoveTexture ignores a null or empty
    /// currentPath.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (Application.isPlaying)
            DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable);
    }
}
