/*
 * Spawn locator for obstacles. It picks a type from randomObjectTypes, falling back to a crate box
 * when that list is empty, maps the type to a Resources path under Obstacles/, and gives the
 * spawned obstacle a back-reference to this locator that Deactivate clears. SetRandomRotation
 * randomizes the selected axes of the spawned mesh. InitPool registers each prefab under the same
 * folder with HRPool, keyed by path plus asset name, so GetPath must produce exactly those asset
 * names for lookups to match.
 */
using System;
using TabTale;
using UnityEngine;

public class RandomObstacleSpawnLocator : SpawnLocator<ObstacleObject, ObstacleType>
{
    public const string locatorPath = "Engine/RandomObstacleSpawnLocator";
    /// <summary>
    /// Prefix shared by InitPool and GetPath. Changing it here changes both the pool keys and the
    /// lookups together.
    /// </summary>
    public const string path = "Obstacles/";

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // The 0.35 cube is raised by half its height, 0.175, so its base sits on the locator
        // position.
        var position = transform.position + new Vector3(0f, 0.175f, 0f);
        Gizmos.DrawWireCube(position, new Vector3(0.35f, 0.35f, 0.35f));
    }

    public override void Initialize()
    {
        base.Initialize();

        // Set after base.Initialize, so the back-reference goes on whatever spawnedObject holds
        // once base setup has run.
        spawnedObject.locator = this;
    }

    public override string GetStringFromIndex()
    {
        if (randomObjectTypes.Count > 0)
        {
            // Fully qualified because using System makes Random ambiguous. The integer overload
            // excludes the maximum, so 3 types give an index of 0, 1 or 2.
            var randomIndex = UnityEngine.Random.Range(0, randomObjectTypes.Count);
            return GetPath(randomObjectTypes[randomIndex]);
        }

        return GetPath(ObstacleType.OBSTACLE_CRATEBOX);
    }

    public override void SetRandomRotation()
    {
        // With no axis selected, the mesh keeps its rotation.
        if (!xRotate && !yRotate && !zRotate)
        {
            return;
        }

        if (spawnedObject == null)
        {
            return;
        }

        // Starts from the current angles, so axes that are not selected keep their values.
        var rotation = spawnedObject.mesh.transform.localEulerAngles;

        if (xRotate)
        {
            // The Vector3 indexer maps 0, 1 and 2 to x, y and z.
            rotation[0] = RandomAngle();
        }

        if (yRotate)
        {
            rotation[1] = RandomAngle();
        }

        if (zRotate)
        {
            rotation[2] = RandomAngle();
        }

        // Vector3 is a struct, so the edited copy has to be assigned back for the change to take
        // effect.
        spawnedObject.mesh.transform.localEulerAngles = rotation;
    }

    public override void Deactivate()
    {
        if (spawnedObject != null)
        {
            // The link is cleared before base cleanup, so a pooled obstacle does not keep pointing
            // at this locator.
            spawnedObject.locator = null;
        }

        base.Deactivate();
    }

    public static void InitPool()
    {
        // Loads every GameObject directly under Resources/Obstacles and registers it under its own
        // name.
        var resources = Resources.LoadAll<GameObject>(path);

        foreach (var resource in resources)
        {
            var resourcePath = RandomObstacleSpawnLocator.path + resource.name;
            HRPool.AddNewName(resource, resourcePath, 0);
        }
    }

    public static string GetPath(ObstacleType obstacleType)
    {
        var prefabName = string.Empty;

        switch (obstacleType)
        {
            case ObstacleType.OBSTACLE_EMPTY:
                prefabName = "Empty";
                break;
            case ObstacleType.OBSTACLE_CRATEBOX:
                prefabName = "Cratebox";
                break;
            // Each case maps one type to one prefab name. For example, OBSTACLE_BARREL becomes
            // Obstacles/Barrel.
            case ObstacleType.OBSTACLE_BARREL:
                prefabName = "Barrel";
                break;
            case ObstacleType.OBSTACLE_HURDLE:
                prefabName = "Hurdle";
                break;
            case ObstacleType.OBSTACLE_ROCK:
                prefabName = "Rock";
                break;
            case ObstacleType.OBSTACLE_ROCKS:
                prefabName = "Rocks";
                break;
            case ObstacleType.OBSTACLE_WOODEN_BILLBOARD:
                prefabName = "WoodenBillboard";
                break;
            case ObstacleType.OBSTACLE_PIG_01:
                prefabName = "Pig1";
                break;
            case ObstacleType.OBSTACLE_PIG_02:
                prefabName = "Pig2";
                break;
            case ObstacleType.OBSTACLE_PIG_03:
                prefabName = "Pig3";
                break;
            case ObstacleType.OBSTACLE_MAYPOLE:
                prefabName = "Maypole";
                break;
            case ObstacleType.OBSTACLE_MUSHROOM:
                prefabName = "BigMushroom";
                break;
            case ObstacleType.OBSTACLE_STAND_BLUE:
                prefabName = "StandBlue";
                break;
            case ObstacleType.OBSTACLE_STAND_PINK:
                prefabName = "StandPink";
                break;
            case ObstacleType.OBSTACLE_STAND_RED:
                prefabName = "StandRed";
                break;
            case ObstacleType.OBSTACLE_LADDER:
                prefabName = "Ladder";
                break;
            case ObstacleType.OBSTACLE_BULL:
                prefabName = "Bull";
                break;
            case ObstacleType.OBSTACLE_TRUNK:
                prefabName = "Trunk";
                break;
            case ObstacleType.OBSTACLE_GOPHER:
                prefabName = "Gopher";
                break;
            case ObstacleType.OBSTACLE_WOODEN_BILLBOARD_SOLID:
                prefabName = "WoodenBillboardSolid";
                break;
            case ObstacleType.OBSTACLE_WATERMILL:
                prefabName = "Watermill";
                break;
            case ObstacleType.OBSTACLE_BEEHIVE:
                prefabName = "Beehive";
                break;
            case ObstacleType.OBSTACLE_TREE_STUMP:
                prefabName = "TreeStump";
                break;
            case ObstacleType.OBSTACLE_GRANNY:
                prefabName = "Granny";
                break;
            case ObstacleType.OBSTACLE_LOG_RAMP_01:
                prefabName = "LogRamp1";
                break;
            case ObstacleType.OBSTACLE_LOG_RAMP_02:
                prefabName = "LogRamp2";
                break;
            case ObstacleType.OBSTACLE_LOG_RAMP_03:
                prefabName = "LogRamp3";
                break;
            case ObstacleType.OBSTACLE_LOG_RAMP_04:
                prefabName = "LogRamp4";
                break;
            case ObstacleType.OBSTACLE_OLD_VILLAGER:
                prefabName = "VillagerOld";
                break;
            case ObstacleType.OBSTACLE_MUSHROOM_UNDERGROUND:
                prefabName = "BigMushroomUnderground";
                break;
            case ObstacleType.OBSTACLE_FALING_TREE:
                prefabName = "TreeFall";
                break;
            case ObstacleType.OBSTACLE_BULL_02:
                prefabName = "Bull2";
                break;
            case ObstacleType.OBSTACLE_EMPTY_TRIGGERABLE:
                // This type resolves to a prefab whose name does not follow the type name.
                prefabName = "BridgeWaterSoundEff";
                break;
            case ObstacleType.OBSTACLE_TRUNK_ROLL:
                prefabName = "TrunkRoll";
                break;
            case ObstacleType.OBSTACLE_TRUNK_WIDE:
                prefabName = "TrunkWide";
                break;
            default:
                // Any type without a case throws, so a new ObstacleType member needs a case here
                // before it can spawn.
                throw new ArgumentOutOfRangeException();
        }

        return RandomObstacleSpawnLocator.path + prefabName;
    }
}
