using System.Collections.Generic;
using UnityEngine;

//Collection of ObjectPools usually associated with a single Unity prefab.
public class GameObjectPoolCollection : ObjectPoolCollection<GameObject>
{
	/// <summary>
	/// Both factory methods are overridden so every path gets a GameObjectPool whose Clear destroys
	/// the objects it drops.
	/// </summary>
	protected override ObjectFactory<GameObject> GetFactory (string path)
	{
		return (new GameObjectFactory (path));
	}
	
	protected override ObjectPool<GameObject> GetPool (string path)
	{
		return new GameObjectPool (GetFactory (path));
	}
}

//Collection of related ObjectPools.
public class ObjectPoolCollection<T> where T : class
{
	private readonly Dictionary<string, ObjectPool<T>> pools = new Dictionary<string, ObjectPool<T>> ();
	/// <summary>
	/// Each leased item is mapped back to its path, so Return needs only the item.
	/// </summary>
	private readonly Dictionary<T, string> leasedObjects = new Dictionary<T, string> ();
	
	//Returns an item from an ObjectPool related to a path.
	public T Get (string path)
	{
		T item;
      
		// A pool for a path is created when the path is first requested.
		if (pools.ContainsKey (path)) {
			item = pools [path].Get ();
		}
		else {
			ObjectPool<T> pool = GetPool (path);
			item = pool.Get ();
			
			pools.Add (path, pool);
		}
		
		// Adding an item that is already leased throws an ArgumentException.
		leasedObjects.Add (item, path);

		return item;
	}
	
	//Retuns an item to an ObjectPool.
	public void Return (T item)
	{
		// Items that were not leased from this collection are ignored.
		if (leasedObjects.ContainsKey (item)) {
			string path = leasedObjects [item];
			leasedObjects.Remove (item);
			
			if (pools.ContainsKey (path)) {
				pools [path].Return (item);
			}
		}
	}
	
	//Clears the pool related to a path.
	public void Clear (string path)
	{
		// Only items waiting in the pool are cleared; leased items stay tracked and can still be
		// returned.
		if(pools.ContainsKey(path)) {
			pools[path].Clear ();
		}
	}
	
	//Factory method producing a default ObjectFactory for a given path.
	protected virtual ObjectFactory<T> GetFactory (string path)
	{
		return (new DefaultFactory<T> ());
	}
	
	//Factory method producing an ObjectPool for a given path.
	protected virtual ObjectPool<T> GetPool (string path)
	{
		return (new ObjectPool<T> (GetFactory (path)));
	}
}
