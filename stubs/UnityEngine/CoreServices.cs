// Stand-in for Unity's engine services: Time, Debug, Application, Input, PlayerPrefs (kept in a file), JsonUtility
// (on Newtonsoft.Json with Unity's field rules), Resources, ScriptableObject, SystemInfo and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Returns the sum of the host's steps rather than wall-clock time as in Unity, so it stops
        /// when the host stops advancing frames.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
        }
        internal static void Reset() { timeScale = 1; deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Log(object message, string trace, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + trace : ""));
            logMessageReceived?.Invoke(text, trace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message, "", LogType.Log);
        public static void LogWarning(object message) => Application.Log(message, "", LogType.Warning);
        public static void LogError(object message) => Application.Log(message, "", LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
        /// <summary>
        /// Empty body: nothing is drawn, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default) { }
    }

    public enum KeyCode { None = 0, Escape = 27, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input as the host feeds it: one pointer (mouse and first touch) and key presses.</summary>
    public static class Input
    {
        static bool held;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// A held pointer counts as one touch here, while Unity reports no touches for a desktop
        /// mouse.
        /// </summary>
        public static int touchCount => held ? 1 : 0;
        /// <summary>
        /// Ignores index and always reports phase Moved, unlike Unity, which gives each touch its
        /// own phase such as Began or Ended.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { position = mousePosition, phase = TouchPhase.Moved };
        /// <summary>
        /// Only Mouse0 can read as held, and every other key gives false even after PressKey,
        /// whereas Unity reports any key while it is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && held;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Host: press (or move) the pointer at a screen position, or release it.</summary>
        public static void SetPointer(bool pressed, Vector3 position)
        {
            if (pressed && !held) down.Add(KeyCode.Mouse0);
            held = pressed;
            mousePosition = position;
        }
        /// <summary>Host: a key goes down for the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        internal static void EndFrame() => down.Clear();
    }

    /// <summary>Kept in playerprefs.json in $PLAYERPREFS_DIR, else the user's application-data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string File => Path.Combine(Environment.GetEnvironmentVariable("PLAYERPREFS_DIR") is string d && d != ""
            ? d : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FruitShooter"), "playerprefs.json");
        static Dictionary<string, object> Data => data ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v as string : defaultValue;
        /// <summary>
        /// Writes the whole file on every set, while Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Data));
        }
        internal static void Reset() => data = null;
    }

    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            /// <summary>
            /// Fields holding UnityEngine.Object references are left out here, whereas Unity's
            /// JsonUtility writes them as instance IDs.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                Engine.SerializedFields(t).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrWhiteSpace(json)) JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type);
            Engine.FillNulls(so, 0);
            return so;
        }
    }

    /// <summary>Prefabs the scene registered under a path, and ScriptableObjects read from Resources/&lt;path&gt;.json.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, ScriptableObject> assets = new Dictionary<string, ScriptableObject>();
        public static T Load<T>(string path) where T : Object
        {
            var prefab = Engine.Prefab(path);
            if (prefab != null) return typeof(T) == typeof(GameObject) ? (T)(Object)prefab : (T)(object)prefab.GetComponent(typeof(T));
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T))) return null;
            if (!assets.TryGetValue(path, out var so))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file)) return null;
                so = ScriptableObject.CreateInstance(typeof(T));
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                assets[path] = so;
            }
            return (T)(Object)so;
        }
        /// <summary>
        /// Empty body that returns void, unlike Unity, which unloads unused assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        internal static void Reset() => assets.Clear();
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "standin-" + Environment.MachineName.ToLowerInvariant();
    }

    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.SceneManagement
{
    // Stand-in: the game has one scene; nothing of SceneManagement is called.
    public static class SceneManager { }
}
