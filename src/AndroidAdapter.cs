/*
 * Narrows camera viewports to a centred band with black side bars when the screen is wider than a
 * set shape, using two separate rules. SetCameraRect and IsFullScreen share a 16:9 aspect test,
 * while ResetMainCameraRect and Awake share GetScreenWidthFit and apply the same centred rect, one
 * to Camera.main and one to the first camera under this object.
 */
using UnityEngine;

public class AndroidAdapter : MonoBehaviour {

    public static void SetCameraRect()
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;
	    float designRatio =  16f / 9f;
        
        if (screenRatio > designRatio)
        {
            // 左右黑边
			int viewWidth = (int)(designRatio*  Screen.height);
			// For a 2400x1080 screen: viewWidth = (int)(1.7778 * 1080) = 1920, normalizedWidth =
			// 0.8 and normalizedX = 0.1, a centred band with black bars on both sides.
			float normalizedWidth = (float)viewWidth / (float)Screen.width;
			float normalizedX = (1-normalizedWidth)/2;
			Camera[] cams = Camera.allCameras;
			foreach (var cam in cams) {
				// CameraBg keeps its full-screen rect and is only cleared to black, so it fills
				// the bars; ScreenShot and CameraLoading are left untouched.
				if (cam.name == "CameraBg") {
					cam.clearFlags = CameraClearFlags.SolidColor;
					cam.backgroundColor = Color.black;
				}else if (cam.name == "ScreenShot" || cam.name == "CameraLoading") {
					continue;
				}else{
					Rect temp = cam.rect;
					temp.width = normalizedWidth;
					temp.x = normalizedX;
					cam.rect = temp;
					cam.clearFlags = CameraClearFlags.SolidColor;
					cam.backgroundColor = Color.black;
				}
			}
        }
    }
    
    public static bool IsFullScreen()
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;
	    float designRatio =  16f / 9f;        
        return screenRatio > designRatio;
    }

    public static float GetScreenWidthFit()
    {
        float screenHeight = (float)Screen.height;
        float screenWidth = (float)Screen.width;
        // This is the width the screen would have at height 768, divided by 1363; 2400x1080 gives
        // 1706.7 / 1363 ≈ 1.252, so the camera gets width ≈ 0.799 at x ≈ 0.10.
        float IPADAppViewWidth = screenWidth * 768 / screenHeight;
        return IPADAppViewWidth / 1363;
    }
    
    public static void ResetMainCameraRect()
    {
        float screenScale = GetScreenWidthFit();
		if (screenScale > 1){
			float cameraX = (1 - 1 / screenScale) / 2;
			Camera.main.rect = new Rect(cameraX ,0, 1 / screenScale, 1);
		}
    }

	void Awake () {
		Camera cam = GetComponentInChildren<Camera> ();
		if (cam) {
			cam.backgroundColor = Color.black;
			float screenScale = GetScreenWidthFit ();
			if (screenScale > 1) {
				float cameraX = (1 - 1 / screenScale) / 2;
				cam.rect = new Rect (cameraX, 0, 1 / screenScale, 1);
			}
		}
	}
}
