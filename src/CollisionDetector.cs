using UnityEngine;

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
