using UnityEngine;

public class MissionFlagFactory : ComponentFactory<MissionFlag>
{
	/// <summary>
	/// Initializes a new instance of the class.
	/// </summary>
	/// <param name="prefabPath">Asset bundle path to component to create.</param>
	public MissionFlagFactory(string prefabPath) : base(prefabPath){}

	/// <summary>
	/// Initializes a new instance of the class.
	/// </summary>
	/// <param name="prefab">Component to create.</param>
	public MissionFlagFactory(GameObject prefab) : base(prefab){}

	/// <summary>
	/// Returns an instance to the factory
	/// </summary>
	public override void Return(MissionFlag item)
	{
		// The flag is deactivated and reset so no state carries over to its next use from the
		// pool.
		item.gameObject.SetActive(false);
		item.Reset();
	}
}
