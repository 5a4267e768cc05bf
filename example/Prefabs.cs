/*
 * Registers every builder the game loads by Resources path, in this order: engine objects,
 * pickups, effects, obstacles and segments. Add is the single gateway. It names each built root
 * after the last segment of its path. While the builder runs, it swaps EngineHost.Log for a filter
 * that passes only error lines and restores the old log afterwards. Blank, SetLayer and Effects
 * are shared pieces used by the builders here and in ObstaclePrefabs. The two effect name lists
 * decide which effect prefabs exist and whether each loops and follows the player or plays once in
 * place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Registers every prefab the game loads by Resources path. Art is a blank placeholder object
    /// named for what it is; each prefab carries the components the scripts read.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>Effects that last while a state lasts; their owner frees them.</summary>
        public static readonly string[] LastingEffects =
        {
            "BearHoneyRush", "Rush_End", "Bear_Magnet", "Bear_DoubleHoney", "ChickenFlying", "Revive", "BearDeath"
        };

        /// <summary>Effects played once where they start; EffectConfig frees them after their duration.</summary>
        public static readonly string[] OneShotEffects =
        {
            "HoneyPick", "HeartPickup", "BearLanding", "BearRolling", "BearHighJump", "BearSmack",
            "BearHoneyRushMetamorfozis", "ObstacleHit", "ObstacleSmash", "ObstacleBounce", "PowerUpPickup"
        };

        /// <summary>
        /// Only registers builders; none of them runs until its path is loaded.
        /// </summary>
        public static void Register()
        {
            RegisterEngine();
            RegisterPickups();
            RegisterEffects();
            ObstaclePrefabs.Register();
            SegmentPrefabs.Register();
        }

        /// <summary>
        /// Registers a builder whose root is named after the path, as a prefab file is. What the
        /// authoring code logs while it builds stays in the editor; only errors come through.
        /// </summary>
        internal static void Add(string path, Func<GameObject> build)
        {
            // For "Engine/WayPoint" this is "WayPoint"; a path without '/' is used whole.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            EngineHost.RegisterPrefab(path, () =>
            {
                // Read when the prefab is built, not when it is registered, so a log set after
                // registration is still filtered.
                TextWriter log = EngineHost.Log;
                // A null log stays null and nothing is wrapped.
                EngineHost.Log = log == null ? null : new ErrorsOnly(log);
                try
                {
                    GameObject prefab = build();
                    // Overrides whatever name the builder gave its root.
                    prefab.name = name;
                    return prefab;
                }
                finally
                {
                    // In finally, so a builder that throws still gets the outer log back while its
                    // exception propagates.
                    EngineHost.Log = log;
                }
            });
        }

        /// <summary>An empty object standing for a model.</summary>
        internal static GameObject Blank(string name, Transform parent = null)
        {
            return Build.Object(name, parent);
        }

        /// <summary>
        /// Depth-first over the whole hierarchy, root first.
        /// </summary>
        internal static void SetLayer(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                SetLayer(child.gameObject, layer);
            }
        }

        /// <summary>
        /// The player animation trigger is always left empty; the self trigger is empty unless the
        /// caller passes one.
        /// </summary>
        internal static InteractionEffectsSet Effects(string sound, string effect, string animationTrigger = "")
        {
            InteractionEffectsSet set = new InteractionEffectsSet();
            set.soundEffect = sound;
            set.visualEffect = effect;
            set.selfAnimationTrigger = animationTrigger;
            set.playerAnimationTrigger = "";
            return set;
        }

        private static void RegisterEngine()
        {
            Add("Engine/WayPoint", () => Build.Add<WayPoint>("WayPoint").gameObject);
            Add("Engine/WayPointGrid", () => Build.Add<WayPointGrid>("WayPointGrid").gameObject);
            // Built by BridgeGrid below.
            Add("Engine/WaypointGrids/BridgeWaypointGrid", BridgeGrid);
            Add(RampObstacleSpawnLocator.rampObstacleSpawnLocatorPath, () =>
            {
                RampObstacleSpawnLocator locator = Build.Add<RampObstacleSpawnLocator>("RampObstacleSpawnLocator");
                locator.gameObject.layer = Scenes.ObstacleLayer;
                return locator.gameObject;
            });
            foreach (string mesh in new[] { "Village01", "Village02", "Forest01", "Forest02", "V2FMesh", "F2VMesh" })
            {
                Add("Engine/SegmentMesh/" + mesh, () => Blank(mesh));
            }
            // The name goes into a fresh local each pass because the loop variable i is shared by
            // all iterations; a closure over i would see 4 for every cloud.
            for (int i = 1; i <= 3; i++)
            {
                string cloud = "Cloud" + i;
                Add("Clouds/" + cloud, () => Blank(cloud));
            }
            Add("Engine/CastleMesh", () =>
            {
                GameObject castle = Blank("CastleMesh");
                castle.AddComponent<Animator>();
                Blank("BouncyCastleModel", castle.transform);
                // Set recursively so the bouncy castle model child shares the obstacle layer.
                SetLayer(castle, Scenes.ObstacleLayer);
                return castle;
            });

            Add(SoftCurrencySkyLine.ResourcePath, () =>
            {
                SoftCurrencySkyLine line = Build.Add<SoftCurrencySkyLine>("SoftCurrencySkyLine");
                line.currencyType = CurrencyType.CURRENCY_SOFT;
                line.modulusDuration = 0.3f;
                line.increments = 20;
                line.startOffsetDuration = 0.5f;
                line.takeOffTime = 0.5f;
                return line.gameObject;
            });
            Add("Engine/DynamicSoftCurrencyArc", () =>
            {
                DynamicSoftCurrencyArc arc = Build.Add<DynamicSoftCurrencyArc>("DynamicSoftCurrencyArc");
                arc.currencyType = CurrencyType.CURRENCY_SOFT;
                arc.settingsOverride = DynamicSoftCurrencyArc.SettingsOverride.DENSITY;
                arc.currencyPerUnit = 6f;
                arc.origin = DynamicSoftCurrencyArc.Origin.START;
                arc.bounceType = BounceType.BOUNCE_JACK_IN_THE_BOX;
                return arc.gameObject;
            });

            // Both currencies are tagged roots with a blank model child, built by Coin.
            Add("Currency/Soft", () => Coin("HoneyJar", "SoftCurrency"));
            Add("Currency/Hard", () => Coin("Heart", "HardCurrency"));

            Add("Magnet", () =>
            {
                GameObject field = Blank("Magnet");
                field.AddComponent<Magnet>();
                // Magnet.Awake turns the field a quarter about y: local x runs backwards along the
                // track, so this box is 3 wide, 4 long and centred 1 ahead of the player.
                Build.Box(field, new Vector3(4f, 1f, 3f), new Vector3(-1f, 0.5f, 0f));
                // Scenes.Register makes this layer ignore the obstacle and pickup layers.
                field.layer = Scenes.MagnetLayer;
                return field;
            });
        }

        /// <summary>
        /// Three lanes of waypoints at z = 0, 4 and 8, laid by WayPointGrid.GenerateGrid for a
        /// length of 8 (the transition segment sets their segment when it takes the grid).
        /// </summary>
        private static GameObject BridgeGrid()
        {
            WayPointGrid grid = Build.Add<WayPointGrid>("BridgeWaypointGrid");
            // Made only so GenerateGrid can read a length of 8.
            grid.trackSegment = Build.Add<TrackSegment>("BridgeLength");
            grid.trackSegment.segmentLength = 8;
            grid.waypointsPerLane = 3;
            grid.GenerateGrid();
            // DestroyImmediate removes the helper at once, so it is not part of the prefab
            // returned on the next line.
            UnityEngine.Object.DestroyImmediate(grid.trackSegment.gameObject);
            return grid.gameObject;
        }

        private static GameObject Coin(string model, string tag)
        {
            GameObject coin = Blank(model);
            coin.tag = tag;
            // A 0.15 cube collider centred on the root.
            Build.Box(coin, new Vector3(0.15f, 0.15f, 0.15f), Vector3.zero);
            Blank(model + "Model", coin.transform);
            return coin;
        }

        /// <summary>The four power-ups at the paths RandomPickupSpawnLocator asks for, and the castle pump.</summary>
        private static void RegisterPickups()
        {
            // Each power-up's path comes from RandomPickupSpawnLocator, so the spawner asks for
            // the same path; the string is its pickup sound.
            Pickup<PowerUpMagnet>(PickupType.PICKUP_MAGNET, "magnet_pickup");
            Pickup<PowerUpX2>(PickupType.PICKUP_DOUBLE_CURRENCY, "double_honey_pickup");
            Pickup<PowerUpChickens>(PickupType.PICKUP_FLY, "chicken_pickup");
            Pickup<JackInTheBox>(PickupType.PICKUP_SUPER_JUMP, "jack_in_the_box");

            Add("Pickups/CastlePump", () =>
            {
                GameObject pump = Blank("CastlePump");
                BouncyCastlePump pickup = pump.AddComponent<BouncyCastlePump>();
                // The animator sits on the pump root itself, unlike the power-ups, which put
                // theirs on a "Mesh" child.
                pickup.animator = pump.AddComponent<Animator>();
                pickup.bounceType = BounceType.BOUNCE_MUSHROOM;
                Build.Box(pump, new Vector3(0.3f, 0.3f, 0.3f), new Vector3(0f, 0.15f, 0f));
                Blank("PumpModel", pump.transform);
                pump.tag = "Pickup";
                // Only the root's layer is set here, whereas Pickup<T> sets its whole hierarchy.
                pump.layer = Scenes.PickupLayer;
                return pump;
            });
        }

        /// <summary>
        /// T fixes the power-up component; the rest of the object is the same for all four
        /// power-ups.
        /// </summary>
        private static void Pickup<T>(PickupType type, string sound) where T : BasePickup
        {
            string path = RandomPickupSpawnLocator.GetResourcePath(type);
            Add(path, () =>
            {
                GameObject root = Blank("Pickup");
                T pickup = root.AddComponent<T>();
                GameObject mesh = Blank("Mesh", root.transform);
                pickup.animator = mesh.AddComponent<Animator>();
                // Picking up plays the given sound and the "PowerUpPickup" effect, with "Activate"
                // as the self animation trigger.
                pickup.pickupInteraction = Effects(sound, "PowerUpPickup", "Activate");
                Build.Box(root, new Vector3(0.3f, 0.3f, 0.3f), new Vector3(0f, 0.2f, 0f));
                root.tag = "Pickup";
                SetLayer(root, Scenes.PickupLayer);
                return root;
            });
        }

        private static void RegisterEffects()
        {
            foreach (string name in LastingEffects)
            {
                // Each effect's path is EffectManager.path with its name appended.
                Add(EffectManager.path + name, () => Effect(name, true));
            }
            foreach (string name in OneShotEffects)
            {
                Add(EffectManager.path + name, () => Effect(name, false));
            }
        }

        /// <summary>
        /// A lasting effect loops and follows the player as its child; a one-shot plays where it
        /// starts and frees itself after its duration.
        /// </summary>
        private static GameObject Effect(string name, bool lasting)
        {
            GameObject effect = Blank(name);
            ParticleSystem particles = effect.AddComponent<ParticleSystem>();
            // Lasting effects loop with a 1 s duration; one-shots run 0.6 s and do not loop.
            particles.loop = lasting;
            particles.duration = lasting ? 1f : 0.6f;
            EffectConfig config = effect.AddComponent<EffectConfig>();
            config.particleSystem = particles;
            config.loop = lasting;
            // parent and onPosition are opposites: a lasting effect is parented, and a one-shot is
            // placed at its start position.
            config.parent = lasting;
            config.onPosition = !lasting;
            effect.AddComponent<PoolableAdapter>();
            // Of all the effects, only BearDeath gets this tag.
            if (name == "BearDeath")
            {
                effect.tag = "TurnOffByEvent";
            }
            return effect;
        }

        /// <summary>Passes on only the lines Debug.LogError writes.</summary>
        private sealed class ErrorsOnly : TextWriter
        {
            /// <summary>
            /// The writer every kept line goes to; it is not disposed here.
            /// </summary>
            private readonly TextWriter inner;

            public ErrorsOnly(TextWriter inner)
            {
                this.inner = inner;
            }

            public override Encoding Encoding
            {
                get { return inner.Encoding; }
            }

            /// <summary>
            /// Lines that start with "Error" under ordinal comparison pass through; null and all
            /// other lines are dropped. Only this overload is overridden here.
            /// </summary>
            public override void WriteLine(string value)
            {
                if (value != null && value.StartsWith("Error", StringComparison.Ordinal))
                {
                    inner.WriteLine(value);
                }
            }
        }
    }
}
