using UnityEngine;

/// <summary>
/// Side of the player a detector watches. The absolute value minus one is the bounds axis (x, y,
/// z) and the sign is the side along it.
/// </summary>
public enum Direction
{
    LEFT = -1,
    RIGHT = 1,
    DOWN = -2,
    UP = 2,
    BACKWARDS = -3,
    FORWARD = 3
}

/// <summary>
/// Forwards this object's trigger events to target, which must implement ICollisionListener. Enter
/// is always forwarded; stay and exit only when flagged.
/// </summary>
public class CollisionDetector : MonoBehaviour {

	public MonoBehaviour target;
	public bool detectStay;
	public bool detectExit;
	public Direction direction;
	private ICollisionListener collisionListener;


	void Awake() {
		collisionListener = target as ICollisionListener;
	}

	void OnTriggerEnter(Collider other) {
		collisionListener.CollisionEnter(this.collider, other, direction);
	}

	void OnTriggerStay(Collider other) {
		if(detectStay) {
			collisionListener.CollisionStay(this.collider, other, direction);
		}
	}

	void OnTriggerExit(Collider other) {
		if(detectExit) {
			collisionListener.CollisionExit(this.collider, other, direction);
		}
	}

}
