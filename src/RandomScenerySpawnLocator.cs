/*
 * Defines the scenery kinds and a locator that spawns one at random from randomObjectTypes,
 * falling back to a crate box, with each kind resolved to a prefab path under Scenery/. InitPool
 * registers every prefab in that Resources folder with HRPool, keyed by path plus asset name, and
 * GetPath must reproduce those names for lookups to match. Unlike the obstacle and pickup
 * locators, GetPath never throws or returns an empty name, and no back-reference to the locator is
 * set on the spawned object.
 */
using System;
using TabTale;
using UnityEngine;

/// <summary>
/// Members take implicit values from their order, and Unity stores enum fields as integers, so new
/// kinds belong at the end.
/// </summary>
public enum SceneryType
{
    SCENERY_BARREL,
    SCENERY_BIG_MUSHROOM,
    SCENERY_CANDY_STAND,
    SCENERY_CARRIGE,
    SCENERY_CHURCH,
    SCENERY_CRATEBOX,
    SCENERY_FENCE,
    SCENERY_HAY_PILE,
    SCENERY_HILL,
    SCENERY_HOUSE2,
    SCENERY_HOUSE3,
    SCENERY_LADDER,
    SCENERY_LANTERN,
    SCENERY_MUD_3_PIGS,
    SCENERY_ROCK,
    SCENERY_ROCKS,
    SCENERY_STAND_BEE,
    SCENERY_STAND_BLUE,
    SCENERY_STAND_PINK,
    SCENERY_STAND_RAGS,
    SCENERY_STAND_RED,
    SCENERY_TENT,
    SCENERY_TOY_CANDY_CANE,
    SCENERY_TOY_DICE,
    SCENERY_TOY_HORSE1,
    SCENERY_TOY_HORSE2,
    SCENERY_TREE1,
    SCENERY_TREE2,
    SCENERY_TRUNK,
    SCENARY_MUD_1_PIG,
    SCENARY_MUD_2_PIGS,
    SCENERY_TREE_STUMP,
    SCENERY_BUSH,
    SCENERY_BIG_BUSH,
    SCENERY_FLOWER_1,
    SCENERY_FLOWER_2,
    SCENERY_FLOWER_3,
    SCENERY_GRASS,
    SCENERY_TREE3
}

public class RandomScenerySpawnLocator : SpawnLocator<PoolableAdapter, SceneryType> 
{
    /// <summary>
    /// Prefix shared by InitPool keys and GetPath results.
    /// </summary>
    public const string path = "Scenery/";

    public override string GetStringFromIndex()
    {
        if (randomObjectTypes.Count > 0)
        {
            // Qualified because using System makes Random ambiguous. The upper bound is exclusive,
            // so every listed type can be picked.
            var randomIndex = UnityEngine.Random.Range(0, randomObjectTypes.Count);
            return GetPath(randomObjectTypes[randomIndex]);
        }

        // An empty type list always yields Scenery/Cratebox.
        return GetPath(SceneryType.SCENERY_CRATEBOX);
    }

    public static void InitPool()
    {
        // Registers each GameObject under Resources/Scenery by its asset name. Unlike the obstacle
        // pool, no third argument is passed here.
        var resources = Resources.LoadAll<GameObject>(path);

        foreach (var resource in resources)
        {
            var resourcePath = RandomScenerySpawnLocator.path + resource.name;
            HRPool.AddNewName(resource, resourcePath);
        }
    }

    public static string GetPath(SceneryType sceneryType)
    {
        var prefabName = string.Empty;

        // Each case maps one kind to one prefab file name. For example, SCENERY_TREE3 becomes
        // Scenery/Tree3.
        switch (sceneryType)
        {
            case SceneryType.SCENERY_BARREL:
                prefabName = "Barrel";
                break;
            case SceneryType.SCENERY_BIG_MUSHROOM:
                prefabName = "BigMushroom";
                break;
            case SceneryType.SCENERY_CANDY_STAND:
                prefabName = "CandyStand";
                break;
            case SceneryType.SCENERY_CARRIGE:
                prefabName = "Carrige";
                break;
            case SceneryType.SCENERY_CHURCH:
                prefabName = "Church";
                break;
            case SceneryType.SCENERY_CRATEBOX:
                prefabName = "Cratebox";
                break;
            case SceneryType.SCENERY_FENCE:
                prefabName = "Fence";
                break;
            case SceneryType.SCENERY_HAY_PILE:
                prefabName = "HayPile";
                break;
            case SceneryType.SCENERY_HILL:
                prefabName = "Hill";
                break;
            case SceneryType.SCENERY_HOUSE2:
                prefabName = "House2";
                break;
            case SceneryType.SCENERY_HOUSE3:
                prefabName = "House3";
                break;
            case SceneryType.SCENERY_LADDER:
                prefabName = "Ladder";
                break;
            case SceneryType.SCENERY_LANTERN:
                prefabName = "Lantern";
                break;
            case SceneryType.SCENERY_MUD_3_PIGS:
                prefabName = "Mud3Pigs";
                break;
            case SceneryType.SCENERY_ROCK:
                prefabName = "Rock";
                break;
            case SceneryType.SCENERY_ROCKS:
                prefabName = "Rocks";
                break;
            case SceneryType.SCENERY_STAND_BEE:
                prefabName = "StandBee";
                break;
            case SceneryType.SCENERY_STAND_BLUE:
                prefabName = "StandBlue";
                break;
            case SceneryType.SCENERY_STAND_PINK:
                prefabName = "StandPink";
                break;
            case SceneryType.SCENERY_STAND_RAGS:
                prefabName = "StandRags";
                break;
            case SceneryType.SCENERY_STAND_RED:
                prefabName = "StandRed";
                break;
            case SceneryType.SCENERY_TENT:
                prefabName = "Tent";
                break;
            case SceneryType.SCENERY_TOY_CANDY_CANE:
                prefabName = "ToyCandyCane";
                break;
            case SceneryType.SCENERY_TOY_DICE:
                prefabName = "ToyDice";
                break;
            case SceneryType.SCENERY_TOY_HORSE1:
                prefabName = "ToyHorse1";
                break;
            case SceneryType.SCENERY_TOY_HORSE2:
                prefabName = "ToyHorse2";
                break;
            case SceneryType.SCENERY_TREE1:
                prefabName = "Tree1";
                break;
            case SceneryType.SCENERY_TREE2:
                prefabName = "Tree2";
                break;
            case SceneryType.SCENERY_TRUNK:
                prefabName = "Trunk";
                break;
            case SceneryType.SCENARY_MUD_1_PIG:
                prefabName = "Mud1Pig";
                break;
            case SceneryType.SCENARY_MUD_2_PIGS:
                prefabName = "Mud2Pigs";
                break;
            case SceneryType.SCENERY_TREE_STUMP:
                prefabName = "TreeStump";
                break;
            case SceneryType.SCENERY_BUSH:
                prefabName = "Bush";
                break;
            case SceneryType.SCENERY_BIG_BUSH:
                prefabName = "BigBush";
                break;
            case SceneryType.SCENERY_FLOWER_1:
                prefabName = "Flower1";
                break;
            case SceneryType.SCENERY_FLOWER_2:
                prefabName = "Flower2";
                break;
            case SceneryType.SCENERY_FLOWER_3:
                prefabName = "Flower3";
                break;
            case SceneryType.SCENERY_GRASS:
                prefabName = "Grass";
                break;
            case SceneryType.SCENERY_TREE3:
                prefabName = "Tree3";
                break;
            default:
                // Any value without a case, such as an integer cast to SceneryType, falls back to
                // the barrel prefab instead of throwing.
                prefabName = "Barrel";
                break;
        }

        // Returns the prefix plus the prefab name, matching the keys InitPool registered.
        return RandomScenerySpawnLocator.path + prefabName;
    }
}
