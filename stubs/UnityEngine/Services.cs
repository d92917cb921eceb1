/*
 * Stand-in for the Unity engine: input, time, PlayerPrefs kept in a plain file, Resources (prefabs
 * the player registers, blank placeholder textures named after their path), scene loading,
 * logging, audio without sound, the animator, coroutine yield instructions and attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; internal set; }
        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;

        /// <summary>
        /// Only the left button (0) is ever reported here; Unity also reports the other buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        /// <summary>Scaled time since the start.</summary>
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        internal static string path = "playerprefs.json";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                return values;
            }
        }

        internal static void Use(string file) { path = file; values = null; }

        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

        /// <summary>
        /// The type prefix keeps each type's values apart, so one key can hold an int, a float and
        /// a string at once; in Unity a key holds a single value.
        /// </summary>
        public static void SetInt(string key, int value) { Set("int:" + key, value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get("int:" + key); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Set("float:" + key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get("float:" + key); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Set("string:" + key, value); }
        public static string GetString(string key, string defaultValue = "") { return Get("string:" + key) ?? defaultValue; }

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(path, "{}");
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            // Unity returns null for a path with no asset; here any unknown path gives a new 1x1
            // blank texture named after the path, cached for later loads.
            if (!assets.TryGetValue(path, out asset))
                assets[path] = asset = new Texture2D(1, 1) { name = path };
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is Texture2D) assets.Remove(assetToUnload.name);
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { Engine.pendingScene = name; }
        public static string loadedLevelName { get { return Engine.activeScene; } }
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays nothing: it keeps the clip, volume and loop flag and counts the clip's length from Play.</summary>
    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }
    }

    public class Animator : Behaviour
    {
        internal readonly List<string> triggers = new List<string>();

        /// <summary>
        /// Triggers are only recorded; no state machine runs.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
