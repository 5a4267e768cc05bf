using System.Collections.Generic;

using UnityEngine;



public class TrackBuilder : MonoBehaviour {

    /// <summary>
    /// Resources folder scanned for segment prefabs; also the prefix of every pool name, so the
    /// pool key for prefab "A" is "TrackSegments/A".
    /// </summary>
    public const string path = "TrackSegments/";

    //array of Lists for each track in a zone, indexed by difficulty with 0th index being level 1
    public Dictionary<string, List<TrackSegment>[]> zoneDictionary = new Dictionary<string, List<TrackSegment>[]>();


	void Awake ()
    {
        GameManager.gameManager._trackBuilder = this;
	}

    public void CreateZonesAndLevels ()
    {
        GameObject[] prefabs = Resources.LoadAll<GameObject>(path);

        foreach (GameObject g in prefabs)
        {
            string fullName = path + g.name;

            if (GameManager.gameConfig.levelConfig.overrideTrackSegmentInitialPoolSize)
            {
                HRPool.AddNewName(g, fullName, GameManager.gameConfig.levelConfig.trackSegmentInitialPoolCount);
            }
            else
            {
                HRPool.AddNewName(g, fullName);
            }

            // set up difficulty groupings
            TrackSegment t = g.GetComponent<TrackSegment>();

            // A prefab without a TrackSegment is pooled but left out of the groupings.
            if (t == null)
                continue;
            
            if (!zoneDictionary.ContainsKey(t.zone))
            {
                // One list per difficulty from 0 to maxDifficultyLevel inclusive, hence the +1; a
                // difficultyLevel above that max throws when indexed below.
                zoneDictionary.Add(t.zone,new List<TrackSegment>[GameManager.gameConfig.levelConfig.maxDifficultyLevel + 1]);
                
                for(int i = 0;i < zoneDictionary[t.zone].Length;i++)
                {
                    zoneDictionary[t.zone][i] = new List<TrackSegment>();}
            }

            zoneDictionary[t.zone][t.difficultyLevel].Add(t);
        }
    }
}
