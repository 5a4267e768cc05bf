using System.Linq;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the run tests share: the runner's state and a look down a lane ahead.</summary>
    public abstract class RunTest : GameTest
    {
        protected static PlayerController Player => PlayerController.instance;
        protected static float Z => Player.transform.position.z;

        protected static bool Is(int flag)
        {
            return (PlayerController.state & flag) == flag;
        }

        /// <summary>
        /// True when the runner could go that far down the lane without meeting anything: no
        /// obstacle or pickup there, no raised waypoint, and no moving obstacle in any lane.
        /// </summary>
        protected static bool Clear(TrackLane lane, float ahead)
        {
            Bounds path = new Bounds(new Vector3(WayPointGrid.GetLaneX(lane), 0.5f, Z + ahead / 2f), new Vector3(0.4f, 1f, ahead + 0.5f));
            return !EngineHost.SceneObjects.Where(o => o.activeInHierarchy).Any(o =>
            {
                Collider c = o.GetComponent<Collider>();
                WayPoint point = o.GetComponent<WayPoint>();
                if (point != null)
                {
                    return point.transitionType != TransitionType.COMMON && path.Intersects(new Bounds(Vector3.Scale(o.transform.position, new Vector3(1f, 0f, 1f)) + Vector3.up * 0.5f, Vector3.one * 0.01f));
                }
                bool blocks = c != null && c.enabled && (o.layer == Scenes.ObstacleLayer || o.layer == Scenes.PickupLayer)
                    && o.GetComponent<ObstacleTrigger>() == null && o.GetComponent<Play3DSoundOnTrigger>() == null;
                Bounds b = blocks ? c.bounds : new Bounds();
                b.size = o.GetComponentInParent<MovableObstacle>() != null ? new Vector3(3f, b.size.y, b.size.z) : b.size;
                return blocks && path.Intersects(b);
            });
        }

        /// <summary>The side lane that is free for that far ahead, and the swipes toward it and back.</summary>
        protected static TrackLane FreeSide(float ahead, out string toward, out string back)
        {
            TrackLane side = Clear(TrackLane.LANE_RIGHT, ahead) ? TrackLane.LANE_RIGHT : TrackLane.LANE_LEFT;
            Assert.True(Clear(side, ahead), "no free side lane on this track");
            toward = side == TrackLane.LANE_RIGHT ? "right" : "left";
            back = side == TrackLane.LANE_RIGHT ? "left" : "right";
            return side;
        }

        protected bool Stepped()
        {
            return WaitUntil(() => !Is(PlayerStates.STEP_LEFT) && !Is(PlayerStates.STEP_RIGHT), 0.5f);
        }

        /// <summary>How often the game printed a line that holds the text.</summary>
        protected int Printed(string text, int from = 0)
        {
            return Regex.Matches(output.ToString().Substring(from), Regex.Escape(text)).Count;
        }
    }

    public class RunTests : RunTest
    {
        [Fact]
        public void TapStartsTheRunAfterTheIntro()
        {
            game.Tap();
            game.Wait(1f);
            Assert.True(GameManager.userInterface.mainMenuPanel.activeSelf);
            Assert.False(Is(PlayerStates.RUN));

            game.Tap();
            Assert.False(GameManager.userInterface.mainMenuPanel.activeSelf);
            game.Wait(1.3f);
            Assert.False(Is(PlayerStates.RUN));
            Assert.Equal(ChaserState.INTRO, GameManager.npcBase.chaser.currentState);
            Assert.True(WaitUntil(() => Is(PlayerStates.RUN), 0.4f));
            Assert.Equal(ChaserState.CHASE, GameManager.npcBase.chaser.currentState);
            Assert.False(GameManager.userInterface.backgroundScreen.activeSelf);
            Assert.False(GameManager.userInterface.pauseHudButton.activeSelf);

            float z = Z;
            game.Wait(1f);
            Assert.True(Z > z + 1.5f);
            Assert.Equal(CameraState.FOLLOW, CameraController.currentState);
            UISlideElement pause = GameManager.uISlideSystem.pauseButton;
            Assert.True(pause.slideElement.gameObject.activeSelf);
            Assert.Equal(pause.activePosition.position, pause.slideElement.position);
            Assert.Contains("pause", game.VisibleButtons());
        }

        [Fact]
        public void ScoreFollowsTheDistanceAndASavedHighScoreIsCelebratedOnce()
        {
            // A first run: the score is the distance at the first level, until the bear is caught
            // staggering at the edge.
            StartRun();
            float z = Z;
            game.Wait(0.5f);
            Assert.Equal(Z - z, GameManager.gameStats.currentScore, 0.01);
            Assert.Equal(((int)GameManager.gameStats.currentScore).ToString(), GameManager.userInterface.HighScoreText.text);
            FreeSide(1.5f, out string toward, out string _);
            game.Execute(toward);
            Assert.True(Stepped());
            game.Execute(toward);
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
            int score = (int)GameManager.gameStats.currentScore;
            Assert.Equal(0, Printed("[rate-us]"));
            Assert.True(WaitUntil(() => GameManager.gameStats.progressStateModel.GetTopScore() == score, 10f));

            // The menu of the next start shows it; passing it celebrates once.
            Restart();
            Assert.Equal(score.ToString(), GameManager.userInterface.HighScoreText.text);
            int from = output.ToString().Length;
            NewHighScoreAnimation label = GameManager.userInterface.highScoreLabelScript;
            StartRun();
            Assert.False(label.NewScoreAchievedLabel.gameObject.activeSelf);
            Assert.True(WaitUntil(() => GameManager.gameStats.currentScore >= score, 5f));
            Assert.Equal(1, Printed("[rate-us]", from));
            Assert.True(label.NewScoreAchievedLabel.gameObject.activeSelf && label.CrownImage.gameObject.activeSelf);
            Assert.True(label.ConfettiLeftSFX.isPlaying && label.WhiteFlashSFX.gameObject.activeSelf);
            game.Wait(label.AnimDuration + 1f);
            Assert.Equal(1, Printed("[rate-us]", from));
            Assert.False(label.NewScoreAchievedLabel.gameObject.activeSelf);
            Assert.True(label.CrownImage.gameObject.activeSelf);
        }

        /// <summary>Chasers that fall back to READY close in for about a second, then wait.</summary>
        [Fact]
        public void ChasersCloseInForASecondWhenTheyFallBackToReady()
        {
            StartRun();
            // The game's debug key Q starts the chickens' flight, which sends the chasers to READY.
            EngineHost.PressKey(KeyCode.Q);
            Assert.True(WaitUntil(() => GameManager.npcBase.chaser.currentState == ChaserState.READY, 1f));
            Transform chaser = GameManager.npcBase.chaser.Beechez[0].ChaserAnimator.transform;
            float z = chaser.position.z;
            game.Wait(1.1f);
            Assert.True(chaser.position.z > z + 0.2f);
            z = chaser.position.z;
            game.Wait(0.5f);
            Assert.Equal(z, chaser.position.z);
        }
    }
}
