/*
 * Tests the runner's moves from swipes and keys: lane steps, jump, roll, dive, stumbles at the
 * track edge, the camera's follow, shake and death view, the ranking of equal collisions, and how
 * swipes given during a move are queued. Each test starts a run and uses FreeSide to pick a side
 * lane with nothing ahead. A step toward that side from the middle lands in it, and a second step
 * hits the edge, which only makes the bear stumble.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SteeringTests : RunTest
    {
        /// <summary>
        /// Height of the character model rather than the controller; after a landing it reads 0 to
        /// three decimals.
        /// </summary>
        private static float Height => Player.playerCharacter.transform.position.y;

        [Fact]
        public void SwipesChangeLaneJumpRollAndDive()
        {
            StartRun();
            TrackLane side = FreeSide(5.2f, out string toward, out string back);
            game.Execute(toward);
            Assert.True(Stepped());
            Assert.Equal(side, Player.currentLane);
            game.Execute(back);
            Assert.True(Stepped());
            Assert.Equal(TrackLane.LANE_MIDDLE, Player.currentLane);
            // The D and A keys step right and left as swipes do; the short wait lets the key be
            // read on a frame before Stepped waits for the step to end.
            EngineHost.PressKey(side == TrackLane.LANE_RIGHT ? KeyCode.D : KeyCode.A);
            game.Wait(0.05f);
            Assert.True(Stepped());
            Assert.Equal(side, Player.currentLane);
            // Once the step ends, the bear sits on the lane's own x to three decimals.
            Assert.Equal(WayPointGrid.GetLaneX(side), Player.transform.position.x, 3);

            // The jump follows the curve to its height and lands.
            game.Execute("up");
            // top keeps the highest Height seen over the frames. The wait passes only once the
            // bear has risen above 0 and is on the GROUND again, so a check made before takeoff
            // cannot pass.
            float top = 0f;
            Assert.True(WaitUntil(() => (top = System.Math.Max(top, Height)) > 0f && Is(PlayerStates.GROUND), 1f));
            // The peak must reach at least 0.45 and may pass the configured jump height by no more
            // than 0.01.
            Assert.InRange(top, 0.45f, GameManager.playerConfig.defaultJumpHeight + 0.01f);
            Assert.Equal(0f, Height, 3);

            // The roll halves the colliders for its time.
            game.Execute("down");
            Assert.True(Is(PlayerStates.ROLL));
            // The roll scales the collider parent to half height, which makes the forward collider
            // 0.15 high in world space.
            Assert.Equal(0.5f, Player.playerCharacter.colliders.localScale.y);
            Assert.Equal(0.15f, Player.playerCharacter.forwardCollider.GetComponent<Collider>().bounds.size.y, 3);
            game.Wait(GameManager.playerConfig.rollingTime);
            Assert.False(Is(PlayerStates.ROLL));
            Assert.Equal(1f, Player.playerCharacter.colliders.localScale.y);

            // A roll in the air ends the jump and dives down long before the jump would land.
            game.Execute("up");
            // The dive is timed from the jump's start.
            float started = Time.time;
            Assert.True(WaitUntil(() => Height > 0.3f, 0.3f));
            game.Execute("down");
            // A down swipe in the air sets ROLL and FALL together and clears JUMP.
            Assert.True(Is(PlayerStates.ROLL) && Is(PlayerStates.FALL) && !Is(PlayerStates.JUMP));
            Assert.True(WaitUntil(() => Is(PlayerStates.GROUND), 0.3f));
            // Landing must come within 70% of the jump duration, so under 0.7 s for a 1 s jump.
            Assert.True(Time.time - started < GameManager.playerConfig.defaultJumpDuration * 0.7f);

            // At the edge a swipe only staggers, and the chasing girls catch the bear.
            game.Execute(toward);
            // The bear is already in the side lane, so this swipe hits the edge: the lane stays
            // the same and one stumble line is printed. With the chasers in CHASE, this stumble is
            // a catch.
            Assert.Equal(side, Player.currentLane);
            Assert.Equal(1, Printed("player-stumble"));
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
        }

        [Fact]
        public void CameraFollowsShakesOnAStumbleAndTakesTheDeathView()
        {
            StartRun();
            Transform camera = Camera.main.transform;
            // A short flight sends the chasers back, so the next stumble is not yet caught.
            EngineHost.PressKey(KeyCode.Q);
            // Q starts the flight and R ends it 0.2 s later. The wait ends once the bear is
            // grounded and not flying, with the chasers left in READY, so the first stumble below
            // only brings them to CHASE.
            game.Wait(0.2f);
            EngineHost.PressKey(KeyCode.R);
            Assert.True(WaitUntil(() => Is(PlayerStates.GROUND) && !Is(PlayerStates.FLY), 2f));
            Assert.Equal(ChaserState.READY, GameManager.npcBase.chaser.currentState);
            Assert.Equal(CameraState.FOLLOW, CameraController.currentState);
            // In follow mode the bear stays 0.8 to 1.2 ahead of the camera in z.
            Assert.InRange(Z - camera.position.z, 0.8f, 1.2f);

            TrackLane side = FreeSide(2f, out string toward, out string _);
            game.Execute(toward);
            // The camera's x follows only part of the lane offset, the lane x times the follow
            // rate: lane x 1 at rate 0.5 gives 0.5. The camera must come within 0.03 of that x
            // inside 2 s.
            float x = WayPointGrid.GetLaneX(side) * GameManager.gameConfig.levelConfig.cameraXFollowRate;
            Assert.True(WaitUntil(() => Mathf.Abs(camera.position.x - x) < 0.03f, 2f));
            Assert.InRange(Z - camera.position.z, 0.8f, 1.2f);

            // At the edge the swipe staggers: the chasers come closer and the camera shakes a while.
            game.Execute(toward);
            Assert.Equal(side, Player.currentLane);
            Assert.Equal(1, Printed("player-stumble"));
            // From READY, a stumble moves the chasers to CHASE and starts a non-zero shake offset.
            // The offset must return to zero within half a second while the camera keeps
            // following.
            Assert.Equal(ChaserState.CHASE, GameManager.npcBase.chaser.currentState);
            Assert.NotEqual(Vector3.zero, CameraController.instance.currentShakeOffset);
            Assert.True(WaitUntil(() => CameraController.instance.currentShakeOffset == Vector3.zero, 0.5f));
            Assert.Equal(CameraState.FOLLOW, CameraController.currentState);

            // Staggering again while chased is caught: the camera holds, then turns to the bear.
            game.Execute(toward);
            // A second stumble while chased is a catch and switches the camera to DEATH. For 90%
            // of the configured death wait, the camera must not move at all.
            Assert.Equal(ChaserState.CATCH, GameManager.npcBase.chaser.currentState);
            Assert.Equal(CameraState.DEATH, CameraController.currentState);
            Vector3 held = camera.position;
            game.Wait(GameManager.gameConfig.levelConfig.cameraDeathWaitTime * 0.9f);
            Assert.Equal(held, camera.position);
            game.Wait(1f);
            // A second later the camera has moved forward in z and looks at the follow target; a
            // dot product above 0.9998 allows about one degree of error.
            Vector3 toBear = CameraController.instance.followTarget.position - camera.position;
            Assert.True(Vector3.Dot(camera.forward, toBear.normalized) > 0.9998f);
            Assert.True(camera.position.z > held.z);
        }

        /// <summary>Two hits of one kind in a lane change each ranked before the other.</summary>
        [Fact]
        public void HitsOfOneKindInALaneChangeRankAlike()
        {
            StartRun();
            Collider detector = Player.playerCharacter.forwardCollider.GetComponent<Collider>();
            // A pig 3 ahead and a barrel 5 ahead in the middle lane give two different colliders
            // to rank.
            Collider pig = Track.Obstacle(ObstacleType.OBSTACLE_PIG_01, TrackLane.LANE_MIDDLE, 3f).collider;
            Collider barrel = Track.Obstacle(ObstacleType.OBSTACLE_BARREL, TrackLane.LANE_MIDDLE, 5f).collider;
            FreeSide(2f, out string toward, out string back);
            foreach (string swipe in new[] { toward, back })
            {
                game.Execute(swipe);
                Assert.True(Is(PlayerStates.STEP_LEFT) || Is(PlayerStates.STEP_RIGHT));
                // Compare must return 0 for a hit against itself and for both orders of the two
                // hits. This is checked during the step out and the step back, for the step's own
                // side direction and for BACKWARDS.
                foreach (Direction kind in new[] { swipe == "left" ? Direction.LEFT : Direction.RIGHT, Direction.BACKWARDS })
                {
                    CollisionInfo one = new CollisionInfo(detector, pig, kind), other = new CollisionInfo(detector, barrel, kind);
                    Assert.Equal(0, Player.playerCharacter.Compare(one, one));
                    Assert.Equal(0, Player.playerCharacter.Compare(one, other));
                    Assert.Equal(0, Player.playerCharacter.Compare(other, one));
                }
                Assert.True(Stepped());
            }
        }

        [Fact]
        public void SwipesDuringAMoveWaitForItsEnd()
        {
            StartRun();
            TrackLane side = FreeSide(4.5f, out string toward, out string back);
            game.Execute(toward);
            Assert.True(Stepped());

            // Up late in a jump jumps again on landing; up early in one is dropped.
            game.Execute("up");
            // An up given after 0.6 s of jump time is held. It starts a new jump within 0.05 s of
            // landing.
            Assert.True(WaitUntil(() => Player.currentJumpTime > 0.6f, 1f));
            game.Execute("up");
            Assert.True(WaitUntil(() => Is(PlayerStates.GROUND), 0.5f));
            Assert.True(WaitUntil(() => Is(PlayerStates.JUMP), 0.05f));
            // An up given under 0.4 s into that jump is dropped, so 0.1 s after the next landing
            // no jump has started.
            game.Execute("up");
            Assert.True(Player.currentJumpTime < 0.4f);
            Assert.True(WaitUntil(() => Is(PlayerStates.GROUND), 1f));
            game.Wait(0.1f);
            Assert.False(Is(PlayerStates.JUMP));

            // Swipes during a lane change wait for it, and only the last one counts.
            game.Execute(back);
            game.Execute(back);
            game.Execute(toward);
            // middle latches to true the first time the lane reads MIDDLE. The wait passes only if
            // the bear passed through the middle and then settled in the side lane. That shows the
            // later swipes waited for each step and the final toward swipe decided the lane, with
            // no stumble printed on the way.
            bool middle = false;
            Assert.True(WaitUntil(() => (middle |= Player.currentLane == TrackLane.LANE_MIDDLE) && Player.currentLane == side && !Is(PlayerStates.STEP_LEFT) && !Is(PlayerStates.STEP_RIGHT), 1f));
            game.Wait(0.1f);
            Assert.Equal(side, Player.currentLane);
            Assert.Equal(0, Printed("player-stumble"));
        }
    }
}
