// GoKit spline: a Bezier curve through its first and last nodes, shaped by the nodes between them, for positionPath tweens.
using System.Collections.Generic;
using UnityEngine;

public class GoSpline
{
	private readonly Vector3[] nodes;

	public GoSpline(List<Vector3> nodes)
	{
		this.nodes = nodes.ToArray();
	}

	public GoSpline(Vector3[] nodes)
	{
		this.nodes = (Vector3[])nodes.Clone();
	}

	// Point at t (0..1) along the curve; t = 0 is the first node, t = 1 the last.
	internal Vector3 GetPoint(float t, bool reversed)
	{
		if (nodes.Length == 0)
		{
			return new Vector3(0f, 0f, 0f);
		}
		if (reversed)
		{
			t = 1f - t;
		}
		float[] x = new float[nodes.Length];
		float[] y = new float[nodes.Length];
		float[] z = new float[nodes.Length];
		for (int i = 0; i < nodes.Length; i++)
		{
			x[i] = nodes[i].x;
			y[i] = nodes[i].y;
			z[i] = nodes[i].z;
		}
		// Any node count gives one Bezier curve here; GoKit uses Catmull-Rom above four nodes.
		for (int level = nodes.Length - 1; level > 0; level--)
		{
			for (int i = 0; i < level; i++)
			{
				x[i] += (x[i + 1] - x[i]) * t;
				y[i] += (y[i + 1] - y[i]) * t;
				z[i] += (z[i + 1] - z[i]) * t;
			}
		}
		return new Vector3(x[0], y[0], z[0]);
	}
}
