using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays soft currency at evenly spaced offsets along a direction from this transform.
/// </summary>
public class SoftCurrencyLine : CurrencySpawnLocator 
{
	public List<float> offsets;
	public float length = 1f;				//	In units
	public float objectsPerUnit = 5f;
	public int increments; //increments = number of objects
	public Vector3 direction = Vector3.forward;
	//Set this to TRUE if you want the line to take into account the line's length when spawning objects
	public bool useEvenDistribution = true;
	public float calculatedOffset; //offset = increment per object
	
	void Awake ()
	{
		currencyType = CurrencyType.CURRENCY_SOFT;
	}
	
	private void CalculateObjectPosition()
	{
		offsets.Clear();
		
		// In the editor the inspector rate is always used; at runtime a zero rate falls back to
		// the level config rate.
		if (Application.isPlaying == false)	//	Not playing -> prev
			increments = (int)(length * objectsPerUnit);
		else if (objectsPerUnit != 0)	//	Playing and custom setting not zero
			increments = (int)(length * objectsPerUnit);
		else 
			increments = (int)(length * GameManager.gameConfig.levelConfig.softCurrencyPerUnit);
		{
			//Even distribution: objects spawn based on the line's length
		   if (useEvenDistribution)
		   {
		     // Even spacing fills the length exactly, e.g. length 2 with 10 objects gives 0.2
		     // apart; zero objects leave offset 0.
		     if (increments > 0)
					calculatedOffset = length / increments;
			   else
					calculatedOffset = increments;
		   }
		   //Uneven distribution: objects spawn based on the times per second they should be instantiated
		   else
			 {
				 // Uneven spacing uses 1 / rate, so the line may end short of or past its length.
				 if (objectsPerUnit != 0)
					 calculatedOffset = 1 / objectsPerUnit;
				 else
					 calculatedOffset = 1 / GameManager.gameConfig.levelConfig.softCurrencyPerUnit;
			 }
		}
		
		for(int i=0;i < increments; i++)
		{
			float offset = i * calculatedOffset;
			offsets.Add(offset);
		}
	}
	
	public override void Initialize()
	{
		for (int i = 0; i < offsets.Count; i++)
		{
			AddSoftCurrencyObject(offsets[i]);
		}
	}
	
	public void AddSoftCurrencyObject(Vector3 offsetPosition)
	{
		GameObject gem = Spawn();
		gem.transform.position = offsetPosition;
	}
	
	public void AddSoftCurrencyObject(float objectOffset)
	{
		AddSoftCurrencyObject(objectOffset,direction);
	}
	
	public void AddSoftCurrencyObject(float objectOffset, Vector3 direction)
	{
		Vector3 directionNorm = direction.normalized;
		Vector3 offsetPosition = transform.position + (directionNorm * objectOffset);
		AddSoftCurrencyObject(offsetPosition);
	}
	
	public virtual void UpdateLine()
	{
		//Clear old objects
		offsets.Clear();
		// Children are destroyed immediately in the editor, since deferred Destroy is not allowed
		// outside play mode.
		spawnedObjects.Clear();
		
		for (int i = transform.childCount-1; i >= 0; i--)
		{
			if (Application.isPlaying == false)
				DestroyImmediate(transform.GetChild(i).gameObject);
			else
				Destroy (transform.GetChild(i).gameObject);
		}
		
		//Calculate new positions
		CalculateObjectPosition();
		
		//Generate new objects
		Initialize();
	}
	
	public override void ResetAdapter()
	{
		Deactivate();
		
		if(Application.isPlaying == true)
		{
			// At runtime the line is refilled only while the player state does not carry FINISHED.
			if((PlayerController.state & PlayerState.FINISHED) != PlayerState.FINISHED)
				Initialize();
		}else
		{
			Initialize ();
		}
	}
}
