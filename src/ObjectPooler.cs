using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one list of instances per prefab, at the same index as the prefab in pooledObjects. An
/// instance is free while it is inactive.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
	public static ObjectPooler instance;
	public int pooledAmount;
	public List <GameObject> pooledObjects = new List <GameObject>();
	private List <List <GameObject>> pooledObjectsList = new List <List<GameObject>>();
	public bool willGrow = true;

	private void OnEnable()
	{
		EventManager.StartListening("NewGame", NewGame);
	}

	private void OnDisable()
	{
		EventManager.StopListening("NewGame", NewGame);
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		for (int i=0; i<pooledObjects.Count; i++ )
		{
			pooledObjectsList.Add(new List<GameObject>());
			for (int j=0; j<pooledAmount; j++)
			{
				// The source is deactivated before cloning so every copy starts inactive.
				pooledObjects[i].SetActive(false);
				GameObject newObject = Instantiate(pooledObjects[i]);
				pooledObjectsList[i].Add(newObject);
			}
		}
	}

	//reset all active objects
	private void NewGame()
	{
		for (int i=0; i <pooledObjectsList.Count; i++)
		{
			for (int j=0; j<pooledObjectsList[i].Count; j++)
			{
				pooledObjectsList[i][j].SetActive(false);
			}
		}
	}

	public GameObject GetPooledObject(GameObject requestedObject)
	{
		if (requestedObject == null)
		{
			Debug.LogError("TRYING TO SPAWN NULL OBJECT!");
			return null;
		}
		//return a non-active object from the list
		int selectedObjectIndex = -1;
		// Prefabs are matched by reference, not by name.
		for (int i=0; i<pooledObjects.Count; i++)
		{
			if (requestedObject == pooledObjects[i])
			{
				selectedObjectIndex = i;
				break;
			}
		}

		//if we don't have the object pooled at all, we pool it now
		if (selectedObjectIndex >= 0)
		{
			for (int i = 0; i < pooledObjectsList[selectedObjectIndex].Count; i++)
			{
				// Callers claim an instance by activating it. One handed out but left inactive can
				// be returned again.
				if (!pooledObjectsList[selectedObjectIndex][i].activeInHierarchy)
				{
					return pooledObjectsList[selectedObjectIndex][i];
				}
			}

			// When willGrow is false and every instance is active, this returns null.
			if (willGrow)
			{
				GameObject obj = Instantiate(pooledObjects[selectedObjectIndex]);
				pooledObjectsList[selectedObjectIndex].Add(obj);
				return obj;
			}
		}
		else
		{
			// An unknown prefab is registered and deactivated, and its list starts with a single
			// instance.
			pooledObjects.Add(requestedObject);
			pooledObjects[pooledObjects.Count-1].SetActive(false);

			List <GameObject> list = new List<GameObject>();
			pooledObjectsList.Add(list);
			try
			{
				GameObject obj = Instantiate(pooledObjects[pooledObjects.Count-1]);
				list.Add(obj);
				
				return obj;
			}
			catch
			{
				Debug.LogError("Instantiation of object " + requestedObject.name + " failed!");
			}

		}
		return null;
	}

	//return object with specified rotation and position (inactive)
	public GameObject GetPooledObject(GameObject requestedObject, Vector3 position, Quaternion rotation, bool active = false)
	{
		// Position and rotation are set before activation, so OnEnable handlers see the final
		// placement.
		GameObject obj = GetPooledObject(requestedObject);
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.SetActive(active);

		return obj;
	}

	//can be called every some time to destroy unused objects that grew beyond initial pooled ammount
	public void CleanUnusedObjects()
	{
		for (int i=0; i <pooledObjectsList.Count; i++)
		{
			// Walks backwards so RemoveAt does not shift entries still to be visited; the first
			// pooledAmount instances always stay.
			for (int j=pooledObjectsList[i].Count-1; j>=pooledAmount; j--)
			{
				if (!pooledObjectsList[i][j].activeInHierarchy)
				{
					Destroy(pooledObjectsList[i][j]);
					pooledObjectsList[i].RemoveAt(j);
				}
			}
		}
	}

	/// <summary>
	/// Spawns markers along x0 + v0*t + g*t²/2 between the fractions start and end of the flight
	/// time T. v0.y must be positive.
	/// </summary>
	public void DrawTrajectory(GameObject item, Vector3 x0, Vector3 v0, float start, float end, bool middle = false /*deprecated*/)
	{
		//spacing between each object spawn
		float space = 0.1f;
		
		//last position
		Vector3 lastP = Vector3.zero;
		//first determine T to calulcate last point
		float velocity = v0.y;
		float T = 0;
		// Stepping stops once the vertical speed exceeds v0.y, which is about where the path drops
		// back to launch height. With v0.y 5 and gravity -9.81, T is about 1.02.
		while (velocity <= v0.y)
		{
			velocity = Mathf.Abs(v0.y + Physics.gravity.y * T);
			// The time step is 0.07 at launch speed and grows to 0.1 at the apex, which evens out
			// marker spacing where motion is slow.
			float offset = space - 0.3f * space * (velocity / v0.y);
			T+=offset;
		}

		//deprecated
		if (middle)
		{
			x0.z -= v0.z * T/2;
		}

		float startPos = T * start;
		float endPos = T * end;
		T = startPos;

		//spawn all the objects in one frame
		while (T < endPos)
		{
			//current position
			Vector3 P = x0 + v0 * T + Physics.gravity / 2 * T * T;

			velocity = Mathf.Abs(v0.y + Physics.gravity.y * T);
			float timeOffset = space - 0.3f * space * (velocity / v0.y);
			T += timeOffset;

			// The first point and any point at or past endPos get no marker.
			if (lastP != Vector3.zero && T < endPos)
			{
				GameObject obj = GetPooledObject(item);
				// Markers sit 0.6 below the computed path.
				P.y -= 0.6f;
				obj.transform.position = P;

				obj.transform.rotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
			}

			lastP = P;
		}

	}

}
