/*
 * Drives the game's menus through the test host. A shared base class presses named on-screen
 * buttons, kills the bear by swiping into the lane's edge, gives up its revive and edits saved
 * models. The tests check pause and focus loss, restart and home, the sound settings, the privacy
 * and quit buttons, and scene loading. Each step advances simulated frames with game.Wait or
 * WaitUntil, so the assertions read the engine's static state as those frames left it. A model
 * edited before a Restart is what the next start reads, as Own relies on.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using GameAnalyticsSDK;
using TabTale;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the menu, progress, store and services tests share: pressing what is on screen, dying
    /// and giving up the revive, and the framework's models for a player's earlier progress.
    /// </summary>
    public abstract class MenuGameTest : GameTest
    {
        /// <summary>
        /// Forward distance of the bear along the track. The tests compare it before and after
        /// waits to tell whether the run moved.
        /// </summary>
        protected static float Z
        {
            get { return PlayerController.instance.transform.position.z; }
        }

        /// <summary>
        /// Looks up a model of type T in the running application's context, such as
        /// InventoryStateModel or SettingsStateModel.
        /// </summary>
        protected static T Model<T>()
        {
            return GameApplication.Instance.Context.Get<T>();
        }

        /// <summary>
        /// Fails the test when the named button cannot be pressed, and lists the visible buttons so
        /// a wrong name or screen shows in the message.
        /// </summary>
        protected void Press(string name)
        {
            Assert.True(game.Press(name), name + " is not on screen; on screen: " + string.Join(", ", game.VisibleButtons()));
        }

        /// <summary>
        /// True when the name is among the buttons the host reports as visible; WaitUntil polls
        /// this to wait for a panel.
        /// </summary>
        protected bool OnScreen(string button)
        {
            return game.VisibleButtons().Contains(button);
        }

        /// <summary>The second swipe left bumps at the lane's edge and the chasers catch the bear.</summary>
        protected void DieToTheRevivePanel()
        {
            game.Execute("left");
            game.Execute("left");
            // Both must hold, because GiveUpTheRevive only presses speedup while it is on screen;
            // returning before the button shows would make it skip every press.
            Assert.True(WaitUntil(() => GameManager.userInterface.isInRevive && OnScreen("speedup"), 3f));
        }

        /// <summary>Speeds the revive time away: the busted panel, or the unlocked pop-up first.</summary>
        protected void GiveUpTheRevive()
        {
            // At most four presses, and the loop stops early once the button is gone.
            for (int i = 0; i < 4 && OnScreen("speedup"); i++)
            {
                Press("speedup");
            }
            // home belongs to the busted panel and close to the unlocked pop-up; whichever appears
            // first ends the wait, within one second.
            Assert.True(WaitUntil(() => OnScreen("home") || OnScreen("close"), 1f));
        }

        /// <summary>A returning player who owns the character (the save is read at the next start).</summary>
        protected void Own(string id)
        {
            Model<InventoryStateModel>().SetQuantity(id, 1);
            // Restart builds a new session on the same save folder, so the start reads the owned
            // character from the save.
            Restart();
        }

        protected int Printed(string text)
        {
            // Counts lines that contain the text, not occurrences: text printed twice on one line
            // counts once.
            return output.ToString().Split('\n').Count(line => line.Contains(text));
        }
    }

    public class MenuTests : MenuGameTest
    {
        [Fact]
        public void PauseStopsTheRunAndResumeCountsDownBackIntoIt()
        {
            StartRun();
            Assert.True(WaitUntil(() => OnScreen("pause"), 2f));
            Press("pause");
            // Position after pausing; it must stay the same through a second of frames and through
            // the countdown.
            float z = Z;
            game.Wait(1f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(z, Z);
            Assert.True(GameManager.userInterface.pauseGamePanel.activeSelf);

            // Resume does not unpause at once: the countdown starts at 3 and shows 1 after 1.1 s,
            // while the bear still stands at z.
            Press("resume");
            Assert.Equal("3", GameManager.userInterface.countDownTxt.text);
            game.Wait(1.1f);
            Assert.Equal("1", GameManager.userInterface.countDownTxt.text);
            Assert.Equal(z, Z);
            // Once the countdown screen closes, half a second at time scale 1 must move the bear
            // more than half a unit.
            Assert.True(WaitUntil(() => !GameManager.userInterface.countDownScreen.activeSelf, 0.5f));
            game.Wait(0.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Z > z + 0.5f);
        }

        [Fact]
        public void LosingFocusPausesOnlyARunInPlayAndStopsACountdown()
        {
            // At 0.6 s the bear is still waiting for a tap, so losing focus changes neither the
            // time scale nor the pause panel.
            game.Wait(0.6f);
            EngineHost.SendApplicationFocus(false);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GameManager.userInterface.pauseGamePanel.activeSelf);

            StartRun();
            // Waits for introDone before the focus loss, the point from which losing focus pauses
            // the run.
            Assert.True(WaitUntil(() => GameManager.mainMenu.introDone, 1f));
            EngineHost.SendApplicationFocus(false);
            Assert.Equal(0f, Time.timeScale);
            Press("resume");
            game.Wait(0.5f);
            // Half a second into the resume countdown, losing focus brings the pause panel back,
            // hides the countdown, and keeps time stopped for the next two seconds.
            EngineHost.SendApplicationFocus(false);
            game.Wait(2f);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameManager.userInterface.pauseGamePanel.activeSelf);
            Assert.False(GameManager.userInterface.countDownScreen.activeSelf);
        }

        [Fact]
        public void RestartStartsANewRunAtOnceAndHomeGoesBackToTapToStart()
        {
            StartRun();
            // The first run ends between two level-ups and between two speed-ups.
            game.Wait(25.5f);
            DieToTheRevivePanel();
            // The video revive is used in this first run; the second death below checks that
            // restart gave it back.
            Press("video");
            Assert.True(WaitUntil(() => OnScreen("pause"), 2f));
            game.Wait(0.5f);
            Press("pause");
            // Restart from the pause panel acts within the same call: the panel closes, time runs,
            // the bear runs from the start, the first segment is at z 0 and the score is reset.
            Press("restart");
            Assert.False(GameManager.userInterface.pauseGamePanel.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);
            Assert.True(Z < 0.1f);
            Assert.Equal(0f, GameManager.worldManager.activeTrackSegments[0].transform.position.z);
            Assert.True(GameManager.gameStats.currentScore < 0.1f);
            // The new run levels up and speeds up on its own schedule.
            game.Wait(3f);
            Assert.Equal(0, GameRuntimeData.instance.currentDifficultyLevel);
            Assert.Equal(GameManager.gameConfig.levelConfig.startSpeed, GameRuntimeData.instance.currentSpeed);

            // The new run has its own revives, the video's among them.
            DieToTheRevivePanel();
            Assert.True(OnScreen("video"));
            // The revive count is the config default again, not one less for the video used in the
            // first run.
            Assert.Equal(GameManager.gameConfig.levelConfig.defaultReviveCount, GameManager.deathManager.revivesLeft);
            GiveUpTheRevive();
            // Restart from the busted panel resumes running at once, with the panel hidden.
            Press("restart");
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);
            Assert.False(GameManager.userInterface.bustedPanel.activeSelf);

            DieToTheRevivePanel();
            GiveUpTheRevive();
            Press("home");
            game.Wait(0.6f);
            // After 0.6 s home shows exactly these four buttons, compared sorted, with the bear
            // standing at z 0; StartRun then checks that a tap begins a new run.
            Assert.Equal(new[] { "exit", "settings", "shop", "taptostart" }, game.VisibleButtons().OrderBy(b => b));
            Assert.Equal(0, PlayerController.state & PlayerStates.RUN);
            Assert.Equal(0f, Z);
            StartRun();
        }

        [Fact]
        public void SoundAndMusicTogglesAreRememberedAtTheNextStart()
        {
            game.Wait(0.6f);
            Press("settings");
            Press("sound");
            Press("music");
            Assert.Equal(0f, MasterAudio.BusVolumes["Sounds"]);
            Assert.Equal(0f, MasterAudio.PlaylistVolume);

            // Marks the output length so only what the restarted session prints is searched.
            int mark = output.ToString().Length;
            Restart();
            string started = output.ToString().Substring(mark);
            // The last bus and playlist lines printed during the start must end with volume 0, so
            // the saved off settings were applied.
            Assert.EndsWith("volume 0", started.Split('\n').Last(l => l.Contains("[sound] bus Sounds")).Trim());
            Assert.EndsWith("volume 0", started.Split('\n').Last(l => l.Contains("[sound] playlist volume")).Trim());

            game.Wait(0.6f);
            Press("settings");
            Press("sound");
            Press("music");
            // Pressing both again sets both volumes back to 1, and the settings model reports both
            // on.
            Assert.Equal(1f, MasterAudio.BusVolumes["Sounds"]);
            Assert.Equal(1f, MasterAudio.PlaylistVolume);
            Assert.True(Model<SettingsStateModel>().SoundOn() && Model<SettingsStateModel>().MusicOn());
        }

        [Fact]
        public void PrivacyOpensThePolicyAndQuitSendsItsEventsOnceAndEnds()
        {
            game.Wait(0.6f);
            Press("settings");
            Press("privacy");
            // The privacy button opens the policy page exactly once.
            Assert.Equal(1, Printed("Application.OpenURL: http://www.publisher.example/privacy_policy.html"));

            // Counts the events sent so far, so only those sent by quit are checked.
            int sent = GameAnalytics.SentEvents.Count;
            Press("quit");
            Assert.True(game.Ended);
            string[] quitEvents = GameAnalytics.SentEvents.Skip(sent).ToArray();
            Assert.Single(quitEvents, e => e.StartsWith("progression Complete SessionLenght"));
            Assert.Single(quitEvents, e => e.StartsWith("progression Complete RunsPerSession"));
        }

        [Fact]
        public void BootAndTheStoresPlayGoToLevelThroughTheLoadingPanel()
        {
            // Boot lands on Level with the loading panel present but hidden.
            Assert.Equal("Level", Application.loadedLevelName);
            GameObject loading = GameManager.mainMenu.LoadingPanel;
            Assert.Equal("LoadingPanel", loading.name);
            Assert.False(loading.activeSelf);

            game.Wait(0.6f);
            Press("shop");
            Assert.Equal("ChoseCharacter", Application.loadedLevelName);
            Press("play");
            Assert.Equal("Level", Application.loadedLevelName);
            Assert.True(loading != null && !loading.activeSelf);
            // After shop and play, the panel is the same object as before the scene change and is
            // still hidden, and a run can start.
            Assert.Same(loading, GameManager.mainMenu.LoadingPanel);
            StartRun();
        }
    }
}
