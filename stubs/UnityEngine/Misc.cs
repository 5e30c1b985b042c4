// Stand-in for Unity's Debug, Application, Screen, PlayerPrefs, LayerMask and the Android bridge (absent here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace)
        {
            Console.Error.WriteLine($"[{type}] {message}");
            Application.RaiseLog(message, stackTrace, type);
        }
        static string Trace() => new System.Diagnostics.StackTrace(2, true).ToString();
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", Trace());
        public static void LogException(Exception e) => Write(LogType.Exception, $"{e.GetType().Name}: {e.Message}", e.StackTrace ?? "");
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum ThreadPriority { Normal = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string message, string stackTrace, LogType type) => logMessageReceivedThreaded?.Invoke(message, stackTrace, type);

        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the host system; Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath => EngineLoop.persistentDataPath;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RaldaDor")).FullName;
        /// <summary>
        /// A fixed string here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Always true in this stub; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() { EngineLoop.quitRequested = true; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    /// <summary>The portrait phone screen the game was laid out for.</summary>
    public static class Screen
    {
        public static int width { get; } = 720;
        public static int height { get; } = 1280;
        /// <summary>
        /// Only stored here and has no effect, while in Unity setting it changes whether the device
        /// screen may dim and sleep.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Kept in PlayerPrefs.json under the persistent data path, each value tagged with its kind; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues;
        static string FilePath => Path.Combine(EngineLoop.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values => sValues ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        internal static void Drop() { sValues = null; }

        static string Get(string key, char kind) => Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null;
        public static void SetInt(string key, int value) => Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = "s:" + value;
        public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values,
            new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }

    public static class LayerMask
    {
        static readonly string[] sBuiltIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        /// <summary>Only Unity's built-in layers exist here; any other name answers -1.</summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(sBuiltIn, layerName);
    }

    /// <summary>Java classes exist only on Android: no static is found and no call answers.</summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args) => default;
        public void Call(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) => default;
    }
}

namespace UnityEngine.U2D
{
    /// <summary>The game imports this namespace without using it; a namespace needs a type to exist.</summary>
    public class SpriteAtlas : Object { }
}
