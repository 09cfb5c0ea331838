// Stand-in for Unity (not Unity's code): Debug, Time, Application, scenes and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        internal static int frameCount { get; private set; }
        internal static double timeAsDouble { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            timeAsDouble += dt;
            frameCount++;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at true in this stub, whereas Unity returns false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>The folder named by the setting UNITY_PERSISTENT_DATA_PATH, else CraftCards under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CraftCards");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// The bounds are dropped in this stub, whereas Unity keeps them in the attribute's min and max
    /// fields for the Inspector slider.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    /// <summary>AddComponent adds the named components first when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are the host's builders, registered by name; a load replaces the scene at the start of the next frame.</summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static string _active, _pending;

        /// <summary>Stand-in only: the host registers what builds a scene.</summary>
        public static void Register(string sceneName, Action build) => _scenes[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = _active };

        public static void LoadScene(string sceneName)
        {
            if (_scenes.ContainsKey(sceneName)) _pending = sceneName;
            else Debug.LogError($"Scene '{sceneName}' couldn't be loaded: it is not registered.");
        }

        internal static void ApplyPendingLoad()
        {
            if (_pending == null) return;
            _active = _pending;
            _pending = null;
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
                Object.DestroyImmediate(go);
            _scenes[_active]();
        }
    }
}
