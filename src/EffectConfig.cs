/*
 * Runs a pooled particle effect: Awake caches the ParticleSystem and PoolableAdapter, Init moves
 * or parents it onto target, and Update times non-looping systems against their duration, handing
 * the adapter to HRPool.Free once it passes. Separately, when not onPosition, Update eases the
 * effect toward target plus followOffest.
 */
using UnityEngine;

public class EffectConfig : MonoBehaviour 
{
	public bool loop;
	public bool instantOrSoftEnd;
	public string targetName = string.Empty;
	public float emitSpeed;
	public float followSpeed;
	public ParticleSystem particleSystem;
	public bool parent ;
	public bool onPosition;
	public bool follow;
	public Vector3 followOffest;
	PoolableAdapter poolableAdapter;
	public Transform target,effLocator;

	float counter;
	float timeStarted;
	float designatedTime;
	bool readyForFree;


	public void Awake(){
		particleSystem = GetComponent<ParticleSystem> ();
		poolableAdapter = GetComponent<PoolableAdapter> ();
	}

	public void Init()
	{
		if (parent) {
			transform.position = target.position;
			transform.parent = target;
		}
        else if (onPosition) { 
			transform.position =target.position;
		}
		if (loop) {
			particleSystem.loop = true;
		}
		timeStarted = Time.deltaTime;
		designatedTime = particleSystem.duration;
	}

	void Update()
	{ 
		if (!particleSystem.loop) {
			counter += Time.deltaTime; 
		if (counter - timeStarted > designatedTime) {
				StartTime ();
			}
		}
	    if (!onPosition) {
			if (target != null && follow) {
					// The Lerp factor is deltaTime times followSpeed, so at 0.02 s and a speed of
					// 5 the effect closes 10% of the gap each frame.
					transform.position = Vector3.Lerp (transform.position, target.transform.position + followOffest, Time.deltaTime * followSpeed);
			}
		}
	}
		
	public void StartTime()
	{
			if (particleSystem != null) {
				// The timers are zeroed before freeing so a reused instance times from scratch.
				counter = 0;
				timeStarted = 0;
			HRPool.Free (poolableAdapter);
			}
	}

}
