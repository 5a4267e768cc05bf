/*
 * Declares an empty class with no members.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ObstacleDestroyer
{
}
