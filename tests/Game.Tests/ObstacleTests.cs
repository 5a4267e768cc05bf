using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Obstacles of the seeded track: a barrel (soft, z 4) and a hurdle (hard, right lane, z 5.5) on
    /// VillageCastle; on VillageGranny (from z 8) a maypole (hard, left lane, z 10) and the granny
    /// (soft, right lane, z 12), who walks into the player's lane when it comes near; then a second
    /// VillageCastle from z 14 with its barrel at z 18.
    /// </summary>
    public class ObstacleTests : GameTest
    {
        [Fact]
        public void SoftHitsStaggerTheRunnerUntilTheChasersCatchIt()
        {
            StartRun();
            MovableObstacle granny = GameManager.worldManager.activeTrackSegments[1].GetComponentInChildren<MovableObstacle>();
            Assert.True(WaitUntil(() => granny.isTriggered, 5f));
            Assert.InRange(Track.Z, 8.5f, 9f);
            Assert.True(WaitUntil(() => !granny.isTriggered, 1f));
            Assert.Equal(0f, granny.transform.position.x, 1);
            Assert.True(WaitUntil(() => GameManager.npcBase.chaser.currentState == ChaserState.READY, 1f));

            Assert.True(WaitUntil(() => GameManager.npcBase.chaser.currentState == ChaserState.CHASE, 2f));
            Assert.Contains("[sound] bump_villager", output.ToString());
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);

            Assert.True(WaitUntil(() => Track.Z > 14.2f, 2f));
            game.Execute("left");
            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) == 0, 3f));
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
            Assert.InRange(Track.Z, 17.5f, 18f);
            Assert.Contains("[sound] bump_wood", output.ToString());
            Assert.True(WaitUntil(() => GameManager.userInterface.isInRevive, 2f));
        }

        [Fact]
        public void HardObstaclesKillHeadOnBumpFromTheSideAndBounceFromAbove()
        {
            StartRun();
            game.Execute("right");
            Assert.True(WaitUntil(() => Track.Z > 4.6f, 3f));
            game.Execute("up");
            Assert.True(WaitUntil(() => Track.Sounds(output, "bounce_wood").Any(), 1f));
            Assert.True(Track.PeakOver(0.5f) > 0.6f);
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);

            Restart();
            StartRun();
            Assert.True(WaitUntil(() => Track.Z > 9.8f, 6f));
            game.Execute("left");
            game.Wait(0.2f);
            Assert.Single(Track.Sounds(output, "bump_wood"));
            Assert.Equal(TrackLane.LANE_MIDDLE, PlayerController.instance.currentLane);
            Assert.Equal(0f, PlayerController.instance.transform.position.x, 2);

            Restart();
            StartRun();
            Assert.True(WaitUntil(() => Track.Z > 7.4f, 5f));
            game.Execute("left");
            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) == 0, 2f));
            Assert.EndsWith("[sound] death_wood\n[sound] hit_wood\n", output.ToString().Replace("\r", ""));
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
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
