// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Shaders are names (plus whether they blend or replace); materials hold named properties;
// renderers hold materials with Unity's instancing rules.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Registry = new Dictionary<string, Shader>();
        // True when the source says "Blend One Zero" or "Blend Off": drawing replaces the target
        // instead of blending alpha over it.
        internal bool m_Replace;

        static Shader()
        {
            StandIn.OnReset += () => s_Registry.Clear();
        }

        public static Shader Find(string name)
        {
            Shader s;
            return name != null && s_Registry.TryGetValue(name, out s) && s != null ? s : null;
        }

        internal static Shader CreateNamed(string name)
        {
            Shader s = Find(name);
            if (s == null)
            {
                s = new Shader();
                s.name = name;
                s_Registry[name] = s;
            }
            return s;
        }

        // Reads the `Shader "Name"` line of a .shader file and its Blend mode; null without a name.
        internal static Shader FromSource(string text)
        {
            Match m = Regex.Match(text ?? "", "Shader\\s+\"([^\"]+)\"");
            if (!m.Success) return null;
            Shader s = CreateNamed(m.Groups[1].Value);
            s.m_Replace = Regex.IsMatch(text, "^\\s*Blend\\s+(Off|One\\s+Zero)\\b", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        // The renderer whose material/materials getter made this instance (Unity's instancing).
        internal Renderer m_Owner;

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            m_Owner = null;
            m_Textures = new Dictionary<string, Texture>(m_Textures);
            m_Floats = new Dictionary<string, float>(m_Floats);
            m_Colors = new Dictionary<string, Color>(m_Colors);
        }

        // "_Color"; white until set.
        public Color color
        {
            get
            {
                Color c;
                return m_Colors.TryGetValue("_Color", out c) ? c : new Color(1, 1, 1, 1);
            }
            set { m_Colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's Material.GetFloat is public.
        /// </summary>
        internal float GetFloat(string name)
        {
            float f;
            return m_Floats.TryGetValue(name, out f) ? f : 0;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                var mats = (Material[])m_Materials.Clone();
                if (mats.Length == 0) mats = new Material[1];
                mats[0] = value;
                m_Materials = mats;
            }
        }

        public Material[] sharedMaterials => (Material[])m_Materials.Clone();

        // The first material, made this renderer's own copy on first access (Unity's instancing).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                var mats = (Material[])m_Materials.Clone();
                mats[0] = Own(mats[0]);
                m_Materials = mats;
                return mats[0];
            }
        }

        Material Own(Material m)
        {
            if (ReferenceEquals(m.m_Owner, this)) return m;
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.m_Owner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
