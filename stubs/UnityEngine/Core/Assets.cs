// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Assets read from disk: Resources, AssetDatabase, TextAsset, ScriptableObject, the JSON prefab form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text => Encoding.UTF8.GetString(m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    /// <summary>Looks in every &lt;dataPath&gt;/**/Resources folder for &lt;path&gt;.&lt;any extension&gt;.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)AssetFiles.LoadResource(path, typeof(T));

        /// <summary>The next load of the asset's file reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload) => AssetFiles.Forget(assetToUnload);

        /// <summary>Assets no longer referenced are let go (the cache holds them weakly).</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            // The collection runs before returning, so the operation is already done, whereas
            // Unity's UnloadUnusedAssets completes asynchronously over later frames.
            return new AsyncOperation { isDone = true };
        }
    }

    /// <summary>Reads and decodes asset files; a file loaded twice gives the same object while it lives and is unchanged.</summary>
    internal static class AssetFiles
    {
        static readonly Dictionary<string, List<WeakReference<Object>>> s_loaded = new Dictionary<string, List<WeakReference<Object>>>();
        static readonly Dictionary<string, DateTime> s_written = new Dictionary<string, DateTime>();
        static readonly Dictionary<(string, Type), string> s_found = new Dictionary<(string, Type), string>();
        static string s_dirsRoot;
        static string[] s_resourceDirs;

        internal static void Reset()
        {
            // Loaded assets go with the engine, so caches holding them load the files again.
            foreach (List<WeakReference<Object>> refs in s_loaded.Values)
                foreach (WeakReference<Object> w in refs)
                    if (w.TryGetTarget(out Object o)) o.m_destroyed = true;
            s_loaded.Clear();
            s_written.Clear();
            s_found.Clear();
            s_resourceDirs = null;
        }

        internal static void Forget(Object asset)
        {
            foreach (List<WeakReference<Object>> refs in s_loaded.Values)
                refs.RemoveAll(w => !w.TryGetTarget(out Object o) || ReferenceEquals(o, asset));
        }

        /// <summary>The asset in the file as the asked type; null when missing or of another type.</summary>
        public static Object LoadFile(string fullPath, Type type)
        {
            string path = Resolve(fullPath, false);
            if (path == null) return null;
            // A file written since it was read is read again, as the editor reimports it.
            DateTime written = File.GetLastWriteTimeUtc(path);
            if (s_written.TryGetValue(path, out DateTime read) && read != written) s_loaded.Remove(path);
            s_written[path] = written;
            if (s_loaded.TryGetValue(path, out List<WeakReference<Object>> refs))
                foreach (WeakReference<Object> w in refs)
                    if (w.TryGetTarget(out Object o) && o != null && type.IsInstanceOfType(o)) return o;
            Object asset = Decode(path, File.ReadAllBytes(path), type);
            if (asset != null)
            {
                if (refs == null) s_loaded[path] = refs = new List<WeakReference<Object>>();
                refs.Add(new WeakReference<Object>(asset));
            }
            return asset;
        }

        /// <summary>"Assets/..." paths under dataPath (case as the project has it).</summary>
        internal static Object LoadProjectFile(string assetPath, Type type)
        {
            if (string.IsNullOrEmpty(assetPath)) return null;
            string p = assetPath.Replace('\\', '/');
            if (!p.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) return null;
            return LoadFile(Path.Combine(StandIn.DataPath, p.Substring(7)), type);
        }

        internal static Object LoadResource(string path, Type type)
        {
            if (s_found.TryGetValue((path, type), out string known) && File.Exists(known)) return LoadFile(known, type);
            string dataPath = StandIn.DataPath;
            if (s_resourceDirs == null || s_dirsRoot != dataPath) ScanResources(dataPath);
            Object asset = FindResource(path, type);
            if (asset == null && ScanResources(dataPath)) asset = FindResource(path, type);
            return asset;
        }

        // Lists the Resources folders; true when the list changed.
        static bool ScanResources(string dataPath)
        {
            string[] old = s_resourceDirs;
            s_dirsRoot = dataPath;
            s_resourceDirs = Directory.Exists(dataPath)
                ? Directory.GetDirectories(dataPath, "Resources", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal).ToArray()
                : Array.Empty<string>();
            return old == null || !old.SequenceEqual(s_resourceDirs);
        }

        static Object FindResource(string path, Type type)
        {
            foreach (string dir in s_resourceDirs)
            {
                string wanted = Path.Combine(dir, path);
                string folder = Resolve(Path.GetDirectoryName(wanted), true);
                if (folder == null) continue;
                string name = Path.GetFileName(wanted);
                foreach (string f in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta") || !string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                        continue;
                    Object asset = LoadFile(f, type);
                    if (asset == null) continue;
                    s_found[(path, type)] = f;
                    return asset;
                }
            }
            return null;
        }

        // The existing file (or folder) at path, its names matched ignoring case when not exact.
        static string Resolve(string path, bool folder)
        {
            if (folder ? Directory.Exists(path) : File.Exists(path)) return path;
            string full = Path.GetFullPath(path);
            string cur = Path.GetPathRoot(full);
            foreach (string part in full.Substring(cur.Length).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(cur, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                {
                    if (!Directory.Exists(cur)) return null;
                    next = Directory.EnumerateFileSystemEntries(cur)
                        .FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                    if (next == null) return null;
                }
                cur = next;
            }
            return (folder ? Directory.Exists(cur) : File.Exists(cur)) ? cur : null;
        }

        static string Text(byte[] bytes) => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        /// <summary>
        /// Decodes a file's bytes by its extension and the asked type; null when the result is not
        /// of the asked type. The asset is named after the file without its last extension.
        /// </summary>
        public static Object Decode(string path, byte[] bytes, Type type)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(path);
            Object asset;
            switch (ext)
            {
                case ".txt": case ".bytes": case ".json": case ".xml": case ".csv":
                    asset = new TextAsset(bytes);
                    break;
                case ".png": case ".jpg": case ".jpeg":
                    var tex = new Texture2D(2, 2);
                    ImageConversion.LoadImage(tex, bytes);
                    tex.name = name;
                    // Any image file loads as a Sprite that covers the whole texture with a
                    // centred pivot, whereas in Unity a Sprite loads only from a texture imported
                    // as a sprite.
                    asset = type == typeof(Sprite)
                        ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f))
                        : tex;
                    break;
                case ".asset":
                    if (type.IsAbstract || type == typeof(ScriptableObject) || !typeof(ScriptableObject).IsAssignableFrom(type))
                        return null;
                    asset = ScriptableObject.CreateInstance(type);
                    // The .asset file is read as JSON onto a new instance, whereas Unity stores
                    // these assets as YAML.
                    JsonUtility.FromJsonOverwrite(Text(bytes), asset);
                    break;
                case ".prefab":
                    asset = Prefab.Load(Text(bytes), name);
                    break;
                case ".mat":
                    // A material file here is a small JSON object with only a shader name and an
                    // optional color, unlike Unity's YAML .mat files, which also hold textures and
                    // other properties.
                    JObject mat = JObject.Parse(Text(bytes));
                    string shader = (string)mat["shader"] ?? "";
                    var material = new Material(Shader.Find(shader) ?? Shader.CreateNamed(shader));
                    if (mat["color"] is JObject color) material.color = color.ToObject<Color>(UnityJson.Serializer(null));
                    asset = material;
                    break;
                case ".shader":
                    asset = Shader.FromSource(Text(bytes));
                    break;
                case ".wav": case ".ogg": case ".mp3":
                    // The sound data is never decoded: the clip carries only the file's name,
                    // while Unity imports the audio itself.
                    asset = new AudioClip(name);
                    break;
                default:
                    return null;
            }
            if (!(asset is Shader) && !(asset is GameObject)) asset.name = name;
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    /// <summary>Newtonsoft settings with Unity's serialization rules.</summary>
    internal static class UnityJson
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        // A reference to an engine object: written as Unity writes it; read from a string, the path of an
        // object in the prefab or an asset file's "Assets/..." path.
        sealed class ObjectReference : JsonConverter
        {
            readonly GameObject m_root;

            internal ObjectReference(GameObject root) { m_root = root; }

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type != JTokenType.String || m_root == null) return null;
                string path = (string)token;
                if (path.StartsWith("Assets/")) return AssetFiles.LoadProjectFile(path, objectType);
                Transform t = path.Length == 0 ? m_root.transform : m_root.transform.Find(path);
                if (t == null)
                {
                    Debug.LogError("Prefab " + m_root.name + ": no object at '" + path + "'");
                    return null;
                }
                return objectType.IsAssignableFrom(typeof(GameObject)) ? t.gameObject : (object)t.GetComponent(objectType);
            }
        }

        static readonly Resolver s_resolver = new Resolver();

        /// <summary>Public and [SerializeField] instance fields, not [NonSerialized], base class first.</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))));
            return list;
        }

        /// <summary>root: the prefab whose paths reference fields take, or null.</summary>
        internal static JsonSerializer Serializer(GameObject root) => new JsonSerializer
        {
            ContractResolver = s_resolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ObjectReference(root) }
        };
    }

    /// <summary>
    /// The JSON prefab form: {"name","active","components":[{"type","fields"}],"children":[...]},
    /// loaded as an inert asset GameObject.
    /// </summary>
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static GameObject Load(string json, string fileName)
        {
            var pending = new List<(Component, JObject)>();
            JObject data = JObject.Parse(json);
            GameObject root = Build(data, null, pending, fileName);
            JsonSerializer serializer = UnityJson.Serializer(root);
            foreach (var (component, fields) in pending)
                foreach (JProperty p in fields.Properties()) Set(component, p.Name, p.Value, serializer);
            return root;
        }

        static GameObject Build(JObject data, Transform parent, List<(Component, JObject)> pending, string defaultName)
        {
            var go = new GameObject((string)data["name"] ?? defaultName, true);
            go.m_activeSelf = (bool?)data["active"] ?? true;
            if (parent != null) go.transform.Attach(parent);
            var claimed = new HashSet<Component>();
            if (data["components"] is JArray components)
                foreach (JObject entry in components)
                {
                    string typeName = (string)entry["type"];
                    Type type = FindType(typeName);
                    if (type == null)
                    {
                        Debug.LogError("Prefab: unknown component type " + typeName);
                        continue;
                    }
                    // Reuses the Transform, or a component RequireComponent already added.
                    Component c = go.m_components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                    claimed.Add(c);
                    if (entry["fields"] is JObject fields) pending.Add((c, fields));
                }
            if (data["children"] is JArray children)
                foreach (JObject child in children) Build(child, go.transform, pending, "GameObject");
            return go;
        }

        // A field (any visibility) or else a settable property, as the transforms' pose.
        static void Set(Component c, string name, JToken value, JsonSerializer serializer)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    f.SetValue(c, value.ToObject(f.FieldType, serializer));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(c, value.ToObject(p.PropertyType, serializer));
                    return;
                }
            }
            Debug.LogError("Prefab: " + c.GetType().Name + " has no field " + name);
        }

        static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type type)) return type;
            type = Type.GetType(name);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (type != null) break;
                type = a.GetType(name) ?? a.GetType("UnityEngine." + name);
            }
            if (type != null) s_types[name] = type;
            return type;
        }
    }
}

namespace UnityEditor
{
    /// <summary>"Assets/..." paths read from the project folder (dataPath).</summary>
    public static class AssetDatabase
    {
        public static UnityEngine.Object LoadAssetAtPath(string assetPath, System.Type type) =>
            UnityEngine.AssetFiles.LoadProjectFile(assetPath, type);
    }
}
