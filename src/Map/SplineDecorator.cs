using System.Collections.Generic;
using UnityEngine;

// Lays objects taken from a pool at even steps along a spline, under its own transform, and gives them back to the pool.
public class SplineDecorator : MonoBehaviour
{
	public BezierSpline spline;

	// How many objects are laid along the spline.
	public int frequency;

	// Whether each object is turned to face along the spline.
	public bool lookForward;

	private GameObjectPool objectPool;
	private readonly List<GameObject> segments = new List<GameObject>();

	public GameObjectPool ObjectPool
	{
		set { this.objectPool = value; }
	}

	public void AddSegments()
	{
		float stepSize = this.frequency > 1 ? 1f / (this.frequency - 1) : 0f;

		for (int i = 0; i < this.frequency; i++)
		{
			GameObject segment = this.objectPool.Get();
			Vector3 position = this.spline.GetPoint(i * stepSize);

			segment.transform.SetParent(this.transform, false);
			segment.transform.position = position;

			if (this.lookForward)
			{
				segment.transform.LookAt(position + this.spline.GetDirection(i * stepSize));
			}

			segment.SetActive(true);
			this.segments.Add(segment);
		}
	}

	public void ClearSegments()
	{
		foreach (GameObject segment in this.segments)
		{
			this.objectPool.Return(segment);
		}

		this.segments.Clear();
	}
}
