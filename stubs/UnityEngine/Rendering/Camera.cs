// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// A camera with Unity's projection maths (perspective and orthographic) from its transform and
// the screen or its target size. Render draws no geometry: it only clears its target.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float nearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        // Enabled cameras on active objects of the scene, in hierarchy order.
        static List<Camera> Live()
        {
            return Engine.Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Camera>()).Where(c => c.enabled).ToList();
        }

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                List<Camera> live = Live();
                return live.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? live.FirstOrDefault();
            }
        }

        public static Camera[] allCameras
        {
            get { return Live().OrderBy(c => c.depth).ToArray(); }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        // Half extents of the view at camera-space depth z; the aspect is pixelRect's.
        Vector2 HalfSize(float z)
        {
            Rect p = pixelRect;
            float halfH = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Vector2(halfH * (p.height > 0 ? p.width / p.height : 1f), halfH);
        }

        // Screen pixels (y from the bottom); z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(local.z);
            Rect p = pixelRect;
            float vx = 0.5f + 0.5f * local.x / half.x;
            float vy = 0.5f + 0.5f * local.y / half.y;
            return new Vector3(p.x + vx * p.width, p.y + vy * p.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            Vector2 half = HalfSize(position.z);
            float vx = (position.x - p.x) / p.width;
            float vy = (position.y - p.y) / p.height;
            Vector3 local = new Vector3((vx - 0.5f) * 2f * half.x, (vy - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        // No geometry is drawn; a SolidColor camera clears its viewport of targetTexture.
        public void Render()
        {
            if (targetTexture == null || clearFlags != CameraClearFlags.SolidColor) return;
            Rect p = pixelRect;
            Graphics.Fill(targetTexture, (int)p.x, (int)p.y, (int)p.width, (int)p.height, backgroundColor);
        }
    }
}
