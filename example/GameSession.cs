using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the engine's part for one game: builds the scenes and prefabs, runs the frames at 60 a
    /// second and turns commands into the input and button presses a player would give.
    /// </summary>
    public class GameSession
    {
        public const string SaveFolderVariable = "BEAR_RUNNER_SAVE";
        public const string Help = "commands: tap [x y], left, right, up, down, press NAME, wait SECONDS, show, quit";

        private readonly TextWriter output;
        private readonly string saveFolder;
        private bool quit;

        public GameSession(TextWriter output, string saveFolder = null)
        {
            this.output = output;
            this.saveFolder = saveFolder ?? DefaultSaveFolder();
        }

        public bool Ended
        {
            get { return quit || EngineHost.QuitRequested; }
        }

        public static string DefaultSaveFolder()
        {
            string folder = Environment.GetEnvironmentVariable(SaveFolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bear-runner");
            }
            return folder;
        }

        /// <summary>
        /// Loads the boot scene, which starts the framework, and presses its play button, which goes
        /// on to the level through the loading panel.
        /// </summary>
        public void Start()
        {
            EngineHost.Reset();
            EngineHost.Log = output;
            EngineHost.PersistentDataPath = saveFolder;
            Prefabs.Register();
            Scenes.Register();
            EngineHost.LoadFirstScene(Scenes.BootIndex);
            Wait(0.5f);
            Press("play");
        }

        public void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            switch (words[0].ToLowerInvariant())
            {
                case "tap":
                    if (words.Length == 3)
                    {
                        Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Tap();
                    }
                    break;
                case "left":
                    Swipe(-Vector2.right);
                    break;
                case "right":
                    Swipe(Vector2.right);
                    break;
                case "up":
                    Swipe(Vector2.up);
                    break;
                case "down":
                    Swipe(-Vector2.up);
                    break;
                case "press":
                    if (words.Length < 2 || !Press(words[1]))
                    {
                        output.WriteLine("no such button on screen; on screen: " + string.Join(", ", VisibleButtons()));
                    }
                    break;
                case "wait":
                    float seconds;
                    if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Wait(seconds);
                    }
                    else
                    {
                        output.WriteLine("wait SECONDS");
                    }
                    break;
                case "show":
                    output.Write(Show());
                    break;
                case "quit":
                    quit = true;
                    break;
                default:
                    output.WriteLine(Help);
                    break;
            }
        }

        public void Wait(float seconds)
        {
            EngineHost.Run(seconds);
        }

        /// <summary>
        /// In the level a tap presses the tap-to-start area; in the store it touches the screen at
        /// the point given (the middle by default) for one short press.
        /// </summary>
        public void Tap()
        {
            if (Application.loadedLevel == Scenes.LevelIndex)
            {
                if (!Press("taptostart"))
                {
                    output.WriteLine("nothing to tap");
                }
                EngineHost.Frame();
                return;
            }
            Tap(Screen.width / 2f, Screen.height / 2f);
        }

        public void Tap(float x, float y)
        {
            Vector3 point = new Vector3(x, y, 0f);
            EngineHost.SetMouse(point, true);
            EngineHost.Frame();
            EngineHost.SetMouse(point, false);
            EngineHost.Frame();
        }

        /// <summary>
        /// The level reads swipes from the touch screen, the store from the mouse button that a
        /// touch drives on a phone.
        /// </summary>
        public void Swipe(Vector2 direction)
        {
            Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            if (Application.loadedLevel == Scenes.LevelIndex)
            {
                Vector2 end = start + direction * 200f;
                EngineHost.SetTouches(new Touch(0, start, Vector2.zero, TouchPhase.Began));
                EngineHost.Frame();
                EngineHost.SetTouches(new Touch(0, end, end - start, TouchPhase.Moved));
                EngineHost.Frame();
                EngineHost.SetTouches(new Touch(0, end, Vector2.zero, TouchPhase.Ended));
                EngineHost.Frame();
                return;
            }

            Vector3 position = start;
            EngineHost.SetMouse(position, true);
            EngineHost.Frame();
            for (int i = 0; i < 12; i++)
            {
                position += (Vector3)(direction * 4f);
                EngineHost.SetMouse(position, true);
                EngineHost.Frame();
            }
            EngineHost.SetMouse(position, false);
            EngineHost.Frame();
            Wait(1f);
        }

        /// <summary>
        /// Presses a button that is on screen, as a finger on it would; false when there is none.
        /// </summary>
        public bool Press(string name)
        {
            Button button = Buttons().FirstOrDefault(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase));
            if (button == null || !button.interactable)
            {
                return false;
            }
            button.onClick.Invoke();
            EngineHost.Frame();
            return true;
        }

        public IEnumerable<string> VisibleButtons()
        {
            return Buttons().Where(b => b.interactable).Select(b => b.name);
        }

        private static IEnumerable<Button> Buttons()
        {
            return EngineHost.SceneObjects
                .Where(o => o.activeInHierarchy)
                .Select(o => o.GetComponent<Button>())
                .Where(b => b != null && Screens.OnScreen(b.gameObject))
                .ToList();
        }

        /// <summary>What the screen shows: the scene, its panels and texts, and the run.</summary>
        public string Show()
        {
            return Screens.Describe();
        }
    }
}
