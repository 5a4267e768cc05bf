// Stand-in for the Unity engine (UnityEngine): Time, Application (scene loading, quit, URLs,
// persistent data folder), Screen, Resources (prefabs the host registers by path), Debug,
// Caching and Gizmos.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Game time advanced by the frames the host runs, never by the wall clock.</summary>
    public static class Time
    {
        /// <summary>Frame step scaled by timeScale (0 while the game is paused with timeScale 0).</summary>
        public static float deltaTime => Engine.deltaTime;

        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;

        /// <summary>Scaled game time since the start.</summary>
        public static float time => (float)Engine.time;

        /// <summary>Unscaled time of all frames run so far.</summary>
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = value < 0f ? 0f : value; }
        }
    }

    public static class Application
    {
        internal static string persistentFolder;

        /// <summary>False only while a prefab builder runs (edit mode).</summary>
        public static bool isPlaying => !Engine.InEditMode;

        public static int loadedLevel => Engine.loadedLevel;

        public static string loadedLevelName => Engine.loadedLevelName;

        /// <summary>A folder that exists; the host may choose it, otherwise one under the temp folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = persistentFolder ?? Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Loads the scene at the end of the current frame (at once when called between frames).</summary>
        public static void LoadLevel(string name) => Engine.RequestLoad(name, -1);

        public static void LoadLevel(int index) => Engine.RequestLoad(null, index);

        public static AsyncOperation LoadLevelAsync(string levelName) => Engine.RequestLoad(levelName, -1);

        public static void OpenURL(string url) => Debug.Write("Application.OpenURL: " + url);

        public static void Quit()
        {
            Debug.Write("Application.Quit");
            Engine.quitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width => 1080;

        public static int height => 1920;
    }

    public static class Resources
    {
        /// <summary>The prefab registered at the path, or null when nothing is registered there.</summary>
        public static Object Load(string path) => Engine.LoadPrefab(path);

        /// <summary>The prefab itself for T = GameObject, otherwise its root's component T.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return As<T>(Engine.LoadPrefab(path));
        }

        /// <summary>Every prefab registered inside the folder, as T.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            foreach (string prefabPath in Engine.PrefabPathsUnder(path))
            {
                T item = As<T>(Engine.LoadPrefab(prefabPath));
                if (!ReferenceEquals(item, null))
                {
                    found.Add(item);
                }
            }
            return found.ToArray();
        }

        private static T As<T>(GameObject prefab) where T : Object
        {
            if (ReferenceEquals(prefab, null))
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return prefab.GetComponent<T>();
            }
            return prefab as T;
        }
    }

    /// <summary>Writes to EngineHost.Log, as Unity's console would show it.</summary>
    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(Text(message));

        public static void LogWarning(object message) => Write("Warning: " + Text(message));

        public static void LogError(object message) => Write("Error: " + Text(message));

        public static void LogException(Exception exception)
            => Write(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);

        internal static void Write(string line)
        {
            TextWriter log = EngineHost.Log;
            if (log != null)
            {
                log.WriteLine(line);
            }
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Caching
    {
        /// <summary>There is no download cache here, so cleaning it always succeeds.</summary>
        public static bool CleanCache() => true;
    }

    /// <summary>Editor drawing; nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
