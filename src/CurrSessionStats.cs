/*
 * Plain counters for the current session's honey, hearts, hits and passed obstacles, with
 * heartCount starting at 1.
 */
using UnityEngine;

public class CurrSessionStats : MonoBehaviour
{
    public int honeyCount;
    public int heartCount = 1;
    public int hardObHited;
    public int softObHited;

    public int objectsJumpedOver;
    public int objectsRolledUnder;
    public int objectsAvoided;
}
