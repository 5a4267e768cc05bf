/*
 * Builds a plain-text snapshot of the current screen from live Unity scene state. Describe always
 * writes the scene name. If a root Canvas or StoreCanvas is active, it then lists that canvas's
 * top-level panels, non-blank texts and interactable buttons, each passed through OnScreen so that
 * anything on a parked sliding panel is left out. In the level scene it adds lines for the player,
 * the run, the track, the chasers and the camera. In the store scene it adds the selected
 * character instead.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Prints what the screen shows: the scene, the visible panels, texts and buttons, and the run.
    /// </summary>
    public static class Screens
    {
        /// <summary>
        /// Parallel to stateBits: entry i of both arrays describes the same flag, so the two must
        /// keep the same order and length.
        /// </summary>
        private static readonly string[] stateNames = { "RUN", "GROUND", "JUMP", "FALL", "ROLL", "STEP_LEFT", "STEP_RIGHT", "RUSH", "FLY", "CLIPPING" };
        private static readonly int[] stateBits = { PlayerStates.RUN, PlayerStates.GROUND, PlayerStates.JUMP, PlayerStates.FALL, PlayerStates.ROLL, PlayerStates.STEP_LEFT, PlayerStates.STEP_RIGHT, PlayerStates.RUSH, PlayerStates.FLY, PlayerStates.CLIPPING };

        public static string Describe()
        {
            StringBuilder screen = new StringBuilder();
            screen.AppendLine("scene: " + Application.loadedLevelName);

            // Only a root object that is active in the hierarchy qualifies, and the first match in
            // EngineHost.SceneObjects wins if both canvases are active.
            GameObject canvas = EngineHost.SceneObjects.FirstOrDefault(o => o.transform.parent == null && o.activeInHierarchy && (o.name == "Canvas" || o.name == "StoreCanvas"));
            if (canvas != null)
            {
                // Only the canvas's direct children count as panels, and active children that
                // carry a Button are left to the buttons line. With no match the line still prints
                // as "panels: ".
                screen.AppendLine("panels: " + string.Join(", ", Children(canvas.transform).Where(t => t.gameObject.activeSelf && OnScreen(t.gameObject) && t.GetComponent<Button>() == null).Select(t => t.name)));
                // Texts that are blank after trimming are skipped, but the quoted text is printed
                // untrimmed.
                screen.AppendLine("texts: " + string.Join(", ", canvas.GetComponentsInChildren<Text>().Where(t => OnScreen(t.gameObject) && !string.IsNullOrEmpty(t.text.Trim())).Select(t => t.name + " \"" + t.text + "\"")));
                // Distinct collapses buttons that share a name, so two buttons named "Play" print
                // once.
                screen.AppendLine("buttons: " + string.Join(", ", canvas.GetComponentsInChildren<Button>().Where(b => b.interactable && OnScreen(b.gameObject)).Select(b => b.name).Distinct()));
            }

            // Level details need both the level scene and a live PlayerController; otherwise the
            // store case is tried.
            if (Application.loadedLevel == Scenes.LevelIndex && PlayerController.instance != null)
            {
                PlayerController player = PlayerController.instance;
                Vector3 position = player.transform.position;
                List<string> states = new List<string>();
                for (int i = 0; i < stateBits.Length; i++)
                {
                    // A name is added only when every bit of its mask is set, so a state of RUN
                    // plus JUMP prints "RUN JUMP" in array order.
                    if ((PlayerController.state & stateBits[i]) == stateBits[i])
                    {
                        states.Add(stateNames[i]);
                    }
                }
                // Invariant culture keeps a dot as the decimal mark on any device locale;
                // positions get two decimals and speed gets one.
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "player: {0}, lane {1}, {2}, at ({3:0.00}, {4:0.00}, {5:0.00}), speed {6:0.0}",
                    UnlockCharacterManager.Core.CurrentCharacter.GameName, player.currentLane, string.Join(" ", states), position.x, position.y, position.z, GameRuntimeData.GetFinalCurrentSpeed(true)));

                GameStats stats = GameManager.gameStats;
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "run: score {0}, honey {1}, hearts {2}, top score {3}, difficulty {4}",
                    (int)stats.currentScore, stats.currentSoftCurrencyCount, stats.matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency),
                    stats.progressStateModel.GetTopScore(), GameRuntimeData.instance.currentDifficultyLevel));
                screen.AppendLine("track: " + string.Join(", ", GameManager.worldManager.activeTrackSegments.Select(s => s.name)));
                // The distance is the player's z minus the first chaser's animator z, so a player
                // at 50 and a chaser at 42.5 prints "7.5 behind".
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "chasers: {0}, {1:0.0} behind", GameManager.npcBase.chaser.currentState,
                    position.z - GameManager.npcBase.chaser.Beechez[0].ChaserAnimator.transform.position.z));
                Transform camera = Camera.main.transform;
                // " shaking" is appended only while the shake offset is non-zero. Pitch is the x
                // Euler angle, which Unity reports in 0 to 360, so a slight upward tilt prints
                // near 350.
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera: {0}{1}, at ({2:0.00}, {3:0.00}, {4:0.00}), pitch {5:0}",
                    CameraController.currentState, CameraController.instance.currentShakeOffset == Vector3.zero ? "" : " shaking",
                    camera.position.x, camera.position.y, camera.position.z, camera.eulerAngles.x));
            }
            else if (Application.loadedLevel == Scenes.StoreIndex && CharacterSelectSystem.Core != null)
            {
                int index = CharacterSelectSystem.Core.currentCharacterIndex;
                UnlockCharacterData selected = UnlockCharacterManager.Core.ListOfCharacters[index];
                // No culture is passed here, but only strings and an integer are formatted.
                screen.AppendLine(string.Format("selected: {0} ({1}), {2}", selected.GameName, index, selected.owned ? "owned" : "locked"));
            }
            return screen.ToString();
        }

        /// <summary>
        /// False for what lies on a sliding panel parked at its hidden spot: the panel is off the
        /// screen there even while it is active.
        /// </summary>
        public static bool OnScreen(GameObject gameObject)
        {
            // The slide system is searched on every call, so Describe repeats this scan for each
            // element it filters. With no slide system, everything counts as on screen.
            UISlideSystem slides = EngineHost.SceneObjects.Select(o => o.GetComponent<UISlideSystem>()).FirstOrDefault(s => s != null);
            if (slides == null)
            {
                return true;
            }
            UISlideElement[] elements = { slides.softCurrencyPanel, slides.hardCurrencyPanel, slides.revivePanel, slides.pauseButton, slides.rushPowerupBar, slides.unlockBanner };
            // Walks from the object up through each parent, so anything nested under a parked
            // panel is hidden too.
            for (Transform t = gameObject.transform; t != null; t = t.parent)
            {
                // An element counts as hidden only while it sits at its inactive spot. Unity's
                // Vector3 == allows a tiny tolerance, so a panel part-way through its slide still
                // counts as on screen.
                if (elements.Any(e => e.slideElement == t && t.position == e.inactivePosition.position))
                {
                    return false;
                }
            }
            return true;
        }

        private static IEnumerable<Transform> Children(Transform parent)
        {
            // Enumerating a Transform yields its direct children only, not deeper descendants.
            foreach (Transform child in parent)
            {
                yield return child;
            }
        }
    }
}
