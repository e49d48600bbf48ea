using UnityEngine;

// A spline of cubic Bezier curves joined end to start: points 0-3 make the first curve, 3-6 the next, and so on, in local space.
public class BezierSpline : MonoBehaviour
{
	// By default one straight curve running 30 units along z, the direction the map's roads run.
	[SerializeField]
	private Vector3[] points = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 30f) };

	public int ControlPointCount
	{
		get { return this.points.Length; }
	}

	public Vector3 GetControlPoint(int index)
	{
		return this.points[index];
	}

	// The world point at t, from 0 (start of the spline) to 1 (its end).
	public Vector3 GetPoint(float t)
	{
		int i;
		float u = this.CurveAt(t, out i);
		float v = 1f - u;

		Vector3 point = v * v * v * this.points[i] + 3f * v * v * u * this.points[i + 1] + 3f * v * u * u * this.points[i + 2] + u * u * u * this.points[i + 3];

		return this.transform.TransformPoint(point);
	}

	// The world direction of travel at t.
	public Vector3 GetDirection(float t)
	{
		int i;
		float u = this.CurveAt(t, out i);
		float v = 1f - u;

		Vector3 velocity = 3f * v * v * (this.points[i + 1] - this.points[i]) + 6f * v * u * (this.points[i + 2] - this.points[i + 1]) + 3f * u * u * (this.points[i + 3] - this.points[i + 2]);

		return this.transform.TransformDirection(velocity).normalized;
	}

	// The curve that t falls on (by its first point's index) and the position along that curve.
	private float CurveAt(float t, out int index)
	{
		int curveCount = (this.points.Length - 1) / 3;

		if (t >= 1f)
		{
			index = (curveCount - 1) * 3;
			return 1f;
		}

		t = Mathf.Clamp01(t) * curveCount;

		int curve = (int)t;

		index = curve * 3;

		return t - curve;
	}
}
