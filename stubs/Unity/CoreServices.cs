// Stand-in for Unity's engine services: Time, Input, Application, Screen (kept in a file between runs), QualitySettings, PlayerPrefs (a JSON file), Debug (console), Resources, JsonUtility, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unlike Unity, which exposes Time.time and Time.timeScale, this clock is internal and
        /// moves only when the host steps a frame.
        /// </summary>
        internal static double _time;
        /// <summary>
        /// This is always the fixed 1/60 step, whereas Unity's deltaTime varies each frame and is
        /// scaled by timeScale.
        /// </summary>
        public static float deltaTime => EngineHost.FrameTime;
        public static float unscaledDeltaTime => EngineHost.FrameTime;
    }

    public enum KeyCode
    {
        Escape = 27, A = 97, B = 98, C = 99, D = 100, S = 115, W = 119, Z = 122,
        LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        internal static Vector2 Delta;
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Up.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// Any name other than "Mouse X" reads the vertical mouse delta, whereas Unity throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? Delta.x : Delta.y;
    }

    public static class Application
    {
        public static string dataPath => EngineHost.DataPath;
        public static string persistentDataPath => EngineHost.PersistentDataPath;

        /// <summary>
        /// This only sends OnApplicationQuit and raises a flag for the host, whereas Unity's player
        /// closes the application.
        /// </summary>
        public static void Quit()
        {
            foreach (var mb in EngineHost.Behaviours.ToArray()) if (mb) EngineHost.Send(mb, "OnApplicationQuit");
            EngineHost.QuitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        private static readonly (int w, int h)[] Monitor = { (1280, 720), (1366, 768), (1600, 900), (1920, 1080), (2560, 1440) };
        private static (int w, int h, bool full)? _mode;
        private static string ModeFile => Path.Combine(Application.persistentDataPath, "Screen.txt");

        // As Unity's player does, the last resolution and full-screen mode are kept between runs (read once per scene).
        private static (int w, int h, bool full) Mode => _mode ??= File.Exists(ModeFile) && File.ReadAllText(ModeFile).Split(' ') is [var w, var h, var full]
            ? (int.Parse(w), int.Parse(h), full == "True") : (1920, 1080, true);
        public static int width => Mode.w;
        public static int height => Mode.h;
        public static bool fullScreen { get => Mode.full; set => SetResolution(width, height, value); }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions => Array.ConvertAll(Monitor, m => new Resolution { width = m.w, height = m.h });

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _mode = (width, height, fullscreen);
            File.WriteAllText(ModeFile, $"{width} {height} {fullscreen}");
        }

        internal static void Unload() => _mode = null;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _data;
        private static string PrefsFile => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // Read once per scene (the host's Reset unloads it).
        private static Dictionary<string, string> Data =>
            _data ??= File.Exists(PrefsFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PrefsFile)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// The file is written on every set, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        private static void Save() => File.WriteAllText(PrefsFile, JsonSerializer.Serialize(Data));
        internal static void Unload() => _data = null;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Only .json files are found, and the result is always a TextAsset, so any other T gives
        /// null, unlike Unity, which loads any asset type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } as T : null;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } }
        };

        private static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (var f in info.Type.GetFields(Object.Declared))
            {
                if (!Object.IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.FieldType == typeof(string) ? o => f.GetValue(o) ?? "" : f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, Options);
    }

    public struct LayerMask
    {
        private int m_Mask;
        private static string[] _names;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        private static string[] Names => _names ??= ReadNames();

        private static string[] ReadNames()
        {
            var names = new string[32];
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt")))
            {
                var parts = line.Split(' ', 2);
                if (parts.Length == 2) names[int.Parse(parts[0])] = parts[1].Trim();
            }
            return names;
        }

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    /// <summary>
    /// This class has no members here, unlike Unity's Random, which offers Range, value and more.
    /// </summary>
    public static class Random { }
}
