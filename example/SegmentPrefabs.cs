/*
 * Registers a builder with Prefabs for each track segment and transition; each builder creates a
 * fresh GameObject when it runs. Register lays out difficulty levels 0, 1 and 2 for the village
 * and forest zones, then the two transitions. Village and Forest pick a mesh and a pair of scenery
 * lists and pass them to Segment. Segment creates the TrackSegment and fills its tile list, runs
 * the layout callback, adds scenery along the sides, and only then calls UpdateTrackSegment.
 * Layout has to create its three group objects before any locator is placed, so every placement
 * goes through one Layout built on the segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Track segments for both zones and every difficulty level, and the two transition segments,
    /// laid out as a level designer would and built with the game's own authoring code.
    /// </summary>
    public static class SegmentPrefabs
    {
        /// <summary>
        /// Short aliases so each placement call fits on one line.
        /// </summary>
        private const TrackLane Left = TrackLane.LANE_LEFT;
        private const TrackLane Middle = TrackLane.LANE_MIDDLE;
        private const TrackLane Right = TrackLane.LANE_RIGHT;

        /// <summary>
        /// Near sets fill SceneryAlong's inner rows at x ±1, and far sets fill its outer rows at
        /// ±1.7. The far sets also dress both ends of the transitions.
        /// </summary>
        private static readonly SceneryType[] VillageNear =
        {
            SceneryType.SCENERY_FENCE, SceneryType.SCENERY_LANTERN, SceneryType.SCENERY_HAY_PILE, SceneryType.SCENERY_BARREL,
            SceneryType.SCENERY_CRATEBOX, SceneryType.SCENERY_STAND_BEE, SceneryType.SCENERY_STAND_BLUE, SceneryType.SCENERY_STAND_PINK,
            SceneryType.SCENERY_STAND_RED, SceneryType.SCENERY_STAND_RAGS, SceneryType.SCENERY_CANDY_STAND, SceneryType.SCENERY_TOY_CANDY_CANE,
            SceneryType.SCENERY_TOY_DICE, SceneryType.SCENERY_TOY_HORSE1, SceneryType.SCENERY_TOY_HORSE2, SceneryType.SCENERY_LADDER,
            SceneryType.SCENARY_MUD_1_PIG, SceneryType.SCENARY_MUD_2_PIGS, SceneryType.SCENERY_MUD_3_PIGS
        };

        private static readonly SceneryType[] VillageFar =
        {
            SceneryType.SCENERY_HOUSE2, SceneryType.SCENERY_HOUSE3, SceneryType.SCENERY_CHURCH, SceneryType.SCENERY_TENT,
            SceneryType.SCENERY_CARRIGE
        };

        private static readonly SceneryType[] ForestNear =
        {
            SceneryType.SCENERY_BUSH, SceneryType.SCENERY_FLOWER_1, SceneryType.SCENERY_FLOWER_2, SceneryType.SCENERY_FLOWER_3,
            SceneryType.SCENERY_GRASS, SceneryType.SCENERY_ROCK, SceneryType.SCENERY_ROCKS, SceneryType.SCENERY_TREE_STUMP,
            SceneryType.SCENERY_TRUNK, SceneryType.SCENERY_BIG_MUSHROOM
        };

        private static readonly SceneryType[] ForestFar =
        {
            SceneryType.SCENERY_TREE1, SceneryType.SCENERY_TREE2, SceneryType.SCENERY_TREE3, SceneryType.SCENERY_BIG_BUSH,
            SceneryType.SCENERY_HILL
        };

        /// <summary>
        /// Every power-up locator in Register draws from these four types.
        /// </summary>
        private static readonly PickupType[] AnyPowerUp =
        {
            PickupType.PICKUP_MAGNET, PickupType.PICKUP_DOUBLE_CURRENCY, PickupType.PICKUP_FLY, PickupType.PICKUP_SUPER_JUMP
        };

        /// <summary>
        /// Each call here only hands Prefabs a builder lambda; no segment object is created until
        /// that lambda runs.
        /// </summary>
        public static void Register()
        {
            // Arguments are difficulty level, prefab name and tile count. The z values inside are
            // segment-local, and scenery later runs over 2 units per tile, so 3 tiles give 6.
            Village(0, "VillageStroll", 3, s =>
            {
                s.Coins(Middle, 0.5f, 2.5f);
                s.Obstacle(Left, 2.5f, ObstacleType.OBSTACLE_CRATEBOX, ObstacleType.OBSTACLE_BARREL);
                s.Obstacle(Right, 4f, ObstacleType.OBSTACLE_CRATEBOX, ObstacleType.OBSTACLE_EMPTY);
                s.Pickup(Middle, 4.5f, AnyPowerUp);
            });
            Village(0, "VillagePigs", 3, s =>
            {
                s.Coins(Left, 0.5f, 2f);
                s.Obstacle(Middle, 2.5f, ObstacleType.OBSTACLE_PIG_01, ObstacleType.OBSTACLE_PIG_02, ObstacleType.OBSTACLE_PIG_03);
                s.Obstacle(Left, 4f, ObstacleType.OBSTACLE_BARREL);
                s.Coins(Right, 2f, 3f);
                s.Heart(Middle, 4.5f);
            });
            Forest(0, "ForestPath", 3, s =>
            {
                s.Coins(Middle, 0.5f, 2.5f);
                s.Obstacle(Right, 2.5f, ObstacleType.OBSTACLE_ROCKS, ObstacleType.OBSTACLE_EMPTY);
                s.Obstacle(Left, 4f, ObstacleType.OBSTACLE_ROCKS);
                s.Pickup(Middle, 4.5f, AnyPowerUp);
            });
            Forest(0, "ForestMushrooms", 3, s =>
            {
                s.Coins(Right, 0.5f, 2f);
                s.Obstacle(Middle, 2.5f, ObstacleType.OBSTACLE_MUSHROOM);
                s.Obstacle(Right, 4f, ObstacleType.OBSTACLE_ROCKS, ObstacleType.OBSTACLE_CRATEBOX);
                s.Coins(Left, 2f, 3f);
                s.Heart(Middle, 4.5f);
            });

            // In level 1 the honey line starts 0.2 past the ramp's locator at height 0.75 instead
            // of the default 0.15, so it rides along the raised ramp.
            Village(1, "VillageStandRamp", 4, s =>
            {
                s.StandRamp(Middle, 2f, StandType.STAND_RANDOM, StandType.STAND_RANDOM);
                s.Coins(Middle, 2.2f, 2f, 0.75f);
                s.Obstacle(Left, 3f, ObstacleType.OBSTACLE_HURDLE, ObstacleType.OBSTACLE_WOODEN_BILLBOARD);
                s.Obstacle(Right, 5.5f, ObstacleType.OBSTACLE_CRATEBOX, ObstacleType.OBSTACLE_BARREL);
                s.Coins(Right, 1f, 3f);
                s.Heart(Left, 6f);
            });
            Village(1, "VillageCastle", 4, s =>
            {
                // Castle always uses the middle lane, so the obstacles beside it go in the side
                // lanes.
                s.Castle(4f);
                s.Obstacle(Left, 4f, ObstacleType.OBSTACLE_BARREL, ObstacleType.OBSTACLE_PIG_01);
                s.Obstacle(Right, 5.5f, ObstacleType.OBSTACLE_HURDLE);
                s.Coins(Left, 1f, 2f);
                s.Coins(Right, 2f, 2.5f);
            });
            Village(1, "VillageGranny", 3, s =>
            {
                s.Obstacle(Right, 4f, ObstacleType.OBSTACLE_GRANNY);
                s.Obstacle(Left, 2f, ObstacleType.OBSTACLE_WOODEN_BILLBOARD, ObstacleType.OBSTACLE_MAYPOLE);
                s.Coins(Middle, 1f, 2.5f);
                s.Pickup(Left, 5f, AnyPowerUp);
            });
            Forest(1, "ForestTrunkRamp", 4, s =>
            {
                s.TrunkRamp(Left, 2f, TrunkType.TRUNK_RANDOM, TrunkType.TRUNK_RANDOM);
                s.Coins(Left, 2.2f, 2f, 0.75f);
                s.Obstacle(Middle, 3.5f, ObstacleType.OBSTACLE_TRUNK, ObstacleType.OBSTACLE_TREE_STUMP);
                s.Obstacle(Right, 5.5f, ObstacleType.OBSTACLE_ROCK, ObstacleType.OBSTACLE_MUSHROOM);
                s.Coins(Right, 1f, 3f);
            });
            Forest(1, "ForestCastle", 4, s =>
            {
                s.Castle(4f);
                s.Obstacle(Left, 4.5f, ObstacleType.OBSTACLE_TREE_STUMP);
                s.Obstacle(Right, 3f, ObstacleType.OBSTACLE_GOPHER);
                s.Coins(Left, 1f, 2.5f);
                s.Heart(Right, 6f);
            });
            Forest(1, "ForestBeehive", 3, s =>
            {
                s.Obstacle(Middle, 2.5f, ObstacleType.OBSTACLE_BEEHIVE);
                s.Obstacle(Left, 4f, ObstacleType.OBSTACLE_MUSHROOM_UNDERGROUND, ObstacleType.OBSTACLE_GOPHER);
                s.Coins(Right, 0.5f, 4f);
                s.Pickup(Middle, 5f, AnyPowerUp);
            });

            // Level 2 uses low half ramps, with their honey raised only to 0.45. Five tiles give
            // scenery over 10 units, so the bull at z 8 still lies within the dressed length.
            Village(2, "VillageBull", 5, s =>
            {
                s.HalfRamp(Right, 2f, ObstacleType.OBSTACLE_STAND_BLUE, ObstacleType.OBSTACLE_STAND_RED);
                s.Coins(Right, 2.2f, 2f, 0.45f);
                s.Obstacle(Middle, 8f, ObstacleType.OBSTACLE_BULL, ObstacleType.OBSTACLE_BULL_02);
                s.Obstacle(Left, 5f, ObstacleType.OBSTACLE_WOODEN_BILLBOARD_SOLID);
                s.Obstacle(Middle, 3f, ObstacleType.OBSTACLE_HURDLE);
                s.Coins(Left, 1f, 3f);
            });
            Village(2, "VillageMarket", 3, s =>
            {
                s.Obstacle(Left, 2f, ObstacleType.OBSTACLE_WOODEN_BILLBOARD_SOLID);
                s.Obstacle(Middle, 2f, ObstacleType.OBSTACLE_HURDLE, ObstacleType.OBSTACLE_WOODEN_BILLBOARD);
                s.Obstacle(Left, 4.5f, ObstacleType.OBSTACLE_OLD_VILLAGER);
                s.Obstacle(Right, 4.5f, ObstacleType.OBSTACLE_WATERMILL, ObstacleType.OBSTACLE_MAYPOLE);
                s.Coins(Right, 0.5f, 3f);
                s.Heart(Middle, 5f);
            });
            Forest(2, "ForestRollingTrunk", 5, s =>
            {
                s.HalfRamp(Middle, 2f, ObstacleType.OBSTACLE_LOG_RAMP_03, ObstacleType.OBSTACLE_LOG_RAMP_04);
                s.Coins(Middle, 2.2f, 2f, 0.45f);
                s.Obstacle(Left, 8f, ObstacleType.OBSTACLE_TRUNK_ROLL);
                s.Obstacle(Right, 6f, ObstacleType.OBSTACLE_FALING_TREE);
                s.Obstacle(Left, 3f, ObstacleType.OBSTACLE_ROCK, ObstacleType.OBSTACLE_TRUNK);
                s.Coins(Right, 1f, 3f);
            });
            Forest(2, "ForestThicket", 3, s =>
            {
                s.Obstacle(Left, 2f, ObstacleType.OBSTACLE_ROCK);
                s.Obstacle(Right, 2f, ObstacleType.OBSTACLE_TRUNK_WIDE);
                s.Obstacle(Middle, 4f, ObstacleType.OBSTACLE_FALING_TREE, ObstacleType.OBSTACLE_BEEHIVE);
                s.Obstacle(Right, 5f, ObstacleType.OBSTACLE_MUSHROOM, ObstacleType.OBSTACLE_TREE_STUMP);
                s.Coins(Middle, 0.5f, 3f);
                s.Pickup(Left, 5f, AnyPowerUp);
            });

            // The first list dresses the start of the bridge and the second its end, so the
            // village-to-forest bridge shows village far scenery at z 1 and forest far scenery at
            // z 7.
            Transition(TransitionSegmentType.VILLAGE_TO_FOREST, "VillageToForest", VillageFar, ForestFar);
            Transition(TransitionSegmentType.FOREST_TO_VILLAGE, "ForestToVillage", ForestFar, VillageFar);
        }

        /// <summary>
        /// Village and Forest differ only in the mesh and scenery pair they pass on.
        /// </summary>
        private static void Village(int level, string name, int tiles, Action<Layout> place)
        {
            Segment(TrackSegmentMesh.VILLAGE_RANDOM, VillageNear, VillageFar, level, name, tiles, place);
        }

        private static void Forest(int level, string name, int tiles, Action<Layout> place)
        {
            Segment(TrackSegmentMesh.FOREST_RANDOM, ForestNear, ForestFar, level, name, tiles, place);
        }

        private static void Segment(TrackSegmentMesh mesh, SceneryType[] near, SceneryType[] far, int level, string name, int tiles, Action<Layout> place)
        {
            // The key is TrackBuilder.path joined directly to the name, with no separator added,
            // while Transition inserts a "/".
            Prefabs.Add(TrackBuilder.path + name, () =>
            {
                TrackSegment segment = Build.Add<TrackSegment>(name);
                // One mesh entry per tile, so 4 tiles give four entries of the same random mesh.
                segment.tileMeshes = new List<TrackSegmentMesh>();
                for (int i = 0; i < tiles; i++)
                {
                    segment.tileMeshes.Add(mesh);
                }
                segment.activeMeshList = new List<GameObject>();
                segment.difficultyLevel = level;
                segment.waitCycles = 1;

                Layout layout = new Layout(segment);
                // The designer's placements run first, then the side scenery. UpdateTrackSegment
                // must come after both, or the later locators would be left out.
                place(layout);
                // For 3 tiles the length is 6, giving near rows at z 1, 3 and 5 (six locators) and
                // far rows only at z 2 (two locators), because z 6 fails the less-than test.
                layout.SceneryAlong(2 * tiles, near, far);
                segment.UpdateTrackSegment();
                return segment.gameObject;
            });
        }

        /// <summary>The bridge between the zones: 8 long, a honey line over it and the water sound under it.</summary>
        private static void Transition(TransitionSegmentType type, string name, SceneryType[] before, SceneryType[] after)
        {
            // Unlike Segment, the tile list stays empty, and neither difficulty nor wait cycles
            // are set.
            Prefabs.Add(TransitionTrackSegment.path + "/" + name, () =>
            {
                TransitionTrackSegment segment = Build.Add<TransitionTrackSegment>(name);
                segment.type = type;
                segment.tileMeshes = new List<TrackSegmentMesh>();
                segment.activeMeshList = new List<GameObject>();

                Layout layout = new Layout(segment);
                layout.Obstacle(Middle, 4f, ObstacleType.OBSTACLE_EMPTY_TRIGGERABLE);
                // The returned line gets UpdateLine right away here; the honey lines placed in
                // Register are not updated this way.
                layout.Coins(Middle, 2f, 4f).UpdateLine();
                // Only four scenery locators dress the bridge, a pair at each end; SceneryAlong is
                // not used here.
                layout.Scenery(-1.7f, 1f, before);
                layout.Scenery(1.7f, 1f, before);
                layout.Scenery(-1.7f, 7f, after);
                layout.Scenery(1.7f, 7f, after);
                segment.UpdateTrackSegment();
                return segment.gameObject;
            });
        }

        /// <summary>
        /// Places locators in a segment's "Obstacles", "Scenery" and "Pickups" groups, the groups
        /// UpdateTrackSegment collects from. Positions are segment-local: x across the lanes, z along.
        /// </summary>
        private sealed class Layout
        {
            private readonly TrackSegment segment;
            /// <summary>
            /// The three group transforms are created once in the constructor, and every locator
            /// this class adds is parented under one of them.
            /// </summary>
            private readonly Transform obstacles;
            private readonly Transform scenery;
            private readonly Transform pickups;

            /// <summary>
            /// Creates the groups under the segment before any placement, which is why each builder
            /// makes its Layout right after the segment itself.
            /// </summary>
            public Layout(TrackSegment segment)
            {
                this.segment = segment;
                obstacles = Build.Object("Obstacles", segment.transform).transform;
                scenery = Build.Object("Scenery", segment.transform).transform;
                pickups = Build.Object("Pickups", segment.transform).transform;
            }

            private static Vector3 At(TrackLane lane, float z, float height = 0f)
            {
                // Lane x comes from WayPointGrid so placements line up with the lanes. Height
                // defaults to 0, which is the track surface.
                return new Vector3(WayPointGrid.GetLaneX(lane), height, z);
            }

            public void Obstacle(TrackLane lane, float z, params ObstacleType[] types)
            {
                RandomObstacleSpawnLocator locator = Build.Add<RandomObstacleSpawnLocator>("ObstacleLocator", obstacles);
                locator.transform.localPosition = At(lane, z);
                // The params array is copied into a new list, so each locator owns its list even
                // when several share the static AnyPowerUp array.
                locator.randomObjectTypes = new List<ObstacleType>(types);
            }

            public void Scenery(float x, float z, SceneryType[] types)
            {
                RandomScenerySpawnLocator locator = Build.Add<RandomScenerySpawnLocator>("SceneryLocator", scenery);
                locator.transform.localPosition = new Vector3(x, 0f, z);
                locator.randomObjectTypes = new List<SceneryType>(types);
                // Every scenery locator gets the same y-rotation settings; only position and type
                // list differ.
                locator.yRotate = true;
                locator.rotationStep = 90f;
            }

            /// <summary>Small things beside the track every 2 units, buildings or trees further out every 4.</summary>
            public void SceneryAlong(float length, SceneryType[] near, SceneryType[] far)
            {
                // Worked example for 4 tiles (length 8): near rows at z 1, 3, 5 and 7 make eight
                // locators, and far rows at z 2 and 6 make four.
                for (float z = 1f; z < length; z += 2f)
                {
                    Scenery(-1f, z, near);
                    Scenery(1f, z, near);
                }
                for (float z = 2f; z < length; z += 4f)
                {
                    Scenery(-1.7f, z, far);
                    Scenery(1.7f, z, far);
                }
            }

            public void Pickup(TrackLane lane, float z, params PickupType[] types)
            {
                RandomPickupSpawnLocator locator = Build.Add<RandomPickupSpawnLocator>("PickupLocator", pickups);
                locator.transform.localPosition = At(lane, z);
                // As with obstacles, the type list is copied per locator.
                locator.randomObjectTypes = new List<PickupType>(types);
            }

            /// <summary>Honey jars 3 a unit along the lane, at running height unless raised onto a ramp.</summary>
            public SoftCurrencyLine Coins(TrackLane lane, float z, float length, float height = 0.15f)
            {
                SoftCurrencyLine line = Build.Add<SoftCurrencyLine>("HoneyLine", pickups);
                line.transform.localPosition = At(lane, z, height);
                line.currencyType = CurrencyType.CURRENCY_SOFT;
                line.length = length;
                line.objectsPerUnit = 3f;
                // Both lists start empty, so the line begins with no offsets and no spawned jars.
                line.offsets = new List<float>();
                line.spawnedObjects = new List<GameObject>();
                return line;
            }

            public void Heart(TrackLane lane, float z)
            {
                CurrencySpawnLocator locator = Build.Add<CurrencySpawnLocator>("HeartLocator", pickups);
                // Hearts sit at the same 0.15 height as honey lines, as hard currency.
                locator.transform.localPosition = At(lane, z, 0.15f);
                locator.currencyType = CurrencyType.CURRENCY_HARD;
                locator.spawnedObjects = new List<GameObject>();
            }

            public void StandRamp(TrackLane lane, float z, params StandType[] pieces)
            {
                // Ramp places the locator and links it to the segment. The type list has to be set
                // before Finish, because Finish calls UpdateRamp.
                StandRampLocator ramp = Ramp<StandRampLocator>(lane, z, "StandRamp");
                ramp.rampTypes = new List<StandType>(pieces);
                Finish(ramp);
            }

            public void TrunkRamp(TrackLane lane, float z, params TrunkType[] pieces)
            {
                // Same order as StandRamp: place, set pieces, then Finish.
                TrunkRampLocator ramp = Ramp<TrunkRampLocator>(lane, z, "TrunkRamp");
                ramp.rampTypes = new List<TrunkType>(pieces);
                Finish(ramp);
            }

            /// <summary>A low ramp; every piece draws from the whole type list.</summary>
            public void HalfRamp(TrackLane lane, float z, params ObstacleType[] pieces)
            {
                HalfRampLocator ramp = Ramp<HalfRampLocator>(lane, z, "HalfRamp");
                ramp.rampTypes = new List<ObstacleType>(pieces);
                ramp.singleRampSize = new Vector3(0.35f, 0.3f, 1.1f);
                Finish(ramp);
            }

            /// <summary>
            /// A ramp with a ladder in front, so the lane runs up it. Its waypoints, from z - 0.5 to
            /// the end of its pieces, must lie between the lane's points at 0 and the segment's end.
            /// </summary>
            private T Ramp<T>(TrackLane lane, float z, string name) where T : MergeableSegmentItem
            {
                // Ramps go in the obstacles group and keep a reference to their segment and lane.
                // The method returns before UpdateRamp so the caller can set the piece types
                // first.
                T ramp = Build.Add<T>(name, obstacles);
                ramp.transform.localPosition = At(lane, z);
                ramp.lane = lane;
                ramp.trackSegment = segment;
                ramp.fullWaypointList = new List<WayPoint>();
                return ramp;
            }

            private static void Finish<T>(RampLocator<T> ramp)
            {
                // The ladder is appended to the existing ladderTypes list rather than replacing
                // it.
                ramp.ladderTypes.Add(ObstacleType.OBSTACLE_LADDER);
                ramp.hasLadder = true;
                // The box stays below the running surface, so leaving the ramp's end is no landing on it.
                ramp.colliderHeightScale = 0.8f;
                ramp.UpdateRamp();
                // The ramp's layer is set through Prefabs.SetLayer, while Castle sets the layer
                // only on the castle's own object.
                Prefabs.SetLayer(ramp.gameObject, Scenes.ObstacleLayer);
            }

            /// <summary>
            /// A bouncy castle in the middle lane with its pump 2 before it; the four waypoints
            /// climb onto the castle, run over its top and come down.
            /// </summary>
            public void Castle(float z)
            {
                BouncyCastle castle = Build.Add<BouncyCastle>("BouncyCastle", obstacles);
                castle.transform.localPosition = At(Middle, z);
                castle.lane = Middle;
                castle.fullWaypointList = new List<WayPoint>();
                // Points are relative to the castle: they rise 0.5 between 0 and 0.6 along the
                // lane, stay level to 1.6, and come back down at 2.2.
                castle.waypointLocalPositions = new List<Vector3>
                {
                    new Vector3(0f, 0f, 0f), new Vector3(0f, 0.5f, 0.6f), new Vector3(0f, 0.5f, 1.6f), new Vector3(0f, 0f, 2.2f)
                };
                // Runs after the waypoints are set, since it works from them.
                castle.UpdateBouncyCastle();
                castle.gameObject.layer = Scenes.ObstacleLayer;
            }
        }
    }
}
