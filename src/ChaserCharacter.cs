/*
 * Moves and animates one chasing character through its Animator's transform. Init puts it at the
 * intro pose and resets the chase target, and IntroExitAction snaps it half a unit behind that
 * target. After that, MoveToward eases it toward a point on each call, by a fraction that power
 * scales.
 */
using System;
using UnityEngine;

[Serializable]
public class ChaserCharacter
{
	public string Name;
	public Transform ChaseTarget;
	public Animator ChaserAnimator;
	public Vector3 TargetStartPos;
	public Vector3 IntroPos;
	public float power = .2f;

	public void Init()
	{
		ChaserAnimator.transform.position = IntroPos;
		ChaserAnimator.transform.rotation = Quaternion.Euler(Vector3.up * 190);
		ChaserAnimator.transform.localScale = Vector3.one * 1.17f;
		ChaseTarget.localPosition = TargetStartPos;
	}
	
	public void IntroAction()
	{
		ChaserAnimator.SetTrigger("IntroAction");
	}
	
	public void IntroExitAction()
	{
		ChaserAnimator.transform.position = ChaseTarget.position - Vector3.forward * .5f;
		ChaserAnimator.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
	
	public void MoveToward(Vector3 target, float speed)
	{
		// Each call covers power * speed of the remaining gap, so the approach slows as it closes.
		// For example, power .2 at speed .5 covers 10%.
		ChaserAnimator.transform.position = Vector3.Lerp(ChaserAnimator.transform.position, target,power * speed);
	}

	public void RandomizePower()
	{
		// Integer Range gives 0..99, so 34 of the 100 values pass. When this branch fires, power
		// drops to .02–.1.
		if(UnityEngine.Random.Range(0, 100) <= 33)	{ power = UnityEngine.Random.Range(.02f, .1f);}
	}
	
	public void Jump()
	{
		ChaserAnimator.SetFloat("RandomJump",UnityEngine.Random.Range(0,3));
		ChaserAnimator.SetTrigger("Jump");
		ChaserAnimator.Play("RunTree");
	}
}
