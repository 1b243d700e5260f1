// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// A CPU renderer for the few immediate calls the code makes: GL pixel matrices, GL.Clear and
// Graphics.DrawTexture into RenderTexture.active, composing a material's draw layer (_DrawTex) as
// the canvas shaders do.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        // The pixel matrix as (left, right, bottom, top); null is the default, which is GUI
        // space of the active target: (0, width, height, 0), y = 0 at the top.
        static float[] s_Matrix;
        static readonly Stack<float[]> s_Stack = new Stack<float[]>();

        static GL()
        {
            StandIn.OnReset += () => { s_Matrix = null; s_Stack.Clear(); };
        }

        public static void PushMatrix()
        {
            s_Stack.Push(s_Matrix);
        }

        public static void PopMatrix()
        {
            s_Matrix = s_Stack.Count > 0 ? s_Stack.Pop() : null;
        }

        // Pixel (left, bottom) is the target's bottom-left corner and (right, top) its top-right,
        // so LoadPixelMatrix(0, w, h, 0) puts y = 0 at the top row.
        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            s_Matrix = new[] { left, right, bottom, top };
        }

        internal static float[] Current(Texture target)
        {
            return s_Matrix ?? new float[] { 0, target.width, target.height, 0 };
        }

        // Fills the active render texture with the colour; there is no depth buffer.
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            RenderTexture rt = RenderTexture.active;
            if (!clearColor || rt == null) return;
            Graphics.Fill(rt, 0, 0, rt.width, rt.height, backgroundColor);
        }
    }

    public static class Graphics
    {
        // Draws the texture into RenderTexture.active at rect, in the coordinates of the current
        // GL pixel matrix. The rect's yMin side shows the texture's top row (v = 1), so with
        // LoadPixelMatrix(0, w, h, 0) the picture is upright. Nearest sampling, tinted by
        // material.color; alpha over, or replace when the material's shader says Blend One Zero / Off.
        // A null texture draws as white. A material's _DrawTex (the strokes) lies over the texture
        // by its alpha, sampled at the same place; under the clean effect's save shader
        // (Custom/CanvasCleanEffectSave) the strokes show _TargetTex instead of their colour, and
        // only when _BeginDraw is 1, the one switch that shader has.
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null)
        {
            RenderTexture target = RenderTexture.active;
            if (target == null || screenRect.width == 0 || screenRect.height == 0) return;
            Color32[] dst = target.Pixels;
            Color tint = mat != null ? mat.color : new Color(1, 1, 1, 1);
            bool clean = mat != null && mat.shader != null && mat.shader.name == "Custom/CanvasCleanEffectSave";
            Texture draw = mat != null && (!clean || mat.GetFloat("_BeginDraw") == 1) ? mat.GetTexture("_DrawTex") : null;
            bool replace = mat != null && mat.shader != null && mat.shader.m_Replace;
            float[] m = GL.Current(target);
            int w = target.width, h = target.height;
            for (int py = 0; py < h; py++)
            {
                float y = m[2] + (py + 0.5f) * (m[3] - m[2]) / h;
                float fy = (y - screenRect.y) / screenRect.height;
                if (fy < 0 || fy >= 1) continue;
                for (int px = 0; px < w; px++)
                {
                    float x = m[0] + (px + 0.5f) * (m[1] - m[0]) / w;
                    float fx = (x - screenRect.x) / screenRect.width;
                    if (fx < 0 || fx >= 1) continue;
                    Color32 s = Sample(texture, fx, fy);
                    float sr = s.r / 255f * tint.r, sg = s.g / 255f * tint.g, sb = s.b / 255f * tint.b, sa = s.a / 255f * tint.a;
                    if (draw != null)
                    {
                        Color32 d = Sample(draw, fx, fy), l = clean ? Sample(mat.GetTexture("_TargetTex"), fx, fy) : new Color32(d.r, d.g, d.b, 255);
                        float k = d.a / 255f;
                        sr += (l.r / 255f - sr) * k; sg += (l.g / 255f - sg) * k; sb += (l.b / 255f - sb) * k; sa += (l.a / 255f - sa) * k;
                    }
                    int i = py * w + px;
                    if (!replace)
                    {
                        Color32 d = dst[i];
                        float k = 1 - sa;
                        sr = sr * sa + d.r / 255f * k;
                        sg = sg * sa + d.g / 255f * k;
                        sb = sb * sa + d.b / 255f * k;
                        sa = sa + d.a / 255f * k;
                    }
                    dst[i] = ToColor32(sr, sg, sb, sa);
                }
            }
        }

        // The texture's pixel at (fx, fy) of the rect, nearest, fy = 0 at the top row; white for null.
        static Color32 Sample(Texture t, float fx, float fy)
        {
            if (t == null) return new Color32(255, 255, 255, 255);
            int tx = Mathf.Clamp((int)(fx * t.width), 0, t.width - 1), ty = Mathf.Clamp((int)((1 - fy) * t.height), 0, t.height - 1);
            return t.DrawPixels[ty * t.width + tx];
        }

        internal static void Fill(RenderTexture rt, int x0, int y0, int w, int h, Color c)
        {
            Color32[] dst = rt.Pixels;
            Color32 v = ToColor32(c.r, c.g, c.b, c.a);
            for (int y = Mathf.Max(0, y0); y < Mathf.Min(rt.height, y0 + h); y++)
                for (int x = Mathf.Max(0, x0); x < Mathf.Min(rt.width, x0 + w); x++)
                    dst[y * rt.width + x] = v;
        }

        static Color32 ToColor32(float r, float g, float b, float a)
        {
            return new Color32(ToByte(r), ToByte(g), ToByte(b), ToByte(a));
        }

        static byte ToByte(float f)
        {
            return (byte)Mathf.Clamp((int)(f * 255f + 0.5f), 0, 255);
        }
    }
}
