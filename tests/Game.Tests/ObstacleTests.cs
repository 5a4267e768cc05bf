using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Obstacles put on the seeded track: its first segment, VillagePigs (to z 6), has a pig in the
    /// middle lane (z 2.5) and a barrel in the left lane (z 4); VillageStroll follows with a barrel
    /// in the left lane (z 8.5) and a double-honey power-up in the middle (z 10.5).
    /// </summary>
    public class ObstacleTests : GameTest
    {
        [Fact]
        public void SoftHitsStaggerTheRunnerUntilTheChasersCatchIt()
        {
            StartRun();
            Assert.True(WaitUntil(() => Track.Z > 6.2f, 4f));
            // The granny comes out once as the bear passes, walks into its lane and stops there.
            MovableObstacle granny = (MovableObstacle)Track.Obstacle(ObstacleType.OBSTACLE_GRANNY, TrackLane.LANE_RIGHT, 11.5f);
            Assert.True(WaitUntil(() => granny.isTriggered, 2f));
            Assert.InRange(Track.Z, 8.2f, 8.6f);
            Assert.True(WaitUntil(() => !granny.isTriggered, 1f));
            Assert.Equal(0f, granny.transform.position.x, 1);
            Assert.True(WaitUntil(() => GameManager.npcBase.chaser.currentState == ChaserState.READY, 1f));

            Assert.True(WaitUntil(() => GameManager.npcBase.chaser.currentState == ChaserState.CHASE, 2f));
            Assert.Contains("[sound] bump_villager", output.ToString());
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);
            Assert.Single(Track.Sounds(output, "granny_hey"));

            // One already in the bear's lane stays in it, and the next stagger is caught.
            Assert.True(WaitUntil(() => Track.Z > 12.2f, 2f));
            granny = (MovableObstacle)Track.Obstacle(ObstacleType.OBSTACLE_GRANNY, TrackLane.LANE_MIDDLE, 17f);
            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) == 0, 3f));
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
            Assert.InRange(Track.Z, 16.5f, 17f);
            Assert.Equal(0f, granny.transform.position.x, 1);
            Assert.Equal(2, Track.Sounds(output, "granny_hey").Count());
            Assert.True(WaitUntil(() => GameManager.userInterface.isInRevive, 2f));
        }

        [Fact]
        public void HardObstaclesKillHeadOnBumpFromTheSideAndBounceFromAbove()
        {
            StartRun();
            Track.Obstacle(ObstacleType.OBSTACLE_HURDLE, TrackLane.LANE_RIGHT, 5.5f);
            game.Execute("right");
            Assert.True(WaitUntil(() => Track.Z > 4.6f, 3f));
            game.Execute("up");
            Assert.True(WaitUntil(() => Track.Sounds(output, "bounce_wood").Any(), 1f));
            Assert.True(Track.PeakOver(0.5f) > 0.6f);
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);

            // Once the chasers hold back, so the bump is not caught.
            Restart();
            StartRun();
            Assert.True(WaitUntil(() => GameManager.npcBase.chaser.currentState == ChaserState.READY, 6f));
            float z = Track.Z + 1f;
            Track.Obstacle(ObstacleType.OBSTACLE_MAYPOLE, TrackLane.LANE_RIGHT, z);
            Assert.True(WaitUntil(() => Track.Z > z - 0.2f, 1f));
            game.Execute("right");
            game.Wait(0.2f);
            Assert.Single(Track.Sounds(output, "bump_wood"));
            Assert.Equal(TrackLane.LANE_MIDDLE, PlayerController.instance.currentLane);
            Assert.Equal(0f, PlayerController.instance.transform.position.x, 2);

            // Thin ones too: a hurdle met head-on kills.
            Restart();
            StartRun();
            Track.Obstacle(ObstacleType.OBSTACLE_HURDLE, TrackLane.LANE_RIGHT, 5.5f);
            game.Execute("right");
            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) == 0, 3f));
            Assert.EndsWith("[sound] death_wood\n[sound] hit_wood\n", output.ToString().Replace("\r", ""));
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
        }

        /// <summary>Leaving a ramp's end was taken for a landing on it, which bumps.</summary>
        [Fact]
        public void RampsAreRunUpAndLeftAtNoCost()
        {
            // The stand ramp is in the middle lane from z 2 to 4.25, 0.6 high.
            Track.Lay("VillageStandRamp");
            StartRun();
            Assert.True(WaitUntil(() => Track.Height > 0.55f, 2f));
            Assert.True(WaitUntil(() => Track.Z > 5f && (PlayerController.state & PlayerStates.GROUND) != 0, 2f));
            Assert.Equal(0f, Track.Height);
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);
            Assert.Empty(Track.Sounds(output, "obstacle-bump"));
            Assert.DoesNotContain("player-stumble", output.ToString());
        }

        /// <summary>
        /// A hit that comes in the frame its obstacle goes back to the pool (as a rush's end sends
        /// bounce obstacles back) is dropped; it used to throw every frame and stop the run.
        /// </summary>
        [Fact]
        public void AHitOnAnObstacleSentBackToThePoolIsDropped()
        {
            StartRun();
            ObstacleObject pig = Track.Obstacle(ObstacleType.OBSTACLE_PIG_01, TrackLane.LANE_MIDDLE, 3f);
            PlayerCharacter character = PlayerController.instance.playerCharacter;
            character.CollisionEnter(character.downCollider.collider, pig.collider, Direction.DOWN);
            pig.locator.Deactivate();

            float z = Track.Z;
            game.Wait(0.5f);
            Assert.DoesNotContain("Exception", output.ToString());
            Assert.Empty(character.collisionInfoStack);
            Assert.True(Track.Z > z + 0.5f);
        }
    }
}
