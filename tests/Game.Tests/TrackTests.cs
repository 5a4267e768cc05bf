/*
 * Tests the endless track while the bear flies over it. Segments are laid end to end ahead and
 * then recycled, speed and difficulty rise over time, zones change through bridge segments, the
 * score grows with the level, and reused segments spawn fresh obstacles, scenery, honey and
 * power-ups. FlyUntil keeps the run alive through long waits and runs a given check after every
 * frame. Each check asserts as it goes and returns whether its goal has been reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TrackTests : RunTest
    {
        private static WorldManager World => GameManager.worldManager;
        private static GameRuntimeData Runtime => GameRuntimeData.instance;

        /// <summary>
        /// Runs frames with the bear kept in the air by the game's fly key, so nothing on the track
        /// ends the run, until the check after a frame holds or the time is up.
        /// </summary>
        private bool FlyUntil(Func<bool> done, float seconds)
        {
            return WaitUntil(() =>
            {
                // Each frame first requires the run to still be going, then presses Q again
                // whenever the flight has ended, so flights are chained for the whole wait.
                Assert.True(Is(PlayerStates.RUN));
                if (!Is(PlayerStates.FLY))
                {
                    EngineHost.PressKey(KeyCode.Q);
                }
                return done();
            }, seconds);
        }

        [Fact]
        public void TrackKeepsComingAndChangesZone()
        {
            StartRun();
            Assert.All(World.activeTrackSegments, s => Assert.Equal(0, s.difficultyLevel));
            TrackSegment first = World.activeTrackSegments[0];
            int shifts = 0;
            // levelUp is the time the first level-up is due: now plus the configured level-up
            // time.
            float startSpeed = Runtime.currentSpeed, levelUp = Time.time + GameManager.gameConfig.levelConfig.levelUpTime;
            // After every frame: the player is on the first segment and the rest lie end to end
            // ahead; the segment left behind went back to the pool (or already came round again).
            Func<bool> track = () =>
            {
                List<TrackSegment> laid = World.activeTrackSegments;
                // When the front segment changes, the old front must be inactive or already
                // re-laid as the last segment; shifts counts these changes.
                if (laid[0] != first)
                {
                    Assert.True(!first.gameObject.activeSelf || laid[laid.Count - 1] == first);
                    first = laid[0];
                    shifts++;
                }
                Assert.Equal(WorldManager.segmentCount, laid.Count);
                Assert.Same(laid[0], PlayerController.currentTrackSegment);
                for (int i = 1; i < laid.Count; i++)
                {
                    // Each segment must start where the one before it ends: a segment at z 0 with
                    // length 40 puts the next at z 40, to three decimals.
                    Assert.Equal(laid[i - 1].transform.position.z + laid[i - 1].segmentLength, laid[i].transform.position.z, 3);
                }
                return true;
            };
            // Flying 0.1 s past levelUp must raise the difficulty to 1 and the speed by at least
            // two increments.
            Assert.True(FlyUntil(() => track() && Time.time > levelUp + 0.1f, 40f));
            Assert.True(Runtime.currentSpeed >= startSpeed + 2 * GameManager.gameConfig.levelConfig.speedIncrement);
            Assert.Equal(1, Runtime.currentDifficultyLevel);

            // Each zone lasts under a minute: a bridge comes, then only the other zone's segments.
            TrackSegment bridge = null;
            foreach (TransitionSegmentType type in new[] { TransitionSegmentType.VILLAGE_TO_FOREST, TransitionSegmentType.FOREST_TO_VILLAGE })
            {
                // previous holds the bridge found in the last round so the search skips it.
                // Segments before the new bridge, apart from the old one, must belong to the zone
                // being left. Once the new bridge is the front segment, every segment after it
                // must belong to the new zone.
                TrackSegment previous = bridge;
                Assert.True(FlyUntil(() => track() && (bridge = World.activeTrackSegments.FirstOrDefault(s => s is TransitionTrackSegment && s != previous)) != null, 65f));
                Assert.Equal(type, ((TransitionTrackSegment)bridge).type);
                string from = type == TransitionSegmentType.VILLAGE_TO_FOREST ? WorldManager.villageZone : WorldManager.forestZone;
                string to = type == TransitionSegmentType.VILLAGE_TO_FOREST ? WorldManager.forestZone : WorldManager.villageZone;
                Assert.All(World.activeTrackSegments.TakeWhile(s => s != bridge).Where(s => s != previous), s => Assert.Equal(from, s.zone));
                Assert.True(FlyUntil(() => track() && World.activeTrackSegments[0] == bridge, 30f));
                Assert.All(World.activeTrackSegments.Skip(1), s => Assert.Equal(to, s.zone));
            }
            // After both bridges the track has shifted over 30 times, and speed and difficulty
            // have reached their configured maxima.
            Assert.True(shifts > 30);
            Assert.Equal(GameManager.gameConfig.levelConfig.maxSpeed, Runtime.currentSpeed);
            Assert.Equal(GameManager.gameConfig.levelConfig.maxDifficultyLevel, Runtime.currentDifficultyLevel);

            // Score follows the distance by the level's multiplier.
            float score = GameManager.gameStats.currentScore, z = Z;
            game.Wait(0.5f);
            // multiplier = 1 + increment × level: an increment of 0.5 at level 2 gives 2, so 10
            // units run add 20 to the score.
            float multiplier = 1f + GameManager.gameConfig.levelConfig.multiplierLevelIncrement * Runtime.currentDifficultyLevel;
            Assert.Equal((Z - z) * multiplier, GameManager.gameStats.currentScore - score, 0.01);
            Assert.Equal(((int)GameManager.gameStats.currentScore).ToString(), GameManager.userInterface.HighScoreText.text);

            // A new run's track is laid at the first level again.
            Assert.True(game.Press("pause"));
            Assert.True(game.Press("restart"));
            // Once restarted, every laid segment is back at difficulty 0.
            Assert.All(World.activeTrackSegments, s => Assert.Equal(0, s.difficultyLevel));
        }

        [Fact]
        public void ReusedSegmentsSpawnTheirContentAfresh()
        {
            StartRun();
            // seen holds every segment met, so a new last segment that is already in it counts as
            // reused.
            HashSet<TrackSegment> seen = new HashSet<TrackSegment>(World.activeTrackSegments);
            TrackSegment last = World.activeTrackSegments.Last(), left = World.activeTrackSegments[0];
            // granted + cooldown equals the last power-up time, so the first power-up is expected
            // as soon as the clock reaches that time.
            float cooldown = GameManager.gameConfig.levelConfig.powerUpCooldown, granted = Runtime.powerupTimestamp - cooldown;
            int reused = 0, pickups = 0;
            Assert.True(FlyUntil(() =>
            {
                // After the old front has been released, none of its locators may still hold a
                // spawned obstacle or honey.
                if (left != World.activeTrackSegments[0] && !left.gameObject.activeSelf)
                {
                    // What the segment left behind carried went back to the pools.
                    Assert.All(left.poolableSegmentItems.OfType<RandomObstacleSpawnLocator>(), l => Assert.Null(l.spawnedObject));
                    Assert.All(left.poolableSegmentItems.OfType<CurrencySpawnLocator>(), l => Assert.Empty(l.spawnedObjects));
                }
                left = World.activeTrackSegments[0];
                TrackSegment segment = World.activeTrackSegments.Last();
                // Only a newly appended last segment is checked, and only once.
                if (segment == last)
                {
                    return false;
                }
                last = segment;
                reused += seen.Add(segment) ? 0 : 1;
                foreach (PoolableSegmentItem item in segment.poolableSegmentItems)
                {
                    PoolableAdapter spawned = (item as RandomObstacleSpawnLocator)?.spawnedObject ?? (PoolableAdapter)(item as RandomScenerySpawnLocator)?.spawnedObject;
                    if (item is RandomObstacleSpawnLocator || item is RandomScenerySpawnLocator)
                    {
                        // Obstacle and scenery locators must have their spawned object active and
                        // parented under the locator.
                        Assert.True(spawned.gameObject.activeInHierarchy && spawned.transform.parent == item.transform);
                    }
                    if (item is SoftCurrencyLine honey)
                    {
                        // A honey line must have one active child for each offset.
                        Assert.Equal(honey.offsets.Count, honey.spawnedObjects.Count(j => j.activeInHierarchy && j.transform.parent == honey.transform));
                    }
                    if (item is RandomPickupSpawnLocator pickup)
                    {
                        // A power-up comes only once the cooldown since the last one is over.
                        Assert.Equal(Time.time >= granted + cooldown, pickup.spawnedObject != null);
                        granted = pickup.spawnedObject != null ? Time.time : granted;
                        pickups += pickup.spawnedObject != null ? 1 : 0;
                    }
                }
                // The wait ends once three reused segments and two power-ups have been seen.
                return reused >= 3 && pickups >= 2;
            }, 60f));
        }
    }
}
