/*
 * Obstacle object that adds one inspector reference, a connector transform.
 */
using UnityEngine;

public class Ramp : ObstacleObject
{
    public Transform connector;
}
