// Stand-in for the Unity engine's services: Debug (to the console), Application, Screen (a fixed portrait size),
// Input (keys fed by the Player), PlayerPrefs (kept in a file), Resources (files under src/Resources and prefabs
// the scene registers), TextAsset, JsonUtility (handed on to Newtonsoft.Json, fields only) and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static void Write(string msg, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? msg : type + ": " + msg);
            Application.Raise(msg, type);
        }

        public static void Log(object message) { Write(message?.ToString() ?? "Null", LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(message?.ToString() ?? "Null", LogType.Warning); }
        public static void LogError(object message) { Write(message?.ToString() ?? "Null", LogType.Error); }
        public static void LogException(Exception e) { Write(e.ToString(), LogType.Exception); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Every message reaches logMessageReceived with an empty stack trace, whereas Unity passes
        /// the captured stack trace text.
        /// </summary>
        internal static void Raise(string msg, LogType type) { logMessageReceived?.Invoke(msg, "", type); }

        /// <summary>The folder PlayerPrefs and downloaded files live in; the Player and each test choose it.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        /// <summary>
        /// Platform, version, identifier and productName have setters and fixed starting values
        /// here; in Unity they are read-only and come from the running build.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.stand.in.game";
        public static string productName { get; set; } = "Game";
        public static bool quitRequested { get; private set; }

        /// <summary>
        /// Only logs the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only logs and sets quitRequested; in a Unity player Quit ends the application.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback cb)
        {
            Loop.Post(() => cb("00000000-0000-0000-0000-000000000000", false, ""));
            return true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Presses a key for the next frame (the Player's `key` command).</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        internal static void EndFrame() { down.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JToken>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each setter rewrites the whole file at once; Unity keeps changes in memory and writes
        /// them to disk on Save or when the application quits.
        /// </summary>
        static void Set(string key, JToken v) { Values[key] = v; Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        /// <summary>
        /// Re-encodes the text as UTF-8, so a binary .bytes file that went through ReadAllText does
        /// not come back byte for byte; Unity's bytes returns the raw file contents.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The folder Resources.Load reads (src/Resources, copied beside the game's assembly).</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Registers an object (a prefab the scene holds) under a resources path.</summary>
        public static void Register(string path, Object obj) { registered[path] = obj; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var o) && type.IsInstanceOfType(o)) return o;
            // Unity finds an asset by its extensionless path whatever its file kind; here only
            // these five extensions are tried, in this order, and the first file whose loaded
            // object fits the requested type wins.
            foreach (var ext in new[] { ".json", ".txt", ".bytes", ".png", ".jpg" })
            {
                var file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                Object loaded;
                if (ext == ".png" || ext == ".jpg")
                {
                    var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                    tex.LoadImage(File.ReadAllBytes(file));
                    loaded = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
                }
                else loaded = new TextAsset(File.ReadAllText(file));
                loaded.name = Path.GetFileName(path);
                if (type.IsInstanceOfType(loaded)) return loaded;
            }
            return null;
        }

    }

    public static class JsonUtility
    {
        // Like the engine's serializer: public fields and [SerializeField] fields, no properties.
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                            list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Deserialization errors are marked handled instead of thrown, while Unity's FromJson
        /// throws ArgumentException on malformed JSON.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true,
        };

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type) { return Fill(JsonConvert.DeserializeObject(json, type, settings), 0); }

        // The engine's serializer never leaves a nested serializable object, list or array null.
        static object Fill(object o, int depth)
        {
            if (o == null || depth > 10 || o is string || o.GetType().IsPrimitive) return o;
            if (o is System.Collections.IList list) { foreach (var x in list) Fill(x, depth + 1); return o; }
            for (var t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    var v = f.GetValue(o);
                    if (v == null)
                    {
                        if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                        else if (ft.IsClass && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(ft);
                        else continue;
                        f.SetValue(o, v);
                    }
                    if (!ft.IsValueType) Fill(v, depth + 1);
                }
            return o;
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            var s = new JsonSerializerSettings { ContractResolver = settings.ContractResolver, ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Tooltip, Space, Range and TextArea drop their constructor arguments; Unity's
    /// versions keep them in public fields such as header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t0) { m_Type0 = t0; }
        public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
    }
}
