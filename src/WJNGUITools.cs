/*
 * Static helpers for NGUI scenes: finding the active UI root, converting between screen pixels and
 * NGUI units through UIRoot.pixelSizeAdjustment, measuring object positions on screen, preparing
 * watermarked screenshots, building buttons and sprites, and recursive fade, tint, depth and atlas
 * changes over a widget tree. Most size work goes through the Pixel2Ngui and Ngui2Pixel pairs,
 * which look up the root on every call. The watermark helpers hold no state of their own but read
 * and write WJUtils statics, so AppendWatermarkTemplate depends on a capture stored there
 * beforehand. Tweens are tagged with their widget so a later call can kill them.
 */
using UnityEngine;
using DG.Tweening;

public class WJNGUITools
{
	/// <summary>
	/// 获得当前激活的UIRoot节点
	/// </summary>
	public static UIRoot GetActiveUIRoot() {
		// GameObject.Find returns only active objects, so an inactive object named UI Root counts
		// as missing and callers get null.
		GameObject go = GameObject.Find("UI Root");
		if (go) {
			return go.GetComponent<UIRoot>();
		}
		return null;
	}
	/// <summary>
	/// 获得当前激活的UIRoot的GameObject
	/// </summary>
	public static GameObject GetActiveUIRootGameObject() {
		return GameObject.Find("UI Root");
	}
	/// <summary>
	/// 将像素尺寸转换为NGUI尺寸
	/// </summary>
	/// <param name="pixel">Pixel.</param>
	public static float Pixel2Ngui(float pixel) {
		// Multiplies by the root's pixelSizeAdjustment: 200 pixels with an adjustment of 0.5
		// become 100 units; with no root the value is returned unchanged.
		UIRoot root = GetActiveUIRoot();
		if (root==null) {
			Debug.Log("Pixel2Ngui: not found UIRoot.");return pixel;
		}
			return pixel*root.pixelSizeAdjustment;
	}
	public static Vector2 Pixel2Ngui(Vector2 pixel) {
		UIRoot root = GetActiveUIRoot();
		if (root==null) {
			Debug.Log("Pixel2Ngui: not found UIRoot.");return pixel;
		}
			return pixel*root.pixelSizeAdjustment;
	}
	public static Vector3 Pixel2Ngui(Vector3 pixel) {
		UIRoot root = GetActiveUIRoot();
		if (root==null) {
			Debug.Log("Pixel2Ngui: not found UIRoot.");return pixel;
		}
			return pixel*root.pixelSizeAdjustment;
	}
	/// <summary>
	/// 将NGUI尺寸转换为像素尺寸
	/// </summary>
	/// <param name="n">NGUI尺寸.</param>
	public static float Ngui2Pixel(float n) {
		// The inverse of Pixel2Ngui: 100 units with an adjustment of 0.5 become 200 pixels.
		UIRoot root = GetActiveUIRoot();
		if (root==null) {
			Debug.Log("Ngui2Pixel: not found UIRoot.");return n;
		}
		return n/root.pixelSizeAdjustment;
	}
	public static Vector2 Ngui2Pixel(Vector2 n) {
		UIRoot root = GetActiveUIRoot();
		if (root==null) {
			Debug.Log("Ngui2Pixel: not found UIRoot.");return n;
		}
		return n/root.pixelSizeAdjustment;
	}
	/// <summary>
	/// 获得与GameObject相关联的UI摄像机
	/// </summary>
	/// <returns>The camera.</returns>
	/// <param name="go">Go.</param>
	public static Camera QueryCamera(GameObject go) {
		// Objects under any UIRoot are seen through NGUI's UI camera, everything else through
		// Camera.main.
		if (NGUITools.FindInParents<UIRoot>(go.transform)!=null) {
			return UICamera.mainCamera;
		} else {
			return Camera.main;
		}
	}
	public static Vector3 QueryPositionInScreen(GameObject go) {
		Camera c = WJNGUITools.QueryCamera(go);
		// Screen pixels are converted to NGUI units and z is cleared, so QueryDistanceInScreen
		// measures a flat 2D distance in NGUI units.
		Vector3 p = WJNGUITools.Pixel2Ngui(c.WorldToScreenPoint(go.transform.position));
		p.z = 0;
		return p;
	}
	public static float QueryDistanceInScreen(GameObject start, GameObject end) {
		Vector3 p1 = WJNGUITools.QueryPositionInScreen(start);
		Vector3 p2 = WJNGUITools.QueryPositionInScreen(end);
		return (p1-p2).magnitude;
	}




	#region WaterMark
	/// <summary>
	/// These forward to WJUtils statics, so the capture that WJUtils keeps is what the watermark
	/// code reads.
	/// </summary>
	private static RenderTexture s_lastCSRender {get{return WJUtils.s_lastCSRender;}}
	private static Texture2D s_lastCSTexture {get{return WJUtils.s_lastCSTexture;}}
	private static string s_lastCSFromFileName {get{return WJUtils.s_lastCSFromFileName;}}
	private static UITexture GetWatermarkTemplateTexture(GameObject watermarkTemplate) {
		UITexture textureTemp = null;

		if (watermarkTemplate) {
			// The template must have a descendant named Texture carrying a UITexture; otherwise an
			// error is logged and null is returned.
			GameObject textureGo = WJUtils.FindGameObjectByNameInAllChildren(watermarkTemplate, "Texture");
			if (textureGo!=null) {
				textureTemp = textureGo.GetComponent<UITexture>();
				if (textureTemp==null) {
					Debug.LogError("Error Watermark Template!");
				}
			} else {
				Debug.LogError("Error Watermark Template!");
			}
		}
		return textureTemp;
	}

	//水印配置
	private static WJUtils.AppendWatermarkInfo s_watermarkInfo{get{return WJUtils.s_watermarkInfo;}}

	public static void AppendWatermarkTemplate(GameObject watermarkTemplate, WJUtils.EventAppendWatermarkOver callback, float waitTime = 0.1f, int cameraDepth = -10) {
		// Any earlier template is hidden and forgotten first, so only one watermark template is
		// shown at a time.
		if (s_watermarkInfo.CurWatermarkTemp!=null) {
			s_watermarkInfo.CurWatermarkTemp.SetActive(false);
		}
		s_watermarkInfo.CurWatermarkTemp = null;

		// Without a stored capture the shared info is cleared and the method returns without
		// calling the callback.
		if (s_lastCSRender==null || s_lastCSTexture==null) {
			Debug.LogError("Please use CaptureScreen before call me!");
			s_watermarkInfo.WaitTime = 0f;
			s_watermarkInfo.NeedAppendWatermark = false;
			s_watermarkInfo.OnAppendWatermarkOver = null;
			return;
		}

		s_watermarkInfo.OnAppendWatermarkOver = callback;
		s_watermarkInfo.CurWatermarkTemp = watermarkTemplate;
		s_watermarkInfo.WaitTime = waitTime;
		s_watermarkInfo.NeedAppendWatermark = true;
		//将UI摄像机设置得比较低，以免把水印拍进图片
		s_watermarkInfo.UICameraDepth = UICamera.mainCamera.depth;
		UICamera.mainCamera.depth = cameraDepth;

		UITexture tex = GetWatermarkTemplateTexture(s_watermarkInfo.CurWatermarkTemp);
		//填充性替换主纹理
		tex.mainTexture = s_lastCSTexture;
		// The template texture is sized to the capture in NGUI units: a 1080-pixel-wide capture
		// with an adjustment of 0.5 becomes 540 wide.
		tex.width = (int)WJNGUITools.Pixel2Ngui(s_lastCSTexture.width);
		tex.height = (int)WJNGUITools.Pixel2Ngui(s_lastCSTexture.height);
		s_watermarkInfo.CurWatermarkTemp.SetActive(true);
	}
	#endregion WaterMark

	#region 3D Watermark
	//带3D水印的屏幕截屏（3D模型添加水印）
	public static Texture2D CaptureScreenWithWaterMark3D(string texResPath, bool isTransparent = false, int cullingMask = -1) 
	{
		// Loads the texture, puts a WaterMark3D prefab instance under the main camera carrying it,
		// captures the screen through WJUtils.CaptureScreen, then unloads the texture and destroys
		// the instance and its material.
		Camera mainCamera = null;
		GameObject waterMark = null;

		mainCamera = Camera.main;
		Texture2D tex = Resources.Load<Texture2D>(texResPath);
		waterMark = WJUtils.InstantiatePrefab("Prefabs/WaterMark3D", mainCamera.gameObject);
		waterMark.GetComponent<MeshRenderer>().material.mainTexture = tex;

		var zoffset = mainCamera.nearClipPlane + 0.01f; //相机近割面前0.01米
		//设置水印的位置，使其在摄像机镜头的右下角，正好贴在右边和下边上
		var logominsize = mainCamera.transform.worldToLocalMatrix.MultiplyPoint(mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f + WJNGUITools.Ngui2Pixel(1f), Screen.height*0.5f, zoffset))).x;
		// logominsize is the camera-local x of a point Ngui2Pixel(1) pixels right of screen centre
		// at that depth, the world size of one NGUI unit there, so the scale is the texture size
		// in NGUI units times that factor.
		waterMark.transform.localScale = new Vector3(tex.width * logominsize, tex.height * logominsize, 1f);
		waterMark.transform.position = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width-(WJNGUITools.Ngui2Pixel(tex.width))*0.5f, WJNGUITools.Ngui2Pixel(tex.height)*0.5f, zoffset));
		
		Texture2D t2d = WJUtils.CaptureScreen(isTransparent, cullingMask);

		Resources.UnloadAsset(tex);
		GameObject.Destroy(waterMark);
		GameObject.Destroy(waterMark.GetComponent<MeshRenderer>().material);

		return t2d;
	}
	#endregion 3D Watermark

	#region NGUI
	/// <summary>
	/// 添加UIButton
	/// </summary>
	/// <param name="parent">Parent的GameObject</param>
	/// <param name="atlas">图集</param>
	/// <param name="spriteName">UISprite名字</param>
	/// <param name="depth">UISprite的深度</param>
	/// <param name="onClickTarget">点击事件的目标脚本</param>
	/// <param name="onClickMethod">点击事件的方法名称</param>
	public static GameObject AddButton(GameObject parent, UIAtlas atlas, string spriteName, 
		int depth = 0, MonoBehaviour onClickTarget = null, string onClickMethod=null)
	{
		// The object stays inactive while the UIButton, sprite and collider are added and is
		// activated once they are all in place.
		GameObject obj = NGUITools.AddChild(parent);
		obj.SetActive(false);
		obj.name = spriteName;
		UIButton btn = obj.AddComponent<UIButton>();
		UISprite sprite = AddSprite(obj,atlas,spriteName,depth);
		UISpriteData fSprite = sprite.GetAtlasSprite();
		btn.tweenTarget = sprite.gameObject;
		BoxCollider collider = obj.AddComponent<BoxCollider>();
		// The collider takes its width and height from the atlas sprite data, with zero depth.
		collider.size = new Vector3(fSprite.width,fSprite.height,0);
		obj.SetActive(true);

		// The click handler is attached only when a target is given, and is found on it by the
		// onClickMethod name.
		if (onClickTarget != null) {
			btn.onClick.Add (new EventDelegate(onClickTarget,onClickMethod));
		}

		return obj;
	}

	/// <summary>
	/// 添加UISprite
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="go">父GameObejct</param>
	/// <param name="atlas">The 图集.</param>
	/// <param name="spriteName">UISprite名字</param>
	/// <param name="depth">UISprite的深度</param>
	public static UISprite AddSprite(GameObject go, Object atlas, string spriteName, int depth = 0)
	{
		var fAtlas = atlas as UIAtlas;
		if (fAtlas == null) return null;
		//添加UISprite
		UISprite fSprite = NGUITools.AddSprite(go, fAtlas, spriteName, int.MaxValue);
		fSprite.depth = depth;
		fSprite.name = spriteName;
		fSprite.MakePixelPerfect();
		return fSprite;
	}

	/// <summary>
	/// Clone一个UISprite到指定GameObejct上
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="fromSprite">From sprite.</param>
	/// <param name="toParent">To parent.</param>
	/// <param name="depth">Depth.</param>
	public static UISprite CloneSprite(UISprite fromSprite, GameObject toParent, int depth = 0) {
		// Only the atlas, sprite name, width and height are taken from fromSprite.
		UISprite sprite = NGUITools.AddSprite(toParent, fromSprite.atlas, fromSprite.spriteName, int.MaxValue);
		sprite.depth = depth;
		sprite.name = fromSprite.name + "(Clone)";
		sprite.width = fromSprite.width;
		sprite.height = fromSprite.height;
		return sprite;
	}

	/// <summary>
	/// 使当前GameObejct及其所有子元素淡出然后隐藏
	/// </summary>
	/// <param name="time">时间.</param>
	/// <param name="stopAllAction">是否先Kill之前的动画.</param>
	private static bool FadeOutChildren(GameObject go, float time, bool stopAllAction, bool inactive, GameObject inActiveGo){
		//不激活的直接跳过
		if (!go.activeSelf) return inactive;
		//需要淡化
		UIWidget widget = go.GetComponent<UIWidget>();
		// The tween keeps the colour and drives alpha to 0, and SetId(widget) lets
		// DOTween.Kill(widget) in later fade or tint calls stop it.
		if (widget != null) {
			if (stopAllAction) {
				DG.Tweening.DOTween.Kill(widget); 
			}
			Color tempColor = widget.color;
			tempColor.a = 0;
			DG.Tweening.Tween tw = DG.Tweening.DOTween.To(()=> widget.color , (everyValue)=>{widget.color=everyValue;}, tempColor, time);
			tw.SetId(widget);
			if (inactive) {
				// Only the first widget's tween deactivates the root. Each call returns whether
				// the callback is still unattached, so inactive is cleared once a widget in the
				// subtree took it and at most one completion callback ever hides the object.
				tw.OnComplete(()=>{
					inActiveGo.SetActive(false);
				});inactive=false;
			}
		}
		// Inactive subtrees are skipped, and if no active widget exists at all, inactive stays
		// true, no callback is attached and the object is never deactivated.
		Transform trans = go.transform;
		for (int i=0;i<trans.childCount;i++)
		{
			inactive=FadeOutChildren(trans.GetChild(i).gameObject, time, stopAllAction,inactive, inActiveGo);
		}
		return inactive;
	}
	public static void FadeOutChildren(GameObject go, float time, bool stopAllAction = true, bool inactive = true){
		// The root is passed as the object to deactivate, so the first faded widget anywhere below
		// hides the whole tree when its tween ends.
		FadeOutChildren(go, time, stopAllAction, inactive, go);
	}

	/// <summary>
	/// 使当前GameObejct及其所有子元素由透明度0淡入到透明度1
	/// </summary>
	/// <param name="time">时间.</param>
	/// <param name="stopAllAction">是否先Kill之前的动画.</param>
	/// <param name="active">如果当前GameObejct是未激活的，是否启动.</param>
	public static void FadeInChildren(GameObject go, float time, bool stopAllAction = true, bool active = true){
		// Only the root is activated; children are called with active false, so inactive children
		// stay hidden and are skipped.
		if (active) go.SetActive(true);
		//不激活的直接跳过
		if (!go.activeSelf) return;
		//需要淡入
		UIWidget widget;
		widget = go.GetComponent<UIWidget>();
		if (widget != null)
		{
			if (stopAllAction) {
				DG.Tweening.DOTween.Kill(widget); 
			}
			// Alpha is forced to 0 before tweening to 1, so every active widget ends fully opaque
			// whatever alpha it had; a widget at 0.5 drops to 0 and then rises to 1.
			Color tempColor = widget.color;
			tempColor.a = 0;
			widget.color = tempColor;
			tempColor.a = 1;
			DG.Tweening.Tween tw = DG.Tweening.DOTween.To(()=> widget.color , (everyValue)=>{widget.color=everyValue;}, tempColor, time);
			tw.SetId(widget);
		}
		Transform trans = go.transform;
		for (int i=0;i<trans.childCount;i++)
		{
			FadeInChildren(trans.GetChild(i).gameObject, time, stopAllAction,false);
		}
		
	}
	/// <summary>
	/// 使当前GameObejct及其所有子元素渐变为某颜色
	/// </summary>
	/// <param name="color">目标颜色.</param>
	/// <param name="time">时间.</param>
	public static void TintToChildren(GameObject go, Color color, float time){
		//需要改变颜色
		UIWidget widget;
		widget = go.GetComponent<UIWidget>();
		if (widget != null)
		{
			// Unlike the fades this visits inactive objects too, and the target colour's alpha is
			// applied as well.
			DG.Tweening.DOTween.Kill(widget); //停止控件彩动画
			DG.Tweening.Tween tw = DG.Tweening.DOTween.To(()=> widget.color , (everyValue)=>{widget.color=everyValue;}, color, time);
			tw.SetId(widget);
		}
		Transform trans = go.transform;
		for (int i=0;i<trans.childCount;i++)
		{
			TintToChildren(trans.GetChild(i).gameObject, color, time);
		}
	}

	/// <summary>
	/// 设置当前GameObejct及其所有子元素的深度
	/// </summary>
	/// <param name="go">GameObejct.</param>
	/// <param name="offset">深度的偏移值.</param>
	public static void SetChildrenZOrder(GameObject go, int offset) {
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null) {
			// Depth 3 with offset 10 becomes 13; inactive objects are changed too.
			widget.depth = widget.depth + offset;
		}
		int childCount = go.transform.childCount;
		for (int i=0; i<childCount; i++ ){
			SetChildrenZOrder(go.transform.GetChild(i).gameObject, offset);
		}
	}

	/// <summary>
	/// 让ScrollView滑入可视区域，scrollView.movement 必须为Horizontal或Vertical
	/// </summary>
	/// <param name="scrollView">Scroll view.</param>
	/// <param name="strength">动画的Strength.</param>
	/// <param name="delay">相对动画延后的时间，比如说当前ScrollView需要等待另一个动画完成后才开始滑入，就可设>置此参数.</param>
	public static void ScrollViewAutoScroll(UIScrollView scrollView, float strength = 5, float delay = 0){
		// ResetPosition settles the view at its rest position, which is stored as the spring
		// target.
		scrollView.ResetPosition ();
		Vector3 posStart = scrollView.transform.localPosition;
		if (scrollView.movement == UIScrollView.Movement.Vertical) {
			// The content is pushed one full bounds size away, up for vertical and left for
			// horizontal, then clamped by RestrictWithinBounds before springing back.
			scrollView.MoveRelative (new Vector3(0, scrollView.bounds.size.y, 0));
		} else if (scrollView.movement == UIScrollView.Movement.Horizontal) {
			scrollView.MoveRelative (new Vector3(-scrollView.bounds.size.x, 0, 0));
		} else {
			// Other movement types return here after ResetPosition, with no animation.
			return;
		}
		scrollView.RestrictWithinBounds (true);
		if (delay > 0.001) {
			// A scale tween to the current scale works as a timer; DOKill first cancels tweens
			// already on this transform, including an earlier pending delay.
			scrollView.transform.DOKill();
			scrollView.transform.DOScale(scrollView.transform.localScale, delay).OnComplete (delegate() {
				SpringPanel.Begin (scrollView.gameObject, posStart, strength);
			});
		} else {
			SpringPanel.Begin (scrollView.gameObject, posStart, strength);
		}
	}

	/// <summary>
	/// 将一个ScrollView从可视区域内移动出去，scrollView.movement 必须为Horizontal或Vertical
	/// </summary>
	/// <param name="scrollView">Scroll view.</param>
	/// <param name="boundSizePercent">bound大小百分比  boundSizePercent＝1时 正好移动一个bound的距离.</param>
	/// <param name="strength">动画的Strength.</param>
	public static void MoveScrollView(UIScrollView scrollView, float boundSizePercent = 1f, float strength = 5f){
		scrollView.ResetPosition ();
		Vector3 posEnd = scrollView.transform.localPosition;
		float s;
		if (scrollView.movement == UIScrollView.Movement.Vertical) {
			// s is how far the content overflows the panel; with bounds 1000 and panel 600, s =
			// 400, and a percent of 0.2 moves min(400, 200) = 200 up.
			s = scrollView.bounds.size.y - scrollView.panel.height;
			if (s > 0f) {
				posEnd.y += Mathf.Min(s, scrollView.bounds.size.y * boundSizePercent);
			}

		} else if (scrollView.movement == UIScrollView.Movement.Horizontal) {
			s = scrollView.bounds.size.x - scrollView.panel.width;
			if (s > 0f) {
				// Horizontal moves go left, so the same limits are negated: Max(-400, -200) =
				// -200.
				posEnd.x += Mathf.Max (-s, -scrollView.bounds.size.x * boundSizePercent);
			}
		} else {
			return;
		}
		// Content no bigger than the panel leaves posEnd at the rest position, so the spring only
		// settles the view there.
		SpringPanel.Begin (scrollView.gameObject, posEnd, strength);
		
	}

	/// <summary>
	/// 动态替换挂在子GameObject下的UISprite，将UISprite的图集改为新图集，如果新图集里面没有对应的SpriteName，则不进行改变
	/// </summary>
	/// <param name="go">父GameObject，如果是null则不进行操作</param>
	/// <param name="atlas">DownLoad图集.</param>
	public static void ChangeChildrenUISpriteAtlas(GameObject go, UIAtlas atlas){
		if (!go) return;
		UISprite spriteTmp = go.GetComponent<UISprite> ();
		// A sprite is moved to the new atlas only when that atlas contains its sprite name; atlas
		// must be non-null whenever a sprite is met.
		if (spriteTmp && atlas.GetSprite (spriteTmp.spriteName) != null) {
			spriteTmp.atlas = atlas;
		}
		Transform trans = go.transform;
		int childCount = trans.childCount;
		// Inactive children are visited as well.
		for(int i=0; i<childCount; i++){
			ChangeChildrenUISpriteAtlas(trans.GetChild(i).gameObject, atlas);
		}
	}
	#endregion NGUI

}
