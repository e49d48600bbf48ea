//Factories for creating and configuring GameObjects, Components, and other objects.
using System;
using UnityEngine;

//Abstract factory class for an object of a given type.
public abstract class ObjectFactory<T>
{
	public abstract T Create();

	//Object factory methods that are overridable by subclasses.
	protected ObjectFactory ()
	{
	}
	
	/// <summary>
	/// ObjectPool calls this hook on every item it hands out, whether new or reused, and calls
	/// Return before it stores an item again. Both do nothing by default.
	/// </summary>
	public virtual void Get (T item)
	{
	}
	
	public virtual void Return (T item)
	{
	}
}

//Default object factory class which creates nulls.
public class DefaultFactory<T> : ObjectFactory<T>
{
	public DefaultFactory()
	{
	}
	
	public override T Create ()
	{
		// This is null for reference types, so pools built on this factory only ever hand out
		// null.
		return default(T);
	}
}

//Object factory class for GameObject instances.
public class GameObjectFactory : ObjectFactory<GameObject>
{
	private GameObject prefab;
	private readonly string prefabPath;
	
	public GameObjectFactory (string prefabPath)
	{
		this.prefabPath = prefabPath;
	}
	
	public GameObjectFactory (GameObject prefab)
	{
		this.prefab = prefab;
	}
	//Creates a new instance of a prefab.
	public override GameObject Create ()
	{
		// The prefab is loaded from Resources on the first Create and kept for every later call.
		if (prefab == null) {
			prefab = Resources.Load<GameObject> (prefabPath);
		}
		
		return UnityEngine.Object.Instantiate (prefab);
	}

	//Resets and deactivates a GameObject instance being returned to the pool.
	public override void Return (GameObject item)
	{
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		// Scale and position are reset before the object is deactivated and moved to the scene
		// root, so a reused instance starts clean.
		item.SetActive (false);
		item.transform.SetParent (null);
	}
}

//Object factory class for Component instances.
public class ComponentFactory<T> : ObjectFactory<T> where T : Component
{
	private GameObject prefab; //The prefab to render.
	private readonly string prefabPath; //The path to the prefab.
	
	public ComponentFactory (string prefabPath)
	{
		this.prefabPath = prefabPath;
	}
	
	public ComponentFactory (GameObject prefab)
	{
		this.prefab = prefab;
	}

	//Creates a new instance of a Component associated with a prefab.
	public override T Create ()
	{
		if (prefab == null) {
			prefab = Resources.Load<GameObject> (prefabPath);
		}
		
		// GetComponent returns null if the prefab root has no T component.
		return UnityEngine.Object.Instantiate (prefab).GetComponent<T> ();
	}

	//Resets and deactivates the GameObject of a Component being returned to the pool.
	public override void Return (T item)
	{
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		item.gameObject.SetActive (false);
		item.transform.SetParent (null);
	}
}
