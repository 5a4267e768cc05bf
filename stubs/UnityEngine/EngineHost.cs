// Stand-in for the Unity engine (UnityEngine): the host's side of the engine. The program that
// plays Unity's part registers the scenes and prefabs it builds in code, loads the first scene,
// feeds input and runs the frames through this class; tests do the same.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds of one frame (60 frames a second by default).</summary>
        public static float FrameStep = 1f / 60f;

        /// <summary>Where Debug.* and print write; null silences them.</summary>
        public static TextWriter Log = Console.Out;

        /// <summary>Set once the game called Application.Quit.</summary>
        public static bool QuitRequested => Engine.quitRequested;

        /// <summary>Live scene objects, roots and children, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => Engine.SceneObjectsSnapshot();

        /// <summary>The folder Application.persistentDataPath names (default: a folder under the temp folder).</summary>
        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set { Application.persistentFolder = value; }
        }

        /// <summary>
        /// A scene: its build runs in loading mode, where created objects get no message until
        /// the whole scene is built; then they get Awake and OnEnable, then OnLevelWasLoaded.
        /// </summary>
        public static void RegisterScene(string name, int buildIndex, Action build) => Engine.RegisterScene(name, buildIndex, build);

        /// <summary>
        /// A prefab at a Resources path. The builder runs in edit mode the first time the path is
        /// loaded; its objects are assets that never get messages, and the result is kept.
        /// </summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => Engine.RegisterPrefab(path, build);

        /// <summary>Loads the scene now, between frames, and wakes it.</summary>
        public static void LoadFirstScene(int buildIndex) => Engine.RequestLoad(null, buildIndex);

        public static void Frame() => Engine.RunFrame(FrameStep);

        /// <summary>Runs frames until that many seconds of unscaled time passed, or the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (int i = 0; i < frames && !Engine.quitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Forgets every object (they then compare equal to null), scene, prefab builder, input,
        /// time and engine setting. FrameStep, Log and PersistentDataPath stay as the host set them.
        /// </summary>
        public static void Reset() => Engine.Reset();

        /// <summary>The touches of the next frame; they last that one frame.</summary>
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        /// <summary>Mouse position and button 0; held until changed.</summary>
        public static void SetMouse(Vector3 position, bool buttonHeld) => Input.SetMouse(position, buttonHeld);

        /// <summary>A key pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.PressKey(key);

        public static void SendApplicationFocus(bool focus) => Engine.SendApplicationMessage("OnApplicationFocus", focus);
    }
}
