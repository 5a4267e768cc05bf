/*
 * Singleton that fills its cloud list, scatters the clouds in a box and moves them toward the
 * camera each frame. If the list is empty, density prefabs are loaded from Resources at random.
 * Clouds move by currentSpeed * speedOffset along z. A cloud that passes behind the camera is
 * pushed back by the field depth, so a fixed set loops forever.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public enum CloudType{CLOUD1, CLOUD2, CLOUD3}

public class Sky : MonoBehaviour {
	
	public static Sky instance;
	
	public List<GameObject> clouds;
	public Vector3 cloudField = new Vector3(10f, 5f, 100f);
	public float height;
	public float speedOffset;
	public float density;
	
	[HideInInspector]
	public Transform cameraTransform;
	
	void Awake ()
	{
		//if there is no instance of Sky
		if(instance == null)
		{
			//the current instance is the Instance of the Sky Singleton
			instance = this;
			// Clouds are generated inside Awake, before Start places the sky.
			Initalize();
		}
		
		//if there is a Sky instance, but it's not this one : destroy it
		if(instance != this)
		{
			// Runs after the branch above, so only a second Sky is destroyed.
			Destroy(this.gameObject);
		} 
	}
	
	public static void Initalize()
	{
		instance.GenerateClouds();
	}
	
	// Use this for initialization
	void Start () 
	{
		cameraTransform = Camera.main.transform;
		
		Vector3 pos = transform.position;
		pos[0] = 0f;
		// The clouds are already children here, so moving the sky carries them along with it.
		pos[1] = height;
		pos[2] = 0f;
		transform.position = pos;
	}
	
	public void GenerateClouds()
	{
		if(clouds.Count == 0)
		{
			// The float density is compared with an int, so density 4.5 spawns 5 clouds. A list
			// filled in the inspector is used as it is.
			for(int i=0; i<density; i++)
			{
				CloudType type = (CloudType)UnityEngine.Random.Range(0, 3);
				GameObject newCloud = Instantiate(Resources.Load(GetPath(type)) as GameObject) as GameObject;
				clouds.Add(newCloud);
			}
		}
		
		foreach(GameObject cloud in clouds)
		{
			PositionCloudInField(cloud);
		}
	}
	
	void PositionCloudInField(GameObject cloud)
	{
		Vector3 pos = Vector3.zero;
		
		pos[0] = UnityEngine.Random.Range(-cloudField[0], cloudField[0]);
		// With cloudField (10,5,100), x falls in -10..10, y in 2.5..5 and z in 0..100.
		pos[1] = UnityEngine.Random.Range(cloudField[1] * 0.5f, cloudField[1]);
		pos[2] = UnityEngine.Random.Range(0, cloudField[2]);
		
		cloud.transform.position = pos;
		
		Vector3 rot = Vector3.zero;
		
		float range = UnityEngine.Random.Range(0, 1f);
		
		// Each cloud faces one of two opposite yaw angles, with even odds.
		rot[1] = range > 0.5f ? -90 : 90;
		
		cloud.transform.localEulerAngles = rot;
		
		cloud.transform.SetParent(transform);
	}
	
	void Update ()
	{
		float speed = GameRuntimeData.instance.currentSpeed * speedOffset;
		
		foreach(GameObject cloud in clouds)
		{
			Vector3 pos = cloud.transform.position;
			pos[2] -= speed;
			cloud.transform.position = pos;
			
			if (cloud.transform.position.z < cameraTransform.position.z)
			{
				ResetCloud(cloud);
			}
		}
	}
	
	void ResetCloud(GameObject cloud)
	{
		Vector3 pos = cloud.transform.position;
		// Keeps x and y. For example, a cloud at z -0.2 with field depth 100 moves to 99.8.
		pos.z += cloudField.z;
		cloud.transform.position = pos;
	}
	
	public static String GetPath(CloudType type)
	{
		String path = String.Empty;
		
		switch(type)
		{
		case CloudType.CLOUD1:
			path = "Clouds/Cloud1";
			break;
		case CloudType.CLOUD2:
			path = "Clouds/Cloud2";
			break;
		case CloudType.CLOUD3:
			path = "Clouds/Cloud3";
			break;
		}
		
		return path;
	}
}
