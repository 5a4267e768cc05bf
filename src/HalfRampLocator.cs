/*
 * Spawns one RampObstacleSpawnLocator per entry in rampTypes, in a row along the z axis under this
 * object. Each one gets the whole rampTypes list as its candidate obstacle types.
 */
using UnityEngine;
using System.Collections.Generic;

public class HalfRampLocator : RampLocator<ObstacleType> {


    protected override void GenerateRamps()
    {
        Vector3 nextPos = this.transform.position;
        // Starts half a ramp length ahead so each locator sits at a ramp's centre; with position z
        // 0 and size z 10, locators land at 5, 15, 25.
        nextPos[2] += this.singleRampSize[2] * 0.5f;

        for (int i = 0; i < rampTypes.Count; i++)
        {

            GameObject go = (GameObject.Instantiate(Resources.Load(RampObstacleSpawnLocator.rampObstacleSpawnLocatorPath)) as GameObject);
            go.name = "RampLocator" + i;
            RampObstacleSpawnLocator locator = go.GetComponent<RampObstacleSpawnLocator>();
            if (locator == null)
            {
                Debug.LogError("RampLocator FAILED to instantiate Locator! Check if prefab has a valid script component.");
            }else {
                if(locator.randomObjectTypes.Count != 0)
                {
                    // Clears types the prefab already carries so each locator holds only this
                    // list.
                    locator.randomObjectTypes.Clear();
                }
                locator.randomObjectTypes.AddRange(this.rampTypes);

                locator.transform.position = nextPos;
                locator.transform.SetParent(this.transform);
            }
            nextPos[2] += this.singleRampSize[2];
            
            locator.transform.SetParent(this.transform);
            this.activeRampList.Add(locator);

            locator.ResetAdapter();

        }
    }

    protected override List<ObstacleType> GetObstacleTypes(ObstacleType rampType)
    {
        // Ignores rampType; every ramp offers the same full list.
        return this.rampTypes;
    }


}
