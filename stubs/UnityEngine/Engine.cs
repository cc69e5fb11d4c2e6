// Stand-in for Unity: time, input, screen, files, logging, JSON, resources, scenes, the inspector
// attributes, and the frame loop that the host (the example or a test) runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>The frame loop: steps frames with a given delta and clears the scene between runs.</summary>
    public static class EngineLoop
    {
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            World.RunFrame();
        }

        /// <summary>Runs frames for the given seconds of real time, or until the condition holds.</summary>
        public static bool Run(float seconds, Func<bool> until = null, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds; t += deltaTime)
            {
                Step(deltaTime);
                if (until != null && until()) return true;
            }
            return until == null;
        }

        /// <summary>An empty scene, with time, input, resources and scene builders reset.</summary>
        public static void Reset()
        {
            World.Clear(false);
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Input.Clear();
            Resources.Clear();
            SceneManagement.SceneManager.Clear();
            Physics2D.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Escape, N, X, Z }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>Stand-in call: presses a key, seen by GetKeyDown during the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Clear() { down.Clear(); pressed.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>A folder that exists; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Environment.ProcessId);
                return dataPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                dataPath = value;
            }
        }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message) { if (unityLogger.logEnabled) Console.WriteLine(message); }
        public static void LogError(object message) { if (unityLogger.logEnabled) Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>Public fields to and from JSON, as Unity's JsonUtility does.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>Assets by path, from a registry that the host fills.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Stand-in call: makes an asset loadable under a path.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out Object o) && o ? o : null;

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        internal static void Clear() => assets.Clear();
    }

    #region Inspector attributes
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    #endregion
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "Game";
        static string pending;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Stand-in call: the host's builder for a scene, run when it is loaded.</summary>
        public static void RegisterBuilder(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>Stand-in call: names the scene the host has built.</summary>
        public static void SetActiveSceneName(string sceneName) => active = sceneName;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Loads at the end of the frame: every object but the DontDestroyOnLoad ones goes.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void FinishLoad()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            UnityEngine.World.Clear(true);
            active = name;
            if (builders.TryGetValue(name, out Action build)) build();
        }

        internal static void Clear()
        {
            pending = null;
            active = "Game";
            builders.Clear();
        }
    }
}
