/*
 * Places a currency pickup at this point of a pooled segment. Soft currency spawns on every
 * Initialize. Hard currency spawns with the level config's chance during play and on every
 * Initialize in the editor. Pickups come from HRPool, are parented here and tracked in
 * spawnedObjects. Deactivate hands back those still parented here, and ResetAdapter frees them and
 * then spawns again unless the player has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurrencySpawnLocator : PoolableSegmentItem
{
    public CurrencyType currencyType;
    public List<GameObject> spawnedObjects;

    public virtual void Initialize()
    {
        var spawnChance = 0f;

        switch (currencyType) {
            case CurrencyType.CURRENCY_SOFT:
                spawnChance = 1f;
                break;

            case CurrencyType.CURRENCY_HARD:
                if (Application.isPlaying) {
                    spawnChance = GameManager.gameConfig.levelConfig.hardCurrencySpawnChance;
                } else {
                    spawnChance = 1f;
                }
                break;
            default:
                // Any other currency type throws.
                throw new ArgumentOutOfRangeException();
        }
		
		// A chance of 0.25 spawns when the roll is 0.25 or lower; a chance of 1 spawns on every
		// call.
		if(spawnChance >= UnityEngine.Random.Range (0f,1f))
			Spawn ();
    }

    protected virtual GameObject Spawn()
    {
        var spawn = HRPool.ObtainCurrency(currencyType);
        spawn.transform.position = transform.position;
        spawn.transform.SetParent(transform);
        spawnedObjects.Add(spawn);
        return spawn;
    }

    protected virtual void OnDrawGizmos()
    {
        switch (currencyType)
        {
            case CurrencyType.CURRENCY_HARD:
                Gizmos.color = Color.red;
                break;
            case CurrencyType.CURRENCY_SOFT:
                Gizmos.color = Color.yellow;
                break;
        }
        Gizmos.DrawSphere(transform.position, 0.025f);
    }

    public override void Deactivate()
    {
        if (spawnedObjects.Count > 0)
        {
            for (var i = spawnedObjects.Count - 1; i >= 0; i--)
            {
                if (spawnedObjects[i] != null)
                {
                    // Only pickups still parented here go back to the pool; ones moved under
                    // another parent are left, though the list is still cleared.
                    if (spawnedObjects[i].transform.parent == transform)
                    {
                        HRPool.FreeCurrency(spawnedObjects[i], currencyType);
                    }
                }
            }
            spawnedObjects.Clear();
        }
    }

    public override void ResetAdapter()
    {
        Deactivate();
        if (Application.isPlaying)
        {
            // Bit test on the player state flags: re-initializes only when FINISHED is not set.
            if ((PlayerController.state & PlayerState.FINISHED) != PlayerState.FINISHED)
            {
                Initialize();
            }
        }
        else
        {
            Initialize();
        }
    }
}
