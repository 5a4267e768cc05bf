/*
 * A pickup that switches on the linked castle: it marks itself used, animates, plays a sound,
 * bounces the player, then shows and inflates the castle. A reset clears the used flag and hides
 * the castle again.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BouncyCastlePump : BasePickup
{
	public BounceType bounceType;
	public BouncyCastle castle;

	void Awake ()
	{
		animator = GetComponent<Animator> ();
		if (animator != null) {
			animator.SetTrigger ("Reset");	
		}
	}

	protected override void OnPickup ()
	{
		// The whole pickup effect depends on an Animator being found in Awake; without one, a
		// pickup does nothing.
		if (animator != null) {
			used = true;
			animator.SetTrigger ("Activate");	
			MasterAudio.PlaySound ("jack_in_the_box",1f, null, 0);
            PlayerController.Bounce(bounceType);
            castle.castleMesh.gameObject.SetActive(true);
            castle.Inflate();
		}
	}

	public override void ResetAdapter ()
	{
		used = false;
		if (animator != null) {
			animator.SetTrigger ("Reset");
           
		}
        castle.animator.SetTrigger("Reset");
        castle.castleMesh.gameObject.SetActive(false);
	}
}
