/*
 * Animates jar scale pops. The singleton's Update ticks each queued DoubleJarTween every frame.
 * Each tick sets the jar's scale to one plus ScaleVector times a curve value, taken from the
 * back-out curve or, when reversed, the back-in curve, over ScaleDuration. A finished tween is
 * dropped on a later Update pass. Tweens reach the shared duration, curves and vector through
 * Core, so one manager must exist before any tween is ticked.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoubleJarTweenManager : MonoBehaviour {

	public static DoubleJarTweenManager Core;

	public float ScaleDuration = .3f;
	public Vector3 ScaleVector = new Vector3(.4f,.4f,.4f);
	public AnimationCurve easeTypeBackOut;
	public AnimationCurve easeTypeBackIn;

	public Transform testJar;

	public List<DoubleJarTween> jarsToScale = new List<DoubleJarTween>();

	void Awake () {
		if (Core == null) 
		{
			Core = this;
		} else {
			Destroy(gameObject);
		}
	}

	//-------------------------------------------------------------

	void Start () {

	}

	void Update () 
	{
		if (jarsToScale.Count == 0)
			return;
		
		// Walks backwards so removing entry i does not skip the next one.
		for (int i = jarsToScale.Count - 1; i >= 0; i--) {
			
			if (jarsToScale [i].done) {
				jarsToScale.Remove (jarsToScale [i]);
			} else {
				jarsToScale [i].UpdateScale ();
			}
		}
	}

	public void AddJarTween(DoubleJarTween tween){
		jarsToScale.Add (tween);
	}
	public void RemoveJarTween(DoubleJarTween tween){
		// Only marks the tween done; the jar keeps its last scale, and Update drops it on its next
		// pass.
		tween.done = true;
	}
}

[System.Serializable]
public class DoubleJarTween{
	public Transform Jar;
	public float Counter;
	public bool done = false;
	public bool reverse = false;

	public DoubleJarTween(){
	}

	/// <summary>
	/// Sets done once Counter passes ScaleDuration but still applies that frame's scale. With
	/// ScaleDuration 0.3 and a curve value of 1, the scale becomes 1.4 on each axis.
	/// </summary>
	public void UpdateScale(){
		if (done)return;
		if (!done && Counter > DoubleJarTweenManager.Core.ScaleDuration) 
		{
			done = true;
		}
		float t = 0f;
		if (reverse) {
			t = DoubleJarTweenManager.Core.easeTypeBackIn.Evaluate(Counter / DoubleJarTweenManager.Core.ScaleDuration);
		} else {
			t = DoubleJarTweenManager.Core.easeTypeBackOut.Evaluate(Counter / DoubleJarTweenManager.Core.ScaleDuration);
		}

		Jar.localScale = Vector3.one + DoubleJarTweenManager.Core.ScaleVector * t;

		Counter += Time.deltaTime;
	}

}
