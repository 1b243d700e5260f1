// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Textures keep Color32 pixels in memory, row 0 at the bottom as in Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public TextureWrapMode wrapMode { get; set; }

        // The pixels drawing reads (the "GPU" copy).
        internal virtual Color32[] DrawPixels { get { return null; } }
    }

    public class Texture2D : Texture
    {
        // The CPU copy (Get/SetPixels32, ReadPixels, EncodeToPNG) and the uploaded copy that
        // drawing samples; Apply copies the first into the second, as in Unity.
        internal Color32[] m_Pixels;
        internal Color32[] m_Uploaded;
        static Texture2D s_White;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored here: pixels are always kept as Color32 with no
        /// mipmaps, whereas Unity stores the texture in the given format and builds a mip chain
        /// when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            SetSize(width, height);
        }

        internal void SetSize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            m_Uploaded = new Color32[width * height];
        }

        internal override Color32[] DrawPixels { get { return m_Uploaded; } }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    s_White.name = "UnityWhite";
                    s_White.hideFlags = HideFlags.HideAndDontSave;
                    for (int i = 0; i < s_White.m_Pixels.Length; i++)
                        s_White.m_Pixels[i] = new Color32(255, 255, 255, 255);
                    s_White.Apply();
                }
                return s_White;
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        public void Apply()
        {
            Array.Copy(m_Pixels, m_Uploaded, m_Pixels.Length);
        }

        // Copies a region of RenderTexture.active (y from the bottom) to (destX, destY) of the CPU copy.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture src = RenderTexture.active;
            // In Unity a null RenderTexture.active makes ReadPixels read from the screen; this
            // stub has no screen, so it logs an error and leaves the texture as it was.
            if (src == null)
            {
                Debug.LogError("ReadPixels: no active RenderTexture (the stand-in has no screen buffer)");
                return;
            }
            Color32[] from = src.Pixels;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int fy = sy + y, ty = destY + y;
                // Source or destination rows and columns that fall outside either texture are
                // skipped silently, whereas Unity reports a read out of bounds.
                if (fy < 0 || fy >= src.height || ty < 0 || ty >= m_Height) continue;
                for (int x = 0; x < w; x++)
                {
                    int fx = sx + x, tx = destX + x;
                    if (fx < 0 || fx >= src.width || tx < 0 || tx >= m_Width) continue;
                    m_Pixels[ty * m_Width + tx] = from[fy * src.width + fx];
                }
            }
        }
    }

    public static class ImageConversion
    {
        // Decodes PNG/JPG with StbImageSharp, resizes the texture to the image and uploads it; false
        // (texture unchanged) on bad data. The CPU copy is always kept (markNonReadable is not modelled).
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.SetSize(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
            {
                int srcRow = (img.Height - 1 - y) * img.Width * 4;
                for (int x = 0; x < img.Width; x++)
                {
                    int i = srcRow + x * 4;
                    tex.m_Pixels[y * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            }
            tex.Apply();
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex.m_Pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        Color32[] m_Buffer;

        static RenderTexture()
        {
            StandIn.OnReset += () => s_Active = null;
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        /// <summary>
        /// depth and format are ignored: the buffer is always Color32 with no depth buffer, whereas
        /// Unity allocates the requested depth bits and pixel format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active
        {
            get { return s_Active; }
            set { s_Active = value; }
        }

        public bool Create()
        {
            if (m_Buffer == null) m_Buffer = new Color32[m_Width * m_Height];
            return true;
        }

        public void Release()
        {
            m_Buffer = null;
        }

        // As in Unity, a render texture that is used before Create is created on first use.
        internal Color32[] Pixels
        {
            get
            {
                Create();
                return m_Buffer;
            }
        }

        internal override Color32[] DrawPixels { get { return Pixels; } }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // In pixels from the rect's bottom-left corner, as Unity's Sprite.pivot.
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }

        // pivot is normalized (0..1 of the rect), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f,
            uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            // pixelsPerUnit, extrude and meshType are ignored and no mesh is built, whereas Unity
            // uses pixelsPerUnit for the sprite's size in world units and meshType for its
            // geometry.
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.border = border;
            return s;
        }
    }
}
