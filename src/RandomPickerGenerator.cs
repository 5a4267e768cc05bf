/*
 * Picks a pickup prefab at random and can spawn a power-up as a child. With generateOnAwake set,
 * Awake rolls an integer and loads the prefab of the first PrefabChance entry whose chance exceeds
 * the roll, from Resources under "PickUps/", into objects[0]. RandomPowerUp makes the same roll
 * while no power-up exists. SpawnPowerUp instantiates a given prefab at this position once and
 * parents it here.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PrefabProbability
{
    public String name;
    public float chance;
}

public class RandomPickerGenerator : MonoBehaviour, IHRPoolable
{
    public List<PrefabProbability> PrefabChance;

    public List<GameObject> objects;
    private string resourceFolder;

    private int chance;
    public bool generateOnAwake = false;

    public GameObject PowerUp;


    public void ResetAdapter()
    {
       
    }
    void Awake()
    {
        if(generateOnAwake)
        {
            resourceFolder = "PickUps/";

            // Random.Range with int arguments excludes the upper bound, so the roll runs from 0 to
            // 100. The thresholds are cumulative and must ascend: with 30, 70 and 100, a roll of
            // 45 picks the second entry, and a roll of 100 matches none and leaves objects[0] as
            // it was.
            chance = UnityEngine.Random.Range(0, 101);

            if (chance < PrefabChance[0].chance)
            {
                // objects needs at least one element, because only index 0 is written.
                objects[0] = Resources.Load(resourceFolder + PrefabChance[0].name) as GameObject;
            }
            else if(chance < PrefabChance[1].chance)
            {
                objects[0] = Resources.Load(resourceFolder + PrefabChance[1].name) as GameObject;
            }
            else if (chance < PrefabChance[2].chance)
            {
                objects[0] = Resources.Load(resourceFolder + PrefabChance[2].name) as GameObject;
            }
        }

    }

    public void RandomPowerUp()
    {
        if(PowerUp == null)
        {
            resourceFolder = "PickUps/";

            chance = UnityEngine.Random.Range(0, 101);

            if (chance < PrefabChance[0].chance)
            {
                objects[0] = Resources.Load(resourceFolder + PrefabChance[0].name) as GameObject;
            }
            else if (chance < PrefabChance[1].chance)
            {
                objects[0] = Resources.Load(resourceFolder + PrefabChance[1].name) as GameObject;
            }
            else if (chance < PrefabChance[2].chance)
            {
                objects[0] = Resources.Load(resourceFolder + PrefabChance[2].name) as GameObject;
            }

        }
    }

    public void SpawnPowerUp(GameObject prefab)
    {
        // Once PowerUp is set, further calls do nothing until it is cleared.
        if (PowerUp == null)
        {
            PowerUp = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
            // Setting the parent keeps the world position, so the power-up stays where it was
            // instantiated.
            PowerUp.transform.parent = transform;
        }
    }
}
