/*
 * Bundles the two colliders of a contact with a direction. The constructor also looks up an
 * ObstacleObject on the other collider and leaves obstacle null when it has none.
 */
using System;
using UnityEngine;


[Serializable]
public class CollisionInfo
{
    public Collider detector;
    public Collider other;
    public ObstacleObject obstacle;
    public Direction direction = Direction.FORWARD;

    public CollisionInfo(Collider detector, Collider other, Direction direction = Direction.FORWARD)
    {
        this.detector = detector;
        this.other = other;
        this.direction = direction;
        // other must be non-null here, since GetComponent is called on it.
        obstacle = other.GetComponent<ObstacleObject>();
    }
}
