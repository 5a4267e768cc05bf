using UnityEngine;

/// <summary>
/// Receives the trigger events a CollisionDetector sees, with the side it watches.
/// </summary>
public interface ICollisionListener
{
    void CollisionEnter(Collider detector, Collider other, Direction direction);
    void CollisionStay(Collider detector, Collider other, Direction direction);
    void CollisionExit(Collider detector, Collider other, Direction direction);
}
