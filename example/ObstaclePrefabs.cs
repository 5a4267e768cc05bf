/*
 * Registers a builder for every obstacle and scenery prefab under the resource path its spawn
 * locator computes. Register keys the Specs table by obstacle path and stops if any ObstacleType
 * value's path has no spec. It then hands each spec to Prefabs.Add with a closure that runs
 * Obstacle whenever the prefab is loaded. Obstacle turns one Spec into a root with an obstacle
 * component, a "Mesh" child, an optional collider, buzz box and trigger box, and interaction
 * effects named after the spec's material. Scenery paths are gathered into a set, and each gets a
 * pooled root with a blank model child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The obstacles at every path RandomObstacleSpawnLocator.GetPath gives and the scenery at every
    /// path RandomScenerySpawnLocator.GetPath gives.
    /// </summary>
    public static class ObstaclePrefabs
    {
        /// <summary>How one obstacle looks to the scripts: its class, collision and box.</summary>
        private sealed class Spec
        {
            /// <summary>
            /// Only the path of Type keys the spec; the other fields are copied onto the built
            /// obstacle or decide which children it gets.
            /// </summary>
            public ObstacleType Type;
            public CollisionProperties Collision;
            public RushThroughResolution Rush;
            /// <summary>Names the obstacle's sounds; null for the empty ones, which make none.</summary>
            public string Material;
            /// <summary>
            /// Box size in local units; a spec that sets none of these three gets a 0.35 × 0.3 ×
            /// 0.3 box.
            /// </summary>
            public float Width = 0.35f;
            public float Height = 0.3f;
            public float Depth = 0.3f;
            /// <summary>
            /// Height of the box's bottom above the root; the box centre goes to Lift + Height / 2,
            /// so the hurdle's box spans 0.18 to 0.35.
            /// </summary>
            public float Lift;
            /// <summary>
            /// Local z offset of the box centre.
            /// </summary>
            public float Ahead;
            /// <summary>
            /// When false, no box is added on the root at all.
            /// </summary>
            public bool HasCollider = true;
            public bool Rollable;
            /// <summary>
            /// Adds an Animator to the "Mesh" child and, together with Bounce, makes the bounce
            /// play through that animator instead of by scaling.
            /// </summary>
            public bool Animated;
            /// <summary>
            /// Null gives BounceType.BOUNCE_REGULAR.
            /// </summary>
            public BounceType? Bounce;
            public DeathAnimationType GroundDeath = DeathAnimationType.DEATH_HARD;
            /// <summary>
            /// Setting it makes the obstacle a TriggerableObstacle unless Move is also set, and
            /// places the trigger box at this local z; every row with Move also sets it, and the
            /// trigger block reads it with .Value.
            /// </summary>
            public float? TriggerZ;
            /// <summary>
            /// Sound name for the trigger interaction, read only for triggerable obstacles.
            /// </summary>
            public string TriggerSound = "";
            /// <summary>
            /// Setting it makes the obstacle a MovableObstacle that moves in this direction.
            /// </summary>
            public ObstacleMovementType? Move;
            /// <summary>
            /// Copied to customSpeed only on triggerable obstacles.
            /// </summary>
            public float Speed = 1f;
            /// <summary>
            /// Read only for moving obstacles.
            /// </summary>
            public bool StopAtPlayersLane;
            /// <summary>
            /// Adds the "Buzz" sound trigger child.
            /// </summary>
            public bool Buzzes;

            public Spec(ObstacleType type, CollisionProperties collision, RushThroughResolution rush, string material)
            {
                Type = type;
                Collision = collision;
                Rush = rush;
                Material = material;
            }
        }

        private const CollisionProperties Soft = CollisionProperties.SOFT;
        private const CollisionProperties Hard = CollisionProperties.HARD;
        private const CollisionProperties FullHard = CollisionProperties.FULL_HARD;
        private const CollisionProperties Bouncy = CollisionProperties.BOUNCE;
        private const RushThroughResolution Destroy = RushThroughResolution.RUSH_DESTROY;
        private const RushThroughResolution Throw = RushThroughResolution.RUSH_THROW;
        private const RushThroughResolution Animate = RushThroughResolution.RUSH_ANIMATE;
        private const RushThroughResolution BounceOff = RushThroughResolution.RUSH_BOUNCE;

        /// <summary>
        /// One row per obstacle. Register keys rows by path, so row order does not matter, and a
        /// later row whose type shares a path with an earlier one replaces it.
        /// </summary>
        private static readonly Spec[] Specs =
        {
            new Spec(ObstacleType.OBSTACLE_EMPTY, Soft, Destroy, null) { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_CRATEBOX, Soft, Throw, "wood"),
            new Spec(ObstacleType.OBSTACLE_BARREL, Soft, Throw, "wood") { Width = 0.3f, Height = 0.35f },
            new Spec(ObstacleType.OBSTACLE_HURDLE, Hard, Destroy, "wood") { Width = 0.4f, Height = 0.17f, Lift = 0.18f, Rollable = true },
            new Spec(ObstacleType.OBSTACLE_ROCK, Hard, Destroy, "stone"),
            new Spec(ObstacleType.OBSTACLE_ROCKS, Soft, Destroy, "stone") { Height = 0.15f },
            new Spec(ObstacleType.OBSTACLE_WOODEN_BILLBOARD, Hard, Destroy, "wood") { Width = 0.4f, Height = 0.45f, Lift = 0.25f, Rollable = true },
            new Spec(ObstacleType.OBSTACLE_WOODEN_BILLBOARD_SOLID, FullHard, Destroy, "wood") { Width = 0.4f, Height = 0.7f, Depth = 0.1f, GroundDeath = DeathAnimationType.DEATH_SCREEN },
            new Spec(ObstacleType.OBSTACLE_PIG_01, Bouncy, BounceOff, "animal") { Animated = true, Bounce = BounceType.BOUNCE_PIG },
            new Spec(ObstacleType.OBSTACLE_PIG_02, Bouncy, BounceOff, "animal") { Animated = true, Bounce = BounceType.BOUNCE_PIG },
            new Spec(ObstacleType.OBSTACLE_PIG_03, Bouncy, BounceOff, "animal") { Animated = true, Bounce = BounceType.BOUNCE_PIG },
            new Spec(ObstacleType.OBSTACLE_MAYPOLE, Hard, Animate, "wood") { Width = 0.3f, Height = 0.8f, Animated = true },
            new Spec(ObstacleType.OBSTACLE_MUSHROOM, Bouncy, BounceOff, "plant") { Animated = true, Bounce = BounceType.BOUNCE_MUSHROOM },
            new Spec(ObstacleType.OBSTACLE_WATERMILL, Bouncy, BounceOff, "wood") { Height = 0.5f, Animated = true, Bounce = BounceType.BOUNCE_WATERMILL },
            new Spec(ObstacleType.OBSTACLE_BEEHIVE, Hard, Destroy, "plant") { Height = 0.3f, Lift = 0.2f, Rollable = true, Animated = true, Buzzes = true },
            new Spec(ObstacleType.OBSTACLE_TRUNK, Hard, Destroy, "wood") { Width = 0.4f, Height = 0.2f },
            new Spec(ObstacleType.OBSTACLE_TRUNK_WIDE, Hard, Destroy, "wood") { Width = 0.4f, Height = 0.25f, Depth = 0.5f },
            new Spec(ObstacleType.OBSTACLE_TREE_STUMP, Hard, Destroy, "wood") { Height = 0.25f },
            new Spec(ObstacleType.OBSTACLE_GOPHER, Soft, Animate, "animal") { Height = 0.2f, Animated = true, TriggerZ = -2f, TriggerSound = "gopher_pop" },
            new Spec(ObstacleType.OBSTACLE_MUSHROOM_UNDERGROUND, Bouncy, BounceOff, "plant") { Animated = true, Bounce = BounceType.BOUNCE_MUSHROOM, TriggerZ = -2f, TriggerSound = "mushroom_grow" },
            new Spec(ObstacleType.OBSTACLE_FALING_TREE, Hard, Destroy, "wood") { Width = 0.4f, Height = 0.25f, Animated = true, TriggerZ = -3f, TriggerSound = "tree_fall" },
            new Spec(ObstacleType.OBSTACLE_EMPTY_TRIGGERABLE, Soft, Destroy, null) { HasCollider = false, TriggerZ = 0f, TriggerSound = "bridge_water" },
            new Spec(ObstacleType.OBSTACLE_BULL, Hard, Throw, "animal") { Height = 0.4f, Depth = 0.5f, Animated = true, TriggerZ = -4f, TriggerSound = "bull_charge", Move = ObstacleMovementType.BACKWARD, Speed = 1.5f },
            new Spec(ObstacleType.OBSTACLE_BULL_02, Hard, Throw, "animal") { Height = 0.4f, Depth = 0.5f, Animated = true, TriggerZ = -5f, TriggerSound = "bull_charge", Move = ObstacleMovementType.BACKWARD, Speed = 2f },
            new Spec(ObstacleType.OBSTACLE_TRUNK_ROLL, Hard, Destroy, "wood") { Width = 0.4f, Height = 0.2f, Animated = true, TriggerZ = -4f, TriggerSound = "trunk_roll", Move = ObstacleMovementType.BACKWARD, Speed = 1f },
            new Spec(ObstacleType.OBSTACLE_GRANNY, Soft, Throw, "villager") { Width = 0.25f, Height = 0.45f, Animated = true, TriggerZ = -3f, TriggerSound = "granny_hey", Move = ObstacleMovementType.LEFT, Speed = 0.8f, StopAtPlayersLane = true },
            new Spec(ObstacleType.OBSTACLE_OLD_VILLAGER, Soft, Throw, "villager") { Width = 0.25f, Height = 0.45f, Animated = true, TriggerZ = -3f, TriggerSound = "villager_hey", Move = ObstacleMovementType.RIGHT, Speed = 0.8f, StopAtPlayersLane = true },
            // The ladder's box sits at the ramp's front face, so running up the lane to the
            // ramp meets the ladder no sooner than the ramp itself.
            new Spec(ObstacleType.OBSTACLE_LADDER, Hard, Destroy, "wood") { Width = 0.3f, Height = 0.6f, Depth = 0.1f, Ahead = 0.2f },
            // Ramp pieces: the ramp locator's own box is their collider.
            new Spec(ObstacleType.OBSTACLE_STAND_BLUE, Hard, Destroy, "wood") { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_STAND_PINK, Hard, Destroy, "wood") { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_STAND_RED, Hard, Destroy, "wood") { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_LOG_RAMP_01, Hard, Destroy, "wood") { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_LOG_RAMP_02, Hard, Destroy, "wood") { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_LOG_RAMP_03, Hard, Destroy, "wood") { HasCollider = false },
            new Spec(ObstacleType.OBSTACLE_LOG_RAMP_04, Hard, Destroy, "wood") { HasCollider = false },
        };

        public static void Register()
        {
            // The indexer, unlike Add, overwrites a duplicate path instead of throwing.
            Dictionary<string, Spec> byPath = new Dictionary<string, Spec>();
            foreach (Spec spec in Specs)
            {
                byPath[RandomObstacleSpawnLocator.GetPath(spec.Type)] = spec;
            }
            // The check goes by path, not by type, so several enum values whose paths coincide are
            // all served by one row. The first value with no row stops registration with
            // InvalidOperationException before any obstacle builder is added.
            foreach (ObstacleType type in Enum.GetValues(typeof(ObstacleType)))
            {
                string path = RandomObstacleSpawnLocator.GetPath(type);
                if (!byPath.ContainsKey(path))
                {
                    throw new InvalidOperationException("No obstacle prefab for " + type);
                }
            }
            foreach (KeyValuePair<string, Spec> entry in byPath)
            {
                // Copied into a local so each closure keeps the spec of its own entry.
                Spec spec = entry.Value;
                // Nothing is built here; Obstacle runs each time this path is loaded and makes a
                // new object per call.
                Prefabs.Add(entry.Key, () => Obstacle(spec));
            }

            // Several scenery types may share one path; the set makes Prefabs.Add see each path
            // once.
            HashSet<string> sceneryPaths = new HashSet<string>();
            foreach (SceneryType type in Enum.GetValues(typeof(SceneryType)))
            {
                sceneryPaths.Add(RandomScenerySpawnLocator.GetPath(type));
            }
            foreach (string path in sceneryPaths)
            {
                // The last path segment, or the whole path when it has no '/', since LastIndexOf
                // then gives -1 and the substring starts at 0.
                string name = path.Substring(path.LastIndexOf('/') + 1);
                Prefabs.Add(path, () =>
                {
                    // Prefabs.Add renames this root to the same segment after the build.
                    GameObject scenery = Build.Add<PoolableAdapter>(name).gameObject;
                    Prefabs.Blank(name + "Model", scenery.transform);
                    return scenery;
                });
            }
        }

        /// <summary>
        /// The obstacle on the root with its trigger box, a "Mesh" child (animated where the
        /// obstacle moves), and for triggered ones a "Triggers" child ahead of it, linked by the
        /// obstacle's own SetupGroups.
        /// </summary>
        private static GameObject Obstacle(Spec spec)
        {
            // Prefabs.Add later renames this root after the last segment of its path.
            GameObject root = Build.Object("Obstacle");
            ObstacleObject obstacle;
            // Move is checked first, so a moving obstacle gets MovableObstacle even though its
            // spec also sets TriggerZ.
            if (spec.Move.HasValue)
            {
                MovableObstacle movable = root.AddComponent<MovableObstacle>();
                movable.moveDirection = spec.Move.Value;
                movable.moveGroup = ObstacleMovementGroup.MOVE_OBSTACLE;
                movable.stopAtPlayersLane = spec.StopAtPlayersLane;
                obstacle = movable;
            }
            else if (spec.TriggerZ.HasValue)
            {
                obstacle = root.AddComponent<TriggerableObstacle>();
            }
            else
            {
                obstacle = root.AddComponent<ObstacleObject>();
            }

            // Created for every obstacle, animated or not, with no geometry of its own.
            GameObject mesh = Build.Object("Mesh", root.transform);
            if (spec.Animated)
            {
                mesh.AddComponent<Animator>();
            }
            if (spec.HasCollider)
            {
                // Centre y is Lift + Height / 2, so the box rests at Lift; for the wooden
                // billboard that is 0.25 + 0.225 = 0.475, spanning 0.25 to 0.7.
                Build.Box(root, new Vector3(spec.Width, spec.Height, spec.Depth), new Vector3(0f, spec.Lift + spec.Height / 2f, spec.Ahead));
            }
            if (spec.Buzzes)
            {
                // A 0.6 × 0.6 × 0.3 box, 1.5 units back along local z and 0.3 up, that plays a 3D
                // sound when tripped; only the beehive row sets Buzzes.
                GameObject buzz = Build.Object("Buzz", root.transform, new Vector3(0f, 0.3f, -1.5f));
                Build.Box(buzz, new Vector3(0.6f, 0.6f, 0.3f), Vector3.zero);
                buzz.AddComponent<Play3DSoundOnTrigger>();
            }

            obstacle.obstacleType = spec.Type;
            obstacle.collisionProperties = spec.Collision;
            obstacle.rollable = spec.Rollable;
            obstacle.rushResolution = spec.Rush;
            obstacle.groundDeathAnimationType = spec.GroundDeath;
            // Every obstacle gets the head death animation in the air, whatever its ground death
            // is.
            obstacle.airDeathAnimationType = DeathAnimationType.DEATH_HEAD;
            // The two empty rows have no material, so their death sounds and interaction effects
            // stay unset.
            if (spec.Material != null)
            {
                // Each sound is a prefix plus the material, so a "wood" row uses "death_wood",
                // "hit_wood", "bump_wood", "bounce_wood" and "smash_wood".
                obstacle.groundDeathSFX = "death_" + spec.Material;
                obstacle.airDeathSFX = "death_air";
                obstacle.hardInteraction = Prefabs.Effects("hit_" + spec.Material, "ObstacleHit");
                // Soft and bump interactions get equal but separate sets.
                obstacle.softInteraction = Prefabs.Effects("bump_" + spec.Material, "ObstacleHit");
                obstacle.bumpInteraction = Prefabs.Effects("bump_" + spec.Material, "ObstacleHit");
                obstacle.bounceInteraction = Prefabs.Effects("bounce_" + spec.Material, "ObstacleBounce");
                obstacle.rushInteraction = Prefabs.Effects("smash_" + spec.Material, "ObstacleSmash");
            }
            obstacle.bounceType = spec.Bounce ?? BounceType.BOUNCE_REGULAR;
            // Only rows that are both animated and bouncy (the pigs, mushrooms and watermill)
            // bounce through the Animator on "Mesh"; all other rows fall back to scaling.
            obstacle.bounceAnimType = spec.Animated && spec.Bounce.HasValue ? BounceAnimationType.BAT_ANIMATOR : BounceAnimationType.BAT_SCALE;
            // The throw arc and squeeze settings below are the same for every obstacle.
            obstacle.throwCurve = Build.Arc();
            obstacle.throwHeight = 0.8f;
            obstacle.throwDuration = 0.8f;
            obstacle.squezzeCurve = Build.Curve(0f, 1f, 0.3f, 0.5f, 1f, 1f);
            obstacle.squezzeAmount = 1f;
            obstacle.squezzeDuration = 0.35f;

            // Null for a plain ObstacleObject, which then gets no trigger child.
            TriggerableObstacle triggerable = obstacle as TriggerableObstacle;
            if (triggerable != null)
            {
                triggerable.customSpeed = spec.Speed;
                triggerable.interpolationDuration = 2f;
                // The trigger interaction has a sound but no visual effect name.
                triggerable.triggerInteraction = Prefabs.Effects(spec.TriggerSound, "");
                GameObject triggers = Build.Object("Triggers", root.transform);
                // The trigger sits at local (0, 0.3, TriggerZ), so the first bull's is 4 units
                // back along z and the second bull's 5; its 2.4-wide box is far wider than any
                // obstacle box here.
                GameObject trigger = Build.Object("Trigger", triggers.transform, new Vector3(0f, 0.3f, spec.TriggerZ.Value));
                Build.Box(trigger, new Vector3(2.4f, 0.6f, 0.3f), Vector3.zero);
                trigger.AddComponent<ObstacleTrigger>();
            }
            // Runs after the Triggers child and every field above are in place, since the summary
            // has it link them.
            obstacle.SetupGroups();

            // Set last and recursively so the Mesh, Buzz and Triggers children share the obstacle
            // layer with the root.
            Prefabs.SetLayer(root, Scenes.ObstacleLayer);
            return root;
        }
    }
}
