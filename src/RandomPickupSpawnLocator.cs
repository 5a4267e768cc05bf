/*
 * Defines the four pickup kinds and a locator that spawns one at random from randomObjectTypes,
 * falling back to the super-jump pickup, and keeps a back-reference on the spawned pickup while it
 * is active. In play mode it spawns only when GameRuntimeData's power-up cooldown check passes and
 * otherwise deactivates; in the editor it always spawns.
 */
using TabTale;
using UnityEngine;

/// <summary>
/// Unity serializes enum fields as integers, so new members belong at the end to keep stored values
/// pointing at the same kind.
/// </summary>
public enum PickupType
{
    PICKUP_MAGNET,
    PICKUP_DOUBLE_CURRENCY,
    PICKUP_FLY,
    PICKUP_SUPER_JUMP
}

public class RandomPickupSpawnLocator : SpawnLocator<BasePickup, PickupType>
{
    public const string path = "Pickups/";

    public override string GetStringFromIndex()
    {
        if (randomObjectTypes.Count > 0)
        {
            // No System import here, so Random is UnityEngine.Random. The maximum is excluded,
            // giving an index from 0 to Count minus 1.
            var randomIndex = Random.Range(0, randomObjectTypes.Count);
            return GetResourcePath(randomObjectTypes[randomIndex]);
        }

        return GetResourcePath(PickupType.PICKUP_SUPER_JUMP);
    }

    public override void Initialize()
    {
        if (Application.isPlaying)
        {
            // A failed cooldown check deactivates the locator instead of spawning.
            if (GameRuntimeData.instance.CheckPowerupCooldown())
            {
                base.Initialize();
            }
            else
            {
                this.Deactivate();
            }
        }
        else
        {
            base.Initialize();

            // Only the editor branch links the pickup here. In play mode the link is made in
            // SpawnRandom.
            spawnedObject.locator = this;
        }
    }

    public override void SpawnRandom()
    {
        base.SpawnRandom();

        spawnedObject.locator = this;
    }

    public override void Deactivate()
    {
        if (spawnedObject != null)
        {
            spawnedObject.locator = null;
        }

        base.Deactivate();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // The 0.2 cube is raised by half its height so its base rests on the locator position.
        var position = transform.position + new Vector3(0f, 0.1f, 0f);
        Gizmos.DrawWireCube(position, new Vector3(0.2f, 0.2f, 0.2f));
    }

    public static string GetResourcePath(PickupType pickupType)
    {
        var path = string.Empty;

        switch (pickupType)
        {
            case PickupType.PICKUP_MAGNET:
                path = RandomPickupSpawnLocator.path + "Magnet";
                break;
            case PickupType.PICKUP_DOUBLE_CURRENCY:
                path = RandomPickupSpawnLocator.path + "DoubleHoney";
                break;
            case PickupType.PICKUP_FLY:
                path = RandomPickupSpawnLocator.path + "Chickens";
                break;
            case PickupType.PICKUP_SUPER_JUMP:
                path = RandomPickupSpawnLocator.path + "JackInTheBox";
                break;
            default:
                // An unlisted value returns an empty string rather than throwing.
                break;
        }

        return path;
    }
}
