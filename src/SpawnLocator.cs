/*
 * Base for pool-backed spawners: a subclass names the pool key through GetStringFromIndex.
 * Initialize takes an adapter from HRPool, matches it to this transform, parents it and can
 * randomize its rotation. ResetAdapter frees what is there, then spawns again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TabTale;

public abstract class SpawnLocator <T, TType> : PoolableSegmentItem where T : PoolableAdapter
{
	public T spawnedObject;
	public List<TType> randomObjectTypes;
	protected string key;
	public bool xRotate;
	public bool yRotate;
	public bool zRotate;
	public float rotationStep;
	public float rotationOffset;
	
	public override void ResetAdapter()
	{
		Deactivate();
		Initialize();
	}
	
	public override void Deactivate()
	{
		if(spawnedObject != null)
		{
			HRPool.Free<T>(spawnedObject);	
			spawnedObject = null;
		}
		// Every child is handed back to the pool, not only the tracked spawnedObject.
		if(transform.childCount > 0)
		{
			for (int i = transform.childCount-1; i >= 0; i--)
			{
				Transform child = transform.GetChild(i);
				
				HRPool.Free(child.gameObject);
			}
		}
		// Destroys any child still parented after the pool pass.
		if(transform.childCount > 0)
		{
			for (int i = transform.childCount-1; i >= 0; i--)
			{
				Transform child = transform.GetChild(i);
				Destroy(child.gameObject);
			}
		}
	}
	
	public virtual void Initialize()
	{
		SpawnRandom();
		
		if(xRotate || yRotate || zRotate)
		{
			if(spawnedObject != null)
			{
				SetRandomRotation();
			}
		}
	}
	//----------------------------------- RANDOM -----------------------------------
	public virtual void SpawnRandom()
	{
		key = GetStringFromIndex();
			
		GameObject objectToSpawn = null;
		PoolableAdapter adapter = HRPool.ObtainAdapter(key);
		objectToSpawn = adapter.gameObject;
		
		objectToSpawn.transform.position = transform.position;
		objectToSpawn.transform.rotation = transform.rotation;
		objectToSpawn.transform.localScale = transform.localScale;
		
		objectToSpawn.transform.SetParent(transform);
		
		// Null if the adapter is not a T, and Initialize then skips rotation.
		spawnedObject = adapter as T;
	}
	
	public virtual void SetRandomRotation()
	{
		Vector3 rotation = spawnedObject.transform.localEulerAngles;
		
		if(xRotate)
		{
			rotation[0] = RandomAngle();
		}
		if(yRotate)
		{
			rotation[1] = RandomAngle();
		}
		if(zRotate)
		{
			rotation[2] = RandomAngle();
		}
		
		spawnedObject.transform.localEulerAngles = rotation;
	}

	public float RandomAngle()
	{
		return RandomAngle(rotationStep, rotationOffset);
	}
	
	public static float RandomAngle(float step, float offset)
	{
		// Step is clamped to 1..360.
		if(step < 1)
			step = 1;
		if(step > 360)
			step = 360;
		
		int numberOfSteps = (int)(360 / step);
		
		// For example, step 90 and offset 5 give 4 steps, so the angle is 0, 90, 180 or 270, each
		// moved by up to ±5 degrees.
		float angle = step * UnityEngine.Random.Range(0, numberOfSteps) + UnityEngine.Random.Range(-offset, offset);
		
		return angle;
	}
		
	public abstract string GetStringFromIndex();
}
