/*
 * Paints brush stamps into a RenderTexture where a ray hits this object's mesh collider, and
 * tracks how much of the surface has been covered on a coarse grid of tiles. Awake loads the blank
 * and brush textures, creates the render texture, sizes the tile grid and builds the brush
 * material, and Start then clears the canvas. DrawPoint turns each hit UV into a pixel position
 * for RenderToTexture and into a tile index; the first hit on a tile raises the fill count, which
 * IsFinishDraw and GetDrawPercentage compare with the tile total. The canvas material reads the
 * render texture as _DrawTex, and the save methods composite _MainTex, _TargetTex and _DrawTex
 * into a temporary render texture and read it back into a Texture2D.
 */
using UnityEngine;
using AssetBundleBrowser.AssetBundlePacker;

[RequireComponent(typeof(MeshCollider))]
public class CanvasUtil : MonoBehaviour {
    /// <summary>
    /// Chooses which canvas textures Save2Texture binds to the save material: Traget binds
    /// _TargetTex, Draw binds _DrawTex, TragetAndDraw binds both of those, MainAndDraw binds
    /// _MainTex and _DrawTex, and ALL binds all three.
    /// </summary>
    public enum SaveMaterialUseTexture
    {
        Traget = 0,
        Draw,
        TragetAndDraw,MainAndDraw,ALL
    }
    /// <summary>
    /// Paint layer that brush stamps are drawn into; it is created in CreateBoard at TextureWith by
    /// TextureHeigth.
    /// </summary>
    public RenderTexture mRenderTexture;
    /// <summary>
    /// Source texture drawn through the CoverDest material to fill a whole render texture when
    /// clearing or saving.
    /// </summary>
    protected Texture mNoneTexture;
    public Texture mSaveTexture;
    protected Material mPaintMat;
    /// <summary>
    /// 一行多少个小格子
    /// </summary>
    protected int mFillNumU;
    /// <summary>
    /// 一列多少个小格子
    /// </summary>
    protected int mFillNumV;
    /// <summary>
    /// 小格子填充标记数组
    /// </summary>
    protected bool[] mFillSign;
    /// <summary>
    /// Number of distinct tiles hit since the last Clear; it rises by one per tile, so it never
    /// exceeds the length of mFillSign.
    /// </summary>
    protected int mCurFillCount;
    protected Material mCanvasMaterial;
    protected Vector2 mTileLocationSize = new Vector2(0, 0);       // 记录已经填充的小方块正规化之后的坐标
    /// <summary>
    /// Shader name both save methods build their compositing material from; Save2Texture sets
    /// _BeginDraw only when this equals mCanvasCleanEffectSaveShader.
    /// </summary>
    protected string mSaveTextureShader = mCanvasCleanEffectSaveShader;
    private Color mSaveTextureCoverDestColor = new Color(0, 0, 0, 0);
    public const string mCanvasCleanEffectSaveShader = "Custom/CanvasCleanEffectSave";
    public const string mCanvasDrawColorShader = "Custom/CanvasDrawColorEffect";
    /// <summary>
    /// Read in Awake to size the render texture and the tile grid, and read again by DrawPoint to
    /// turn UVs into pixel positions.
    /// </summary>
    public int TextureWith = 256;
    public int TextureHeigth = 256;
    /// <summary>
    /// 一个填充面积的间隔
    /// </summary>
    public int FillTileSpace = 50;
    /// <summary>
    /// 满足一定比率可以擦除
    /// </summary>
    public float FillRate = 1;
    /// <summary>
    /// Shader name for the brush material, built by SetPaintBrushShader in Awake; changing it later
    /// takes effect only through another SetPaintBrushShader call.
    /// </summary>
    public string PaintShader = "LBShader/Draw Texture";
    /// <summary>
    /// Color Clear and ClearDrawRender fill the paint layer with; the default is fully transparent.
    /// </summary>
    public Color ClearColor = new Color(0, 0, 0, 0);
    private Renderer renderer;

    /// <summary>
    /// 设置画布的材质.<see cref="Renderer"/>
    /// </summary>
    /// <value>The default canvas material.</value>
    public Material CanvasMaterial
    {
        get { return mCanvasMaterial; }
        // Assigning a material binds the paint layer as its _DrawTex and sets _BeginDraw, so a
        // material swapped in mid-game shows the strokes already drawn.
        set {
            mCanvasMaterial = value;
            mCanvasMaterial.SetTexture("_DrawTex", mRenderTexture);
            mCanvasMaterial.SetFloat("_BeginDraw", 1.0f);//切换材质的时候需要先启动beginDraw
        }
    }
    public Texture PaintBrush;

    public Material PaintMaterial
    {
        get { return mPaintMat; }
    }
    public Renderer Renderer
    {
        // Each read looks up the MeshRenderer again and stores it in the field.
        get { return renderer = gameObject.GetComponent<MeshRenderer>(); }
    }
    public int FillCount
    {
        get { return mCurFillCount; }
    }
    /// <summary>
    /// 保存图片的shader
    /// </summary>
    public string SaveTextureShader
    {
        get { return mSaveTextureShader; }
        set { mSaveTextureShader = value; }
    }
    /// <summary>
    /// 底图的覆盖颜色,默认是全透明
    /// </summary>
    public Color SaveTextureCoverDestColor
    {
        get { return mSaveTextureCoverDestColor; }
        set { mSaveTextureCoverDestColor = value; }
    }
    /// <summary>
    /// 渲染之前的触发条件
    /// </summary>
    /// <param name="sender"></param>
    public delegate bool EventOnDrawRendererBefore(CanvasUtil sender);
    /// <summary>
    /// Raised for each qualifying hit in DrawPoint before painting; a handler returning true skips
    /// that hit, so nothing is drawn and no tile is marked. With several handlers only the last
    /// one's return value counts.
    /// </summary>
    public event EventOnDrawRendererBefore OnDrawRendererBefore;
    #region System
    // Use this for initialization
    void Awake()
    {
        // All canvas resources are built here so that Start's Clear and later DrawPoint calls find
        // them.
        CreateNoneTexture();
        CreateBoard();
        CreateFilledSign();
        SetPaintBrushShader(PaintShader);
    }
	
	void Start () {
        // Fills the render texture with ClearColor before any stroke is drawn and resets the fill
        // tracking.
        Clear();
    }

    private void OnDestroy()
    {
        // The render texture and the brush material are created in code, so the texture's GPU
        // memory has to be released and both objects destroyed here.
        mRenderTexture.Release();
        Destroy(mRenderTexture);
        Destroy(mPaintMat);
        mNoneTexture = null;
        mRenderTexture = null;
    }
    #endregion
    #region API
    /// <summary>
    /// 初始化填充标记
    /// </summary>
    protected void CreateFilledSign()
    {
        // Integer division: 256 / 50 gives 5 tiles per row and 25 tiles for a 256 by 256 texture.
        // Tiles are then measured in UV, so each covers 1/5 of the width (51.2 pixels) and the
        // remainder is spread over them.
        mFillNumU = TextureWith / FillTileSpace;
        mFillNumV = TextureHeigth / FillTileSpace;
        // Tiles are stored row by row, so a tile's index is v * mFillNumU + u.
        mFillSign = new bool[mFillNumU * mFillNumV];
        for (int i = 0; i < mFillSign.Length; i++)
        {
            mFillSign[i] = false;
        }
        // Size of one tile in UV units: with 5 tiles per row and per column this is (0.2, 0.2).
        mTileLocationSize = new Vector2(1.0f / mFillNumU, 1.0f / mFillNumV);
    }
    /// <summary>
    /// 创建背景图
    /// </summary>
    protected void CreateNoneTexture()
    {
        // The brush is loaded only when none was assigned in the inspector.
        mNoneTexture = ResourcesManager.LoadByRelativePath("Textures/none_texture.png") as Texture;
        if (PaintBrush == null)
        {
            PaintBrush = ResourcesManager.LoadByRelativePath("UI/Paint/Brush.png") as Texture;
        }
    }
    /// <summary>
    /// 创建画布
    /// </summary>
    protected void CreateBoard()
    {
        // 16-bit depth buffer and 8 bits per ARGB channel; Create allocates the texture now
        // instead of on first use.
        mRenderTexture = new RenderTexture(TextureWith, TextureHeigth, 16, RenderTextureFormat.ARGB32);
        mRenderTexture.Create();
        if (mCanvasMaterial != null)
        {
            // Binds only when a canvas material is already assigned; otherwise the CanvasMaterial
            // setter or SetDefaultCanvasMaterial binds it later.
            mCanvasMaterial.SetTexture("_DrawTex", mRenderTexture);
        }
    }
    /// <summary>
    /// 创建保存图片的texture
    /// </summary>
    /// <param name="IsMain">true _MainTex ,false _TargetTex</param>
    public void CreateSaveTexture(bool IsMain = true)
    {
        // Allocates an empty ARGB32 Texture2D without mipmaps, sized like the canvas material's
        // _MainTex or _TargetTex, to receive a save; if that texture is not set, mSaveTexture
        // keeps its previous value.
        if (IsMain)
        {
            Texture texture = CanvasMaterial.GetTexture("_MainTex");
            if (texture)
            {
                mSaveTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
            }
        }
        else
        {
            Texture texture = CanvasMaterial.GetTexture("_TargetTex");
            if (texture)
            {
                mSaveTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
            }
        }
    }

    protected void ClearTexture(RenderTexture rtt, Color color)
    {
        // The active render texture is saved and restored so drawing here does not redirect later
        // rendering.
        RenderTexture oldActive = RenderTexture.active;
        RenderTexture.active = rtt;
        GL.PushMatrix();
        // Pixel coordinates with the origin at the top-left and y growing downward, which is why
        // DrawPoint flips V.
        GL.LoadPixelMatrix(0, rtt.width, rtt.height, 0);
        // A CoverDest material is fetched on each call, tinted with the given color and destroyed
        // once the fill is drawn.
        Material mat = GetMaterial("LBShader/CoverDest");
        mat.color = color;
        Graphics.DrawTexture(new Rect(0, 0, rtt.width, rtt.height), mNoneTexture, mat);
        GL.PopMatrix();
        RenderTexture.active = oldActive;
        Destroy(mat);
    }
    /// <param name="dest"></param>
    /// <param name="src"></param>
    /// <param name="posInPixel">touch 位置tex</param>
    /// <param name="color"></param>
    /// <param name="scale">笔刷的比率</param>
    protected void RenderToTexture(RenderTexture dest, Texture src, Vector2 posInPixel, Color color, Vector2 scale)
    {
        if (dest == false)
        {
            Debug.Log("DL--------> no dest");
        }
        if (src == false)
        {
            Debug.Log("DL--------> no src");
        }
        if (mPaintMat == false)
        {
            Debug.Log("DL--------> no mPaintMat");
        }
        // Stamp size in pixels is the brush texture size times scale: a 64 by 64 brush at scale
        // (0.5, 0.5) gives a 32 by 32 stamp.
        Vector2 scaledWH;
        scaledWH.x = scale.x * src.width;
        scaledWH.y = scale.y * src.height;

        RenderTexture oldActive = RenderTexture.active;

        // mPaintMat is shared by every stroke, so its color is set again before each stamp.
        mPaintMat.color = color;

        RenderTexture.active = dest;
        GL.PushMatrix();
        GL.LoadPixelMatrix(0, dest.width, dest.height, 0);
        // The rectangle is centered on posInPixel, so the 32 by 32 stamp above spans x - 16 to x +
        // 16 and y - 16 to y + 16.
        Graphics.DrawTexture(new Rect(posInPixel.x - scaledWH.x / 2, posInPixel.y - scaledWH.y / 2, scaledWH.x, scaledWH.y), src, mPaintMat);
        GL.PopMatrix();
        RenderTexture.active = oldActive;
    }

    public void SetDefaultCanvasMaterial()
    {
        // Renderer.material returns this renderer's own instance of its material, so changes made
        // through CanvasMaterial affect only this object.
        CanvasMaterial = gameObject.GetComponent<Renderer>().material;
    }

    public void SetPaintBrushShader(string name)
    {
        // The new material is used for all later strokes; pixels already in the paint layer stay
        // as drawn.
        mPaintMat = GetMaterial(name);
    }

    /// <summary>
    /// 使用世界坐标点来画画？
    /// </summary>
    public bool DrawPoint(Vector3 worldPos, Color color, Vector2 scale)
    {
        // The ray starts at the main camera and points at worldPos, so painting happens where the
        // line from the camera through that point crosses this object's mesh.
        Ray ray = new Ray(Camera.main.transform.position, (worldPos - Camera.main.transform.position).normalized);
        return DrawPoint(ray, color, scale);
    }

    /// <summary>
    /// 使用Mash的碰撞来画画.
    /// </summary>
    public bool DrawPoint(Ray ray, Color color, Vector2 scale)
    {
        RaycastHit[] hit_info;
        bool bFilled = false;

        // RaycastAll returns every collider along the ray, so a ray crossing this mesh more than
        // once paints at each crossing.
        hit_info = Physics.RaycastAll(ray);

        for (int i = 0; i < hit_info.Length; i++)
        {
            MeshCollider meshCollider = hit_info[i].collider as MeshCollider;
            // RaycastHit.textureCoord is only filled in for non-convex MeshColliders, so other
            // colliders and convex meshes are ignored.
            if (meshCollider != null &&
                meshCollider.gameObject == gameObject &&
                meshCollider.convex == false)
            {
                if (OnDrawRendererBefore != null && OnDrawRendererBefore(this))
                    continue;
                
                bFilled = true;
                Vector2 uv = hit_info[i].textureCoord;
                // UV times texture size, with V flipped because the pixel matrix puts y = 0 at the
                // top: uv (0.25, 0.75) on 256 by 256 paints at pixel (64, 64).
                RenderToTexture(mRenderTexture, PaintBrush, new Vector2(uv.x * TextureWith, (1 - uv.y) * TextureHeigth), color, scale);
                // With 5 tiles per row, u = 0.45 gives column 2. A UV of exactly 1.0 would give
                // column 5, past the row, so it is kept in the last column (and row).
                int u = Mathf.Min((int)(uv.x / mTileLocationSize.x), mFillNumU - 1);
                int v = Mathf.Min((int)(uv.y / mTileLocationSize.y), mFillNumV - 1);
                // Row times tiles per row plus column: with 5 per row, column 2 in row 3 is tile
                // 17. The tile row uses unflipped V, which is enough for counting coverage.
                int index = v * mFillNumU + u;
                // Only the first stroke on a tile counts, so repeated strokes on one spot do not
                // raise the fill count.
                if (mFillSign[index] == false)
                {
                    mFillSign[index] = true;
                    mCurFillCount++;
                }
                // Draws the ray in the editor for one second.
                Debug.DrawLine(ray.origin, hit_info[i].point, Color.red, 1.0f);
            }
        }
        // True when at least one hit on this object was painted; false if nothing was hit or the
        // event skipped every hit.
        return bFilled;
    }
    /// <summary>
    /// 是否完成
    /// </summary>
    public bool IsFinishDraw()
    {
        Debug.Log("Draw Rate:" + ((float)mCurFillCount / (float)mFillSign.Length).ToString());
        // Fill rate is filled tiles over all tiles: 20 of 25 gives 0.8, which fails the default
        // FillRate of 1, where every tile must be hit.
        return (((float)mCurFillCount / (float)mFillSign.Length) >= FillRate);
    }
    /// <summary>
    /// 设置通过比例.
    /// </summary>
    public bool IsFinishDraw(float passingRate)
    {
        Debug.Log("Draw Rate:" + ((float)mCurFillCount / (float)mFillSign.Length).ToString());
        // Same test as IsFinishDraw() but with a threshold given by the caller instead of
        // FillRate.
        return (((float)mCurFillCount / (float)mFillSign.Length) >= passingRate);
    }

    /// <summary>
    /// 返回一个填充比率效果.
    /// </summary>
    /// <returns>The draw percentage.</returns>
    public float GetDrawPercentage()
    {
        // A fraction from 0 to 1 of tiles touched, not of pixels painted.
        return ((float)mCurFillCount / (float)mFillSign.Length);
    }
    /// <summary>
    /// 进行融合
    /// </summary>
    public void BlendToTarget()
    {
        if (mCanvasMaterial != null)
        {
            // Only sets _IsBlendToTarget on the canvas material; no method in this class sets it
            // back.
            mCanvasMaterial.SetFloat("_IsBlendToTarget", 1.0f);
        }
    }
    /// <summary>
    /// 清理所有记录
    /// </summary>
    public void Clear()
    {
        if (mRenderTexture)
        {
            ClearTexture(mRenderTexture, ClearColor);
        }
        
        //清除填充标记
        if (mFillSign != null)
        {
            for (int i = 0; i < mFillSign.Length; i++)
            {
                mFillSign[i] = false;
            }
        }
        // Reset along with the flags so GetDrawPercentage starts again from 0.
        mCurFillCount = 0;
    }

    /// <summary>
    /// Erases only the painted pixels; unlike Clear, the tile flags and fill count are kept, so
    /// coverage keeps counting.
    /// </summary>
    public void ClearDrawRender()
    {
        if (mRenderTexture)
        {
            ClearTexture(mRenderTexture, ClearColor);
        }
    }

    /// <summary>
    /// 替换目标的Texture
    /// </summary>
    /// <param name="path"></param>
    public void SetTargetTexture(string path)
    {
        if (mCanvasMaterial != null)
        {
            // Loaded by relative path; if the canvas material is unset or loading fails,
            // _TargetTex stays as it was.
            Texture texture = ResourcesManager.LoadByRelativePath(typeof( Texture) ,path) as Texture;
            if (texture)
            {
                mCanvasMaterial.SetTexture("_TargetTex", texture);
            }
        }
    }
    /// <summary>
    /// 替换Main
    /// </summary>
    /// <param name="path"></param>
    public void SetMainTexture(string path)
    {
        if (mCanvasMaterial != null)
        {
            // Same as SetTargetTexture but for _MainTex, which the save methods also use as the
            // drawn texture and to size their output.
            Texture texture = ResourcesManager.LoadByRelativePath(typeof(Texture),path) as Texture;
            if (texture)
            {
                mCanvasMaterial.SetTexture("_MainTex", texture);
            }
        }
    }
    /// <summary>
    /// 保存结果到texture
    /// </summary>
    public void SaveResultToTexture(ref Texture2D savedTexture)
    {
        // Binds all three canvas textures and sets _BeginDraw whatever mSaveTextureShader is;
        // Save2Texture instead chooses the textures through its enum.
        Material mat = GetMaterial(mSaveTextureShader);
        mat.SetTexture("_MainTex", mCanvasMaterial.GetTexture("_MainTex"));
        mat.SetTexture("_TargetTex", mCanvasMaterial.GetTexture("_TargetTex"));

        //抹除shader需要启动BeginDraw
        mat.SetTexture("_DrawTex", mCanvasMaterial.GetTexture("_DrawTex"));
        mat.SetFloat("_BeginDraw", 1.0f);

        Texture texture = mCanvasMaterial.GetTexture("_MainTex");
        RenderTexture oldActive = RenderTexture.active;
        // The temporary target is the size of _MainTex, and the result is read into savedTexture
        // at (0, 0), so savedTexture must be at least that size; CreateSaveTexture(true) makes one
        // that fits.
        RenderTexture renderTexture = new RenderTexture(texture.width, texture.height, 16, RenderTextureFormat.ARGB32);
        renderTexture.Create();

        RenderTexture.active = renderTexture;
        GL.PushMatrix();
        GL.LoadPixelMatrix(0, renderTexture.width, renderTexture.height, 0);
        Material coverDestMat = GetMaterial("LBShader/CoverDest");
        coverDestMat.color = mSaveTextureCoverDestColor;
        // Two passes into the same target: a CoverDest fill with SaveTextureCoverDestColor as the
        // background, then _MainTex drawn through the save material on top.
        Graphics.DrawTexture(new Rect(0, 0, texture.width, texture.height), mNoneTexture, coverDestMat);
        Graphics.DrawTexture(new Rect(0, 0, texture.width, texture.height), texture, mat);
        GL.PopMatrix();
        // ReadPixels copies from the active render texture, so it has to run before the previous
        // target is restored; Apply uploads the copied pixels.
        savedTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        savedTexture.Apply();
        RenderTexture.active = oldActive;

        // The temporary render texture's GPU memory is released before the object is destroyed.
        renderTexture.Release();
        Destroy(renderTexture);
        Destroy(mat);
        Destroy(coverDestMat);
    }
    /// <summary>
    /// 使用Draw纹理保存成Texture
    /// </summary>
    /// <param name="savedTexture"></param>
    /// <param name="useTexture">使用哪些Texture</param>
    public void Save2Texture(ref Texture2D savedTexture, SaveMaterialUseTexture useTexture = SaveMaterialUseTexture.TragetAndDraw)
    {
        Material mat = GetMaterial(mSaveTextureShader);
        // _MainTex is bound explicitly only for MainAndDraw and ALL, yet mainTex below is still
        // the texture drawn and sets the output size for every option.
        if (useTexture == SaveMaterialUseTexture.ALL || useTexture == SaveMaterialUseTexture.MainAndDraw)
        {
            mat.SetTexture("_MainTex", mCanvasMaterial.GetTexture("_MainTex"));
        }
            
        // A missing _TargetTex or _DrawTex on the canvas material leaves that slot of the save
        // material as it was instead of assigning null.
        if (useTexture == SaveMaterialUseTexture.TragetAndDraw || useTexture == SaveMaterialUseTexture.Traget || useTexture == SaveMaterialUseTexture.ALL)
        {
            Texture texture = mCanvasMaterial.GetTexture("_TargetTex");
            if (texture != null)
            {
                mat.SetTexture("_TargetTex", texture);
            }
        }
        if (useTexture == SaveMaterialUseTexture.Draw ||
            useTexture == SaveMaterialUseTexture.TragetAndDraw ||
            useTexture == SaveMaterialUseTexture.MainAndDraw ||
            useTexture == SaveMaterialUseTexture.ALL)
        {
            Texture texture = mCanvasMaterial.GetTexture("_DrawTex");
            if (texture != null)
            {
                mat.SetTexture("_DrawTex", texture);
            }
                
        }

        // Other save shaders get the material's own _BeginDraw value.
        if (mSaveTextureShader == mCanvasCleanEffectSaveShader)
        {
            mat.SetFloat("_BeginDraw", 1.0f);
        }

        Texture mainTex = mCanvasMaterial.GetTexture("_MainTex");
        RenderTexture oldActive = RenderTexture.active;
        RenderTexture renderTexture = new RenderTexture(mainTex.width, mainTex.height, 16, RenderTextureFormat.ARGB32);
        renderTexture.Create();

        RenderTexture.active = renderTexture;
        // Clears color to transparent without touching depth, so areas the later draws leave
        // uncovered start transparent.
        GL.Clear(false, true, Color.clear);

        GL.PushMatrix();
        GL.LoadPixelMatrix(0, renderTexture.width, renderTexture.height, 0);
        
        Material coverDestMat = GetMaterial("LBShader/CoverDest");
        coverDestMat.color = mSaveTextureCoverDestColor;
        Graphics.DrawTexture(new Rect(0, 0, mainTex.width, mainTex.height), mNoneTexture, coverDestMat);
        Graphics.DrawTexture(new Rect(0, 0, mainTex.width, mainTex.height), mainTex, mat);


        GL.PopMatrix();
        savedTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        savedTexture.Apply();
        RenderTexture.active = oldActive;

        renderTexture.Release();
        Destroy(renderTexture);
        Destroy(mat);
        Destroy(coverDestMat);
    }
    /// <summary>
    /// 获取材质
    /// </summary>
    /// <param name="shaderName"></param>
    public Material GetMaterial(string shaderName)
    {
        // The name is first looked up with Shader.Find; for each name listed below that result is
        // replaced by the shader asset loaded by relative path, while unlisted names keep the
        // Shader.Find result.
        Shader shader = Shader.Find(shaderName);
        switch (shaderName)
        {
            case "LBShader/CoverDest":
                shader = ResourcesManager.LoadByRelativePath("Shader/LBCoverDest.shader") as Shader;
                break;
            case "LBShader/Draw Color":
                shader = ResourcesManager.LoadByRelativePath("Shader/DrawColor.shader") as Shader;
                break;
            case "LBShader/Draw Texture":
                shader = ResourcesManager.LoadByRelativePath("Shader/WJDrawTexture.shader") as Shader;
                break;
            case mCanvasCleanEffectSaveShader:
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasCleanEffectSave.shader") as Shader;
                break;
            case "Custom/CanvasCleanEffect":
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasCleanEffect.shader") as Shader;
                break;
            case mCanvasDrawColorShader:
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasDrawColorEffect.shader") as Shader;
                break;
            case "Custom/CanvasDrawColorEffectInBlack":
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasDrawColorEffectInBlack.shader") as Shader;
                break;
            case "Custom/CanvasDrawColorEffectInEyelash":
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasDrawColorEffectInEyelash.shader") as Shader;
                break;
            case "Custom/CanvasDrawColorWithAlphaAddEffect":
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasDrawColorWithAlphaAddEffect.shader") as Shader;
                break;
            case "Custom/CanvasDrawColorWithAlphaAddEffectSave":
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasDrawColorWithAlphaAddEffectSave.shader") as Shader;
                break;
            case "Custom/CanvasDrawColorWithAlphaAddEffectSave1":
                shader = ResourcesManager.LoadByRelativePath("Shader/CanvasDrawColorWithAlphaAddEffectSave1.shader") as Shader;
                break;
            default:
                break;
        }

        if (null != shader)
        {
            // A new Material is created from the shader, and the clear and save methods destroy
            // the ones they get after use.
            return new Material(shader);   
        }
        else
        {
            // With no shader, a prebuilt material asset is loaded for the names listed; any other
            // name, including "LBShader/Draw Color" and the alpha-add variants, returns null.
            switch (shaderName)
            {
                case "LBShader/CoverDest":
                    return ResourcesManager.LoadByRelativePath("Material/CoverDest.mat") as Material;
                case "LBShader/Draw Texture":
                    return ResourcesManager.LoadByRelativePath("Material/DrawTexture.mat") as Material;
                case mCanvasCleanEffectSaveShader:
                    return ResourcesManager.LoadByRelativePath("Material/CanvasCleanEffectSave.mat") as Material;
                case "Custom/CanvasCleanEffect":
                    return ResourcesManager.LoadByRelativePath("Material/CanvasCleanEffect.mat") as Material;
                case mCanvasDrawColorShader:
                    return ResourcesManager.LoadByRelativePath("Material/CanvasDrawColorEffect.mat") as Material;
                case "Custom/CanvasDrawColorEffectInBlack":
                    return ResourcesManager.LoadByRelativePath("Material/CanvasDrawColorEffectInBlack.mat") as Material;
                case "Custom/CanvasDrawColorEffectInEyelash":
                    return ResourcesManager.LoadByRelativePath("Material/CanvasDrawColorEffectInEyelash.mat") as Material;
            default:
                    return null;
            }
        }
    }
    #endregion
}
