using UnityEngine;
using System.Collections.Generic;

public enum CurrencyType
{
    CURRENCY_SOFT,
    CURRENCY_HARD
}

/// <summary>
/// Global pool keyed by resource path, holding inactive instances per key, plus separate free lists
/// for soft and hard currency objects.
/// </summary>
public class HRPool : MonoBehaviour
{
	//One of the few uses of a singleton instance that we allow in the engine since this object must be persisted
	public static HRPool instance;

	/// <summary>
	/// Do not store references to objects stored in this table. We need direct access to it to speed up lookup. It is strongly encouraged you find a way to not link to other objects.
	/// This pool is the pool that holds resource objects that are shared among all assets and NEED to be shared all across all level environments.
	/// If the object is level specific, the level pool will be the place where to store that object.
	/// </summary>
	public bool logDictionary = false;
	public List<GameObject> softCurrencyPool;
	public List<GameObject> hardCurrencyPool;
	public int initialPoolSize = 20;
	public int poolMaxSize = 100;
	public Dictionary<string, List<PoolableAdapter>> poolablePrefabs = new Dictionary<string, List<PoolableAdapter>>();
	public Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> currencies = new Dictionary<string, GameObject>();

	//Do not store references to the dictionaries above. The HRPool is the last place we need to free up.

	private void Awake()
	{
		// Only the first instance registers; later copies destroy their game object.
		if(instance == null)
		{
			instance = this;	
		}else if(instance != this)
		{
			Destroy(gameObject);	
		}

		// Currency prefabs are loaded once here, so play-mode NewCurrencyObject instantiates
		// without touching Resources.
		currencies["hard"] = Resources.Load<GameObject>("Currency/Hard");
		currencies["soft"] = Resources.Load<GameObject>("Currency/Soft");
	}

	void OnLevelWasLoaded()
	{
		// The pool survives a load only when scene index 1 is loaded; loading any other scene
		// destroys it.
		if(Application.loadedLevel == 1)
		{
			print("Survived");
			DontDestroyOnLoad(this);
			// Pooled objects lay at the scene's root, so the load destroyed them with it.
			foreach(List<PoolableAdapter> pooled in poolablePrefabs.Values)
				pooled.RemoveAll(pa => pa == null);
			softCurrencyPool.RemoveAll(go => go == null);
			hardCurrencyPool.RemoveAll(go => go == null);
			//We want this to stick around
		}
		else
		{
			print ("Destoyed");
			//If its a new level we need to destroy ourself
			Destroy(this.gameObject);
		}
	}

	public static void AddNewName(GameObject resource, string key)
	{
		AddNewName(resource, key, instance.initialPoolSize);
	}

	public static void AddNewName(GameObject resource, string key, int customPoolSize)
	{
		instance.resources[key] = resource;
		AddNewName(key, customPoolSize);
	}

	/// <summary>
	/// Replaces any list already stored under key. Each prewarmed instance is deactivated after
	/// creation, and resources[key] must already be set.
	/// </summary>
	public static void AddNewName(string key, int customPoolSize)
	{
		instance.poolablePrefabs[key] = new List<PoolableAdapter>();
		for(int i=0; i<customPoolSize; i++)
		{
			PoolableAdapter pa = NewObject(key);
			instance.poolablePrefabs[key].Add(pa);
			pa.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Pops the last pooled instance and activates it before ResetAdapter runs. An empty list
	/// creates a fresh instance, which only enters the list when freed. An unknown key is loaded
	/// from Resources by that path, prewarmed with initialPoolSize, then retried. Outside play mode
	/// every call instantiates with no pooling.
	/// </summary>
	public static PoolableAdapter ObtainAdapter(string key)
	{
		GameObject go = null;
		PoolableAdapter pa = null;
		
		if(Application.isPlaying)
		{
			if(instance.resources.TryGetValue(key, out go))
			{
				if(instance.poolablePrefabs[key].Count != 0)
				{
					// Taking from the end keeps RemoveAt constant time.
					pa = instance.poolablePrefabs[key][instance.poolablePrefabs[key].Count-1];
					go = pa.gameObject;
					instance.poolablePrefabs[key].RemoveAt(instance.poolablePrefabs[key].Count-1);
					go.SetActive(true);
					pa.ResetAdapter();
					return pa;
				}
				else
				{
					pa = NewObject(key);
					pa.gameObject.SetActive(true);
					pa.ResetAdapter();
					return pa;
				}
			}
			else
			{
				AddNewName(Resources.Load<GameObject>(key), key);
				return ObtainAdapter(key);
			}
		}
		else
		{
			go = Object.Instantiate(Resources.Load<GameObject>(key)) as GameObject;
			pa = go.GetComponent<PoolableAdapter>();
			pa.ResetAdapter();
			return pa;
		}
	}

	/// <summary>
	/// Same lookup as ObtainAdapter but without ResetAdapter. The prefab needs a PoolableAdapter,
	/// because the empty-list branch reads its gameObject.
	/// </summary>
	public static GameObject Obtain(string key)
	{
		GameObject go = null;
		if(Application.isPlaying)
		{
			if(instance.resources.TryGetValue(key, out go))
			{
				if(instance.poolablePrefabs[key].Count != 0)
				{
					go = instance.poolablePrefabs[key][instance.poolablePrefabs[key].Count-1].gameObject;
					instance.poolablePrefabs[key].RemoveAt(instance.poolablePrefabs[key].Count-1);
					go.SetActive(true);
					return go;
				}
				else
				{
					PoolableAdapter pa = NewObject(key);
					pa.gameObject.SetActive(true);
					return pa.gameObject;
				}
			}
			else
			{
				AddNewName(Resources.Load<GameObject>(key), key);
				return Obtain(key);
			}
		}
		else
		{
			go = Object.Instantiate(Resources.Load<GameObject>(key)) as GameObject;
			return go;
		}
	}

	/// <summary>
	/// Returns null for an empty key. A key missing from resources throws. poolKey is stamped so
	/// Free can find the right list.
	/// </summary>
	public static PoolableAdapter NewObject(string key)
	{
		if(key == string.Empty) { return null; }

		GameObject newObj = Object.Instantiate(instance.resources[key]) as GameObject;
		PoolableAdapter pa = newObj.GetComponent<PoolableAdapter>();
		if(pa != null) 
		{ 
			pa.poolKey = key;
		}
		newObj.SetActive(true);
		
		return pa;
	}

	/// <summary>
	/// Objects without an adapter were never pooled, so they are destroyed instead.
	/// </summary>
	public static void Free(GameObject freeObject)
	{
		PoolableAdapter pa = freeObject.GetComponent<PoolableAdapter>();
		if(pa != null)
		{
			Free(pa);	
		}else{
			//If we dont find an adapter that means we dont need to generate garbage, just destroy the object, its never been pooled
			if(Application.isPlaying)
			{
				Destroy(freeObject);	
			}else{
				DestroyImmediate(freeObject);
			}
		}
		
	}

	/// <summary>
	/// A null poolKey, an empty poolKey or a key with no list destroys the object. poolMaxSize 0
	/// means no cap. With the default 100, a free onto a list of 100 destroys the object.
	/// </summary>
	public static void Free<T>(T adapter) where T : PoolableAdapter
	{
		if(Application.isPlaying == false)
		{
			DestroyImmediate(adapter.gameObject);
			return;
		}

		if(adapter != null)
		{
			if(adapter.poolKey != null)
			{
				string key = adapter.poolKey;
				if(key == string.Empty)
				{
					Destroy(adapter.gameObject);
					return;
				}
				List<PoolableAdapter> plist;
				if(instance.poolablePrefabs.TryGetValue(key, out plist))
				{
					if(instance.poolMaxSize != 0)						//If we can keep making new obstacles
					{
						if(plist.Count < instance.poolMaxSize)			//If we are beneath our maximum list size
						{
							plist.Add(adapter);
							// Detached so that destroying its former parent does not destroy the
							// pooled object with it.
							adapter.transform.parent = null;
							adapter.gameObject.SetActive(false);
						}else{
							Destroy(adapter.gameObject);
						}
					}else{
						plist.Add(adapter);
						adapter.transform.parent = null;
						adapter.gameObject.SetActive(false);
					}
					
				}else{
					//If we are free without a pool then we better just get rid of it
					Destroy (adapter.gameObject);
				}
			}else{
				//If we are free without a key then we better just get rid of it
				Destroy (adapter.gameObject);
			}
		}else{
			return;
		}
	}

	/////////////////////////////
	/////FOR CURRENCY MANAGER////
	/////////////////////////////

	/// <summary>
	/// Attempts to supply a currency object from the pool after associated currency is awarded
	/// </summary>
	/// <returns>The currency.</returns>
	/// <param name="type">Type.</param>
	public static GameObject ObtainCurrency(CurrencyType type)
	{
		// Any type other than soft uses the hard list. Reused objects get their scale reset to
		// one, and new ones keep the prefab scale.
		GameObject currObj = null;
		
		if(Application.isPlaying)
		{
			List<GameObject> currList;
			if(type == CurrencyType.CURRENCY_SOFT)
			{
				currList = instance.softCurrencyPool;
			}else{
				currList = instance.hardCurrencyPool;
			}
			
			if(currList.Count != 0)
			{
				int lastIndex = currList.Count - 1;
				currObj = currList[lastIndex];
				currList.RemoveAt(lastIndex);
				currObj.gameObject.SetActive(true);
				currObj.transform.localScale = Vector3.one;
				
			}else{
				currObj = NewCurrencyObject(type);
			}
		}else{
			currObj = NewCurrencyObject(type);
		}
		
		return currObj;
	}

	/// <summary>
	/// Creates a new instance of a currency game object. Checks for type, loads that type of currency's associated prefab. Editor-safe.
	/// </summary>
	/// <returns>The currency object.</returns>
	/// <param name="type">Type.</param>
	public static GameObject NewCurrencyObject(CurrencyType type)
	{
		// Unknown types throw. Edit mode loads the prefab each call because the instance
		// dictionary may not exist.
		GameObject currencyObj = null;
		
		if (Application.isPlaying){
			switch (type)
			{
			case CurrencyType.CURRENCY_SOFT:
				currencyObj = Object.Instantiate(instance.currencies["soft"]) as GameObject;
				break;
			case CurrencyType.CURRENCY_HARD:
				currencyObj = Object.Instantiate(instance.currencies["hard"]) as GameObject;
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
			}
			return currencyObj;
		}else{
			switch (type)
			{
			case CurrencyType.CURRENCY_SOFT:
				currencyObj = Object.Instantiate(Resources.Load<GameObject>("Currency/Soft")) as GameObject;
				break;
			case CurrencyType.CURRENCY_HARD:
				currencyObj = Object.Instantiate(Resources.Load<GameObject>("Currency/Hard")) as GameObject;
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
			}
			return currencyObj;
		}
	}

	public static void FreeCurrency(GameObject freeObject, CurrencyType type)
	{
		if(Application.isPlaying)
		{
			List<GameObject> freeList;
			int max;
			
			switch (type)
			{
			case CurrencyType.CURRENCY_SOFT:
				freeList = instance.softCurrencyPool;
				max = GameManager.gameConfig.levelConfig.softCurrencyPoolSize;
				break;
			case CurrencyType.CURRENCY_HARD:
				freeList = instance.hardCurrencyPool;
				max = GameManager.gameConfig.levelConfig.hardCurrencyPoolSize;
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
			}
			// Detached and deactivated before the cap check, so this applies even when the object
			// is then destroyed. The magnet lets it go, so it is not pulled once reused.
			Magnet.instance.affectedCurrency.Remove(freeObject.transform);
			freeObject.transform.parent = null;
			freeObject.SetActive(false);
			
			// A level-config size of 0 means unlimited. Otherwise frees beyond the size destroy
			// the object.
			if(max == 0 || freeList.Count < max)
			{
				freeList.Add(freeObject);
			}else{
				Destroy(freeObject);
			}
			
		}else{
			DestroyImmediate(freeObject);
		}
	}
}
