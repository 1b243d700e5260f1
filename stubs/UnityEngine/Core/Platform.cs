// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Platform services: Debug, Application, Screen, SystemInfo, PlayerPrefs, JsonUtility, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Writes to the console and to StandIn.Logs, each line prefixed with its level.</summary>
    public static class Debug
    {
        public static bool isDebugBuild => StandIn.IsDebugBuild;

        static void Write(string level, object message, string console = null)
        {
            string line = level + ": " + (message == null ? "Null" : message.ToString());
            lock (StandIn.Logs) StandIn.Logs.Add(line);
            (level == "Log" ? Console.Out : Console.Error).WriteLine(console ?? line);
        }

        public static void Log(object message) => Write("Log", message);
        /// <summary>
        /// The context argument is ignored in this stub; Unity uses it to select and highlight that
        /// object in the editor when the console entry is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogException(Exception exception) =>
            Write("Exception", exception.GetType().Name + ": " + exception.Message, "Exception: " + exception);

        /// <summary>Draws in the editor's scene view only; there is none here.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        public static string dataPath => StandIn.DataPath;
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath => StandIn.PersistentDataPath;
        public static string temporaryCachePath => persistentDataPath + "/Cache";
        public static bool isEditor => StandIn.IsEditor;
        /// <summary>
        /// This is always true in this stub, while Unity returns false in the editor outside Play
        /// mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Both values are fixed in this stub; Unity returns the version and bundle identifier set
        /// in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static string identifier => "com.DefaultCompany.Game";

        /// <summary>Records the address; nothing is opened.</summary>
        public static void OpenURL(string url) => StandIn.OpenedUrls.Add(url);

        /// <summary>OnApplicationQuit to every active behaviour, PlayerPrefs saved, the host told to stop.</summary>
        public static void Quit()
        {
            // These steps run here even when isEditor is true, whereas Unity ignores
            // Application.Quit in the editor.
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            StandIn.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width => StandIn.ScreenWidth;
        public static int height => StandIn.ScreenHeight;
        /// <summary>
        /// This is the whole screen in this stub; Unity reports only the part not covered by
        /// notches or rounded corners on devices that have them.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);

        /// <summary>
        /// The fullscreen argument is ignored and no window changes here; Unity also switches the
        /// fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            StandIn.ScreenWidth = width;
            StandIn.ScreenHeight = height;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable per machine: a hash of the machine name.</summary>
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    /// <summary>Kept in memory, loaded on first use from and saved to persistentDataPath/PlayerPrefs.json.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static string FilePath => Path.Combine(StandIn.PersistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        s_values[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                            : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return s_values;
            }
        }

        internal static void Forget() => s_values = null;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void Save()
        {
            var json = new JObject();
            foreach (var kv in Values) json[kv.Key] = JToken.FromObject(kv.Value);
            Directory.CreateDirectory(StandIn.PersistentDataPath);
            File.WriteAllText(FilePath, json.ToString());
        }
    }

    /// <summary>Public and [SerializeField] fields of [Serializable] types, through Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            JsonSerializer serializer = UnityJson.Serializer(null);
            var json = new JObject();
            foreach (FieldInfo f in UnityJson.Fields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                json[f.Name] = v == null ? JValue.CreateNull() : JToken.FromObject(v, serializer);
            }
            return json.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JObject data = JObject.Parse(json);
            JsonSerializer serializer = UnityJson.Serializer(null);
            foreach (FieldInfo f in UnityJson.Fields(objectToOverwrite.GetType()))
                if (data.TryGetValue(f.Name, out JToken token))
                    f.SetValue(objectToOverwrite, token.ToObject(f.FieldType, serializer));
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped in this stub; Unity keeps it in the attribute's header field
        /// for the inspector to draw.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped in this stub; Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>AddComponent adds the named components first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only the single-type constructor exists in this stub; Unity's also takes two or three
        /// types, stored in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public enum SpriteAlignment
    {
        Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_name;
        public string name => m_name;
    }

    /// <summary>A loaded scene is empty; Single mode destroys what DontDestroyOnLoad did not keep.</summary>
    public static class SceneManager
    {
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> s_loads =
            new List<(string, LoadSceneMode, AsyncOperation, int)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Done at the end of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            s_loads.Add((sceneName, mode, op, Time.frameCount));
            return op;
        }

        internal static void RunLoads()
        {
            for (int i = 0; i < s_loads.Count;)
            {
                var load = s_loads[i];
                if (load.frame >= Time.frameCount)
                {
                    i++;
                    continue;
                }
                s_loads.RemoveAt(i);
                if (load.mode == LoadSceneMode.Single)
                    foreach (GameObject go in Engine.Roots.ToArray())
                        if (!go.m_dontDestroy) Engine.DestroyNow(go);
                try
                {
                    load.op.isDone = true;
                    sceneLoaded?.Invoke(new Scene { m_name = load.name }, load.mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            s_loads.Clear();
            sceneLoaded = null;
        }
    }
}
