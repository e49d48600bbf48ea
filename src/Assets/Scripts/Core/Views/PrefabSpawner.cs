using UnityEngine;

// Makes copies of a prefab under its own transform.
public class PrefabSpawner : MonoBehaviour
{
	public GameObject prefab;

	public GameObject Spawn()
	{
		return Instantiate(this.prefab, this.transform, false);
	}

	public T Spawn<T>() where T : Component
	{
		return this.Spawn().GetComponent<T>();
	}
}
