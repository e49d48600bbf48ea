using UnityEngine;

public class RoadSegmentFactory : GameObjectFactory
{
	/// <summary>
	/// Initializes a new instance of the class.
	/// </summary>
	/// <param name="prefabPath">Asset bundle path to prefab to create.</param>
	public RoadSegmentFactory(string prefabPath) : base(prefabPath){}

	/// <summary>
	/// Initializes a new instance of the class.
	/// </summary>
	/// <param name="prefab">Prefab to create.</param>
	public RoadSegmentFactory(GameObject prefab) : base(prefab){}

	/// <summary>
	/// Returns an instance to the factory.
	/// </summary>
	public override void Return(GameObject item)
	{
		// The segment is detached so it is not destroyed along with its former parent while it
		// waits in the pool.
		item.SetActive(false);
		item.transform.SetParent(null);
	}
}
