using System;
using TabTale;
using UnityEngine;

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

/// <summary>
/// Spawns decorative scenery from the pool; it keeps no locator back-reference, unlike the obstacle
/// and pickup locators.
/// </summary>
public class RandomScenerySpawnLocator : SpawnLocator<PoolableAdapter, SceneryType> 
{
    public const string path = "Scenery/";

    public override string GetStringFromIndex()
    {
        if (randomObjectTypes.Count > 0)
        {
            var randomIndex = UnityEngine.Random.Range(0, randomObjectTypes.Count);
            return GetPath(randomObjectTypes[randomIndex]);
        }

        // An empty type list falls back to a crate box.
        return GetPath(SceneryType.SCENERY_CRATEBOX);
    }

    /// <summary>
    /// Keys match GetPath's output: "Scenery/" plus the prefab name.
    /// </summary>
    public static void InitPool()
    {
        var resources = Resources.LoadAll<GameObject>(path);

        foreach (var resource in resources)
        {
            var resourcePath = RandomScenerySpawnLocator.path + resource.name;
            HRPool.AddNewName(resource, resourcePath);
        }
    }

    public static string GetPath(SceneryType sceneryType)
    {
        var path = string.Empty;

        switch (sceneryType)
        {
            case SceneryType.SCENERY_BARREL:
                path = "Barrel";
                break;
            case SceneryType.SCENERY_BIG_MUSHROOM:
                path = "BigMushroom";
                break;
            case SceneryType.SCENERY_CANDY_STAND:
                path = "CandyStand";
                break;
            case SceneryType.SCENERY_CARRIGE:
                path = "Carrige";
                break;
            case SceneryType.SCENERY_CHURCH:
                path = "Church";
                break;
            case SceneryType.SCENERY_CRATEBOX:
                path = "Cratebox";
                break;
            case SceneryType.SCENERY_FENCE:
                path = "Fence";
                break;
            case SceneryType.SCENERY_HAY_PILE:
                path = "HayPile";
                break;
            case SceneryType.SCENERY_HILL:
                path = "Hill";
                break;
            case SceneryType.SCENERY_HOUSE2:
                path = "House2";
                break;
            case SceneryType.SCENERY_HOUSE3:
                path = "House3";
                break;
            case SceneryType.SCENERY_LADDER:
                path = "Ladder";
                break;
            case SceneryType.SCENERY_LANTERN:
                path = "Lantern";
                break;
            case SceneryType.SCENERY_MUD_3_PIGS:
                path = "Mud3Pigs";
                break;
            case SceneryType.SCENERY_ROCK:
                path = "Rock";
                break;
            case SceneryType.SCENERY_ROCKS:
                path = "Rocks";
                break;
            case SceneryType.SCENERY_STAND_BEE:
                path = "StandBee";
                break;
            case SceneryType.SCENERY_STAND_BLUE:
                path = "StandBlue";
                break;
            case SceneryType.SCENERY_STAND_PINK:
                path = "StandPink";
                break;
            case SceneryType.SCENERY_STAND_RAGS:
                path = "StandRags";
                break;
            case SceneryType.SCENERY_STAND_RED:
                path = "StandRed";
                break;
            case SceneryType.SCENERY_TENT:
                path = "Tent";
                break;
            case SceneryType.SCENERY_TOY_CANDY_CANE:
                path = "ToyCandyCane";
                break;
            case SceneryType.SCENERY_TOY_DICE:
                path = "ToyDice";
                break;
            case SceneryType.SCENERY_TOY_HORSE1:
                path = "ToyHorse1";
                break;
            case SceneryType.SCENERY_TOY_HORSE2:
                path = "ToyHorse2";
                break;
            case SceneryType.SCENERY_TREE1:
                path = "Tree1";
                break;
            case SceneryType.SCENERY_TREE2:
                path = "Tree2";
                break;
            case SceneryType.SCENERY_TRUNK:
                path = "Trunk";
                break;
            // These two enum names are spelled SCENARY, so they must be written that way to match.
            case SceneryType.SCENARY_MUD_1_PIG:
                path = "Mud1Pig";
                break;
            case SceneryType.SCENARY_MUD_2_PIGS:
                path = "Mud2Pigs";
                break;
            case SceneryType.SCENERY_TREE_STUMP:
                path = "TreeStump";
                break;
            case SceneryType.SCENERY_BUSH:
                path = "Bush";
                break;
            case SceneryType.SCENERY_BIG_BUSH:
                path = "BigBush";
                break;
            case SceneryType.SCENERY_FLOWER_1:
                path = "Flower1";
                break;
            case SceneryType.SCENERY_FLOWER_2:
                path = "Flower2";
                break;
            case SceneryType.SCENERY_FLOWER_3:
                path = "Flower3";
                break;
            case SceneryType.SCENERY_GRASS:
                path = "Grass";
                break;
            case SceneryType.SCENERY_TREE3:
                path = "Tree3";
                break;
            // Unknown types fall back to a barrel instead of throwing, unlike the obstacle
            // mapping.
            default:
                path = "Barrel";
                break;
        }

        return RandomScenerySpawnLocator.path + path;
    }
}
