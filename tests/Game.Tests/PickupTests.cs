using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Honey, hearts and power-ups on the first segment of the seeded track: VillagePigs, with six
    /// jars in the left lane (z 0.5 to 2.2) before a barrel (z 4), nine in the right lane (z 2 to
    /// 4.7) and a pig in the middle (z 2.5); then VillageStroll from z 6, with seven jars in the
    /// middle (z 6.5 to 8.6) and a double-honey power-up (z 10.5).
    /// </summary>
    public class PickupTests : MenuGameTest
    {
        [Fact]
        public void HoneyAndHeartsAddToTheRunOnTheHud()
        {
            StartRun();
            Track.Currency(CurrencyType.CURRENCY_HARD, TrackLane.LANE_LEFT, 3.2f);
            game.Execute("left");
            Assert.True(WaitUntil(() => Track.Z > 3.5f, 3f));

            string screen = game.Show();
            Assert.Contains("honey \"6\"", screen);
            Assert.Contains("hearts 1,", screen);
            Assert.Equal(6f / 50f, GameManager.userInterface.honeyRushFillBar.fillAmount, 4);
        }

        [Fact]
        public void FullHoneyBarStartsARushThatSmashesObstaclesAndRunsOut()
        {
            StartRun();
            game.Execute("left");
            Track.Currency(CurrencyType.CURRENCY_SOFT, TrackLane.LANE_LEFT, 0.8f, 44, 0.06f);
            ObstacleObject barrel = PlayerController.currentTrackSegment.GetComponentsInChildren<ObstacleObject>().First(o => o.obstacleType == ObstacleType.OBSTACLE_BARREL);

            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUSH) != 0, 3f));
            Assert.Equal(5f, GameRuntimeData.GetFinalCurrentSpeed(true));
            Assert.True(WaitUntil(() => barrel.isThrown, 1f));
            game.Wait(2f);
            Assert.InRange(GameManager.userInterface.honeyRushGlowingFillBar.fillAmount, 0.4f, 0.7f);

            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUSH) == 0, 3.5f));
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);
            Assert.Equal(2f, GameRuntimeData.GetFinalCurrentSpeed(true));
            Assert.Equal(0f, GameManager.userInterface.honeyRushFillBar.fillAmount);
        }

        [Fact]
        public void MagnetPullsHoneyAndDoubleHoneyCountsEachJarTwiceUntilTheyRunOut()
        {
            StartRun();
            Track.Pickup(PickupType.PICKUP_MAGNET, TrackLane.LANE_MIDDLE, 0.4f);
            Assert.True(WaitUntil(() => Track.Z > 2f, 2f));
            Assert.Equal(14, GameManager.gameStats.currentSoftCurrencyCount);

            // A jar the magnet brings to the bear's centre is taken there; a heart taken is let go.
            for (int i = 0; i < 8; i++)
            {
                GameObject jar = Track.Currency(CurrencyType.CURRENCY_SOFT, TrackLane.LANE_MIDDLE, Track.Z);
                game.Wait(0.2f);
                Assert.False(jar.activeSelf);
            }
            GameObject heart = Track.Currency(CurrencyType.CURRENCY_HARD, TrackLane.LANE_LEFT, Track.Z + 0.5f);
            Assert.True(WaitUntil(() => !heart.activeSelf, 1f));
            Assert.DoesNotContain(Magnet.instance.affectedCurrency, t => t == heart.transform);

            // VillageStroll's double-honey power-up (z 10.5).
            Assert.True(WaitUntil(() => GameManager.powerUps.doubleCurrencyPowerupActive, 3f));
            int honey = GameManager.gameStats.currentSoftCurrencyCount;
            float jars = GameManager.powerUps.softCurrencyCollected;
            Assert.True(WaitUntil(() => Track.Z > 14.5f, 3f));
            Assert.Equal(2 * (GameManager.powerUps.softCurrencyCollected - jars), GameManager.gameStats.currentSoftCurrencyCount - honey);
            Assert.True(GameManager.gameStats.currentSoftCurrencyCount - honey >= 10);
            Assert.Equal(new[] { "Bear_DoubleHoney", "Bear_Magnet" }, Track.Effects().OrderBy(e => e));

            Assert.True(WaitUntil(() => !GameManager.powerUps.magnetPowerupActive, 3f));
            Assert.Equal(new[] { "Bear_DoubleHoney" }, Track.Effects());
            Assert.True(WaitUntil(() => !GameManager.powerUps.doubleCurrencyPowerupActive, 6f));
            Assert.Empty(Track.Effects());
            Assert.False(Magnet.instance.magnetField.enabled);
        }

        /// <summary>The magnet freed its effect on the death but kept it, so the next one showed none.</summary>
        [Fact]
        public void NextMagnetAfterARevivedDeathShowsItsEffectAgain()
        {
            StartRun();
            Track.Pickup(PickupType.PICKUP_MAGNET, TrackLane.LANE_MIDDLE, 0.4f);
            game.Execute("left");
            Assert.True(WaitUntil(() => game.Press("video"), 4f));
            Assert.DoesNotContain("Bear_Magnet", Track.Effects());

            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) != 0, 1f));
            Track.Pickup(PickupType.PICKUP_MAGNET, TrackLane.LANE_LEFT, Track.Z + 0.4f);
            game.Wait(0.5f);
            Assert.Single(Track.Effects(), e => e == "Bear_Magnet");
        }

        /// <summary>
        /// A jar the magnet held at a death went back to the pool with its track, and the magnet
        /// pulled it on the next run's track.
        /// </summary>
        [Fact]
        public void AJarTheMagnetHeldAtADeathIsLetGoWithItsTrack()
        {
            StartRun();
            Track.Pickup(PickupType.PICKUP_MAGNET, TrackLane.LANE_MIDDLE, 0.4f);
            game.Execute("left");
            Assert.True(WaitUntil(() => GameManager.userInterface.isInRevive, 5f));
            Assert.Single(Magnet.instance.affectedCurrency);
            GiveUpTheRevive();
            Press("restart");
            Assert.Empty(Magnet.instance.affectedCurrency);
        }

        [Fact]
        public void ChickensFlyOverAHoneyLineFreeOfCollisionsAndLand()
        {
            StartRun();
            Track.Pickup(PickupType.PICKUP_FLY, TrackLane.LANE_MIDDLE, 0.3f);
            Assert.True(WaitUntil(() => Track.Height >= GameManager.playerConfig.flyHeight, 2f));
            Assert.Equal(PlayerStates.FLY | PlayerStates.CLIPPING, PlayerController.state & (PlayerStates.FLY | PlayerStates.CLIPPING));
            Assert.Equal(2.4f, GameRuntimeData.GetFinalCurrentSpeed(true), 3);

            // A swipe up in flight is refused and nothing more: the lanes still change, and no
            // jump follows the landing.
            game.Execute("right");
            Assert.True(WaitUntil(() => PlayerController.instance.currentLane == TrackLane.LANE_RIGHT, 0.5f));
            game.Execute("up");
            game.Execute("left");
            Assert.True(WaitUntil(() => PlayerController.instance.currentLane == TrackLane.LANE_MIDDLE, 0.5f));

            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.FLY) == 0, 9f));
            Assert.Equal(0, PlayerController.state & PlayerStates.CLIPPING);
            Assert.True(WaitUntil(() => Track.Height == 0f, 2f));
            game.Wait(0.5f);
            Assert.Empty(Track.Sounds(output, "player-jump-start"));
            Assert.InRange(GameManager.gameStats.currentSoftCurrencyCount, 10, 40);
            Assert.DoesNotContain("stumble", output.ToString());
            Assert.DoesNotContain("death", output.ToString());
        }

        [Fact]
        public void BouncesThrowThePlayerUpByTheirType()
        {
            // A castle segment first: its pump (z 2) before the castle (z 4 to 6.2).
            Track.Lay("VillageCastle", "VillageStroll");
            StartRun();
            PlayerConfig config = GameManager.playerConfig;
            Assert.Equal(config.mushroomBounceHeight, Track.PeakOver(2f), 2);
            Assert.Single(Track.Sounds(output, "jack_in_the_box"));
            Assert.True(PlayerController.currentTrackSegment.GetComponentInChildren<BouncyCastle>().castleMesh.gameObject.activeSelf);

            Assert.True(WaitUntil(() => Track.Z > 6.5f, 3f));
            Track.Obstacle(ObstacleType.OBSTACLE_PIG_01, TrackLane.LANE_MIDDLE, 7.2f);
            Assert.Equal(config.pigBounceHeight, Track.PeakOver(1.5f), 2);

            int honey = GameManager.gameStats.currentSoftCurrencyCount;
            JackInTheBox box = (JackInTheBox)Track.Pickup(PickupType.PICKUP_SUPER_JUMP, TrackLane.LANE_MIDDLE, Track.Z + 0.5f);
            Assert.True(WaitUntil(() => box.currencyLine != null, 0.5f));
            // Its jars follow half an ellipse, pi / 2 (a + b) long, at the arc's density.
            DynamicSoftCurrencyArc arc = box.currencyLine;
            int jars = (int)(Mathf.PI / 2f * (arc.totalLength / 2f + config.jackInTheBoxBounceHeight) * arc.currencyPerUnit) + 1;
            Assert.InRange(arc.offsetPositions.Count, jars - 1, jars + 1);
            Assert.Equal(config.jackInTheBoxBounceHeight, Track.PeakOver(2f), 2);
            Assert.True(GameManager.gameStats.currentSoftCurrencyCount - honey >= 10);
        }

        /// <summary>
        /// The pump bounced once for each of the player's colliders; marked used, it must be ready
        /// again when its segment comes back from the pool.
        /// </summary>
        [Fact]
        public void CastlePumpBouncesOncePerPassAndAgainWhenItsSegmentComesBack()
        {
            // One castle in four, so the one left behind is the pool's only free castle.
            Track.Lay("VillageCastle", "VillageStroll", "VillagePigs", "VillageStroll");
            StartRun();
            TrackSegment castle = PlayerController.currentTrackSegment;
            Assert.True(WaitUntil(() => PlayerController.currentTrackSegment != castle, 5f));
            Assert.Single(Track.Sounds(output, "jack_in_the_box"));

            Assert.Same(castle, HRPool.ObtainAdapter(castle.poolKey));
            castle.transform.position = new Vector3(0f, 0f, Track.Z - 1.5f);
            game.Wait(0.5f);
            Assert.Equal(2, Track.Sounds(output, "jack_in_the_box").Count());
        }
    }

    /// <summary>
    /// Puts things on the player's path as a segment's locators do, through the game's own pool,
    /// and reads what the player shows.
    /// </summary>
    internal static class Track
    {
        public static float Z
        {
            get { return PlayerController.instance.transform.position.z; }
        }

        public static float Height
        {
            get { return PlayerController.instance.playerCharacter.transform.position.y; }
        }

        public static BasePickup Pickup(PickupType type, TrackLane lane, float z)
        {
            RandomPickupSpawnLocator spot = Locator<RandomPickupSpawnLocator>(lane, z);
            spot.randomObjectTypes = new List<PickupType> { type };
            spot.SpawnRandom();
            return spot.spawnedObject;
        }

        public static ObstacleObject Obstacle(ObstacleType type, TrackLane lane, float z)
        {
            RandomObstacleSpawnLocator spot = Locator<RandomObstacleSpawnLocator>(lane, z);
            spot.randomObjectTypes = new List<ObstacleType> { type };
            spot.Initialize();
            return spot.spawnedObject;
        }

        /// <summary>Puts currency on the track and gives the last one placed.</summary>
        public static GameObject Currency(CurrencyType type, TrackLane lane, float z, int count = 1, float step = 0f)
        {
            GameObject currency = null;
            for (int i = 0; i < count; i++)
            {
                currency = HRPool.ObtainCurrency(type);
                currency.transform.position = new Vector3(WayPointGrid.GetLaneX(lane), 0.15f, z + i * step);
            }
            return currency;
        }

        /// <summary>
        /// Lays the track again, as a new run does, from the world's test set: the village segments
        /// named, in that order, over and over.
        /// </summary>
        public static void Lay(params string[] segments)
        {
            List<TrackSegment>[] levels = GameManager.trackBuilder.zoneDictionary[WorldManager.villageZone];
            List<TrackSegment> all = levels.SelectMany(level => level).ToList();
            levels[0] = segments.Select(name => all.First(segment => segment.name == name)).ToList();
            GameManager.worldManager.reuseTestSet = true;
            GameManager.worldManager.Initalize();
            PlayerController.Initialize();
        }

        /// <summary>The effects the player carries, by prefab name.</summary>
        public static List<string> Effects()
        {
            return PlayerController.instance.GetComponentsInChildren<EffectConfig>().Select(e => e.name.Replace("(Clone)", "")).ToList();
        }

        public static IEnumerable<string> Sounds(System.IO.StringWriter output, string sound)
        {
            return output.ToString().Split('\n').Where(l => l.Trim() == "[sound] " + sound);
        }

        /// <summary>Runs the frames and gives the player's greatest height over them.</summary>
        public static float PeakOver(float seconds)
        {
            float peak = 0f;
            for (float t = 0f; t < seconds; t += EngineHost.FrameStep)
            {
                EngineHost.Frame();
                peak = System.Math.Max(peak, Height);
            }
            return peak;
        }

        private static T Locator<T>(TrackLane lane, float z) where T : PoolableSegmentItem
        {
            T spot = new GameObject(typeof(T).Name).AddComponent<T>();
            spot.trackSegment = PlayerController.currentTrackSegment;
            spot.lane = lane;
            spot.transform.SetParent(spot.trackSegment.transform);
            spot.transform.position = new Vector3(WayPointGrid.GetLaneX(lane), 0f, z);
            return spot;
        }
    }
}
