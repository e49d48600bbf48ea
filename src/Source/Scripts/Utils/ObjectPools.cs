//An implementation of the object pooling pattern.
using System;
using System.Collections.Generic;
using UnityEngine;

//ObjectPool class for holding Components.
public class ComponentPool<T> : ObjectPool<T> where T : Component
{
	public ComponentPool (ComponentFactory<T> factory) : base (factory)
	{
	}
	
	public override void Clear ()
	{
		while (available.Count > 0) {
			// Destroys the whole GameObject and not just the component.
			UnityEngine.Object.Destroy (available.Pop ().gameObject);
		}
	}
}

//An ObjectPool class for holding GameObjects.
public class GameObjectPool : ObjectPool<GameObject>
{
	public GameObjectPool (ObjectFactory<GameObject> factory) : base (factory)
	{
	}
	
	public TComponent Get<TComponent> ()
	{
		// Returns null if the object has no TComponent.
		return Get ().GetComponent<TComponent> ();
	}
	
	public override void Clear ()
	{
		while (available.Count > 0) {
			UnityEngine.Object.Destroy (available.Pop ());
		}
	}
}

//Collection class for storing items of a given type and creates a new ones of a demanded type when the collection is empty.
public class ObjectPool<T> where T : class
{
	private readonly ObjectFactory<T> objectFactory;
	protected readonly Stack<T> available = new Stack<T> ();
	
	public ObjectPool (ObjectFactory<T> factory)
	{
		objectFactory = factory;
	}
	
	//Returns an available item.
	public T Get ()
	{
		// Works as a stack, so the most recently returned item is handed out first.
		T item = available.Count > 0 ? available.Pop () : CreateItem ();
		objectFactory.Get (item);

		return item;
	}
	
	//Returns an item to the pool of available items.
	public void Return (T item)
	{
		// The factory resets the item before it becomes available again.
		objectFactory.Return (item);
		available.Push (item);
	}
	
	//Clears the pool's available items.
	public virtual void Clear ()
	{
		// Drops the references without destroying anything; the subclasses override this to
		// destroy Unity objects.
		available.Clear ();
	}
	
	//Creates an item using the assigned ObjectFactory.
	private T CreateItem ()
	{
		return objectFactory.Create ();
	}
}
