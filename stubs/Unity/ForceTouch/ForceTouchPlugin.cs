// Stand-in for the iOS 3D-Touch plug-in: this device has no force touch, so tracking reports no native touches.
using System.Collections.Generic;
using UnityEngine;

public enum ForceTouchState
{
	Unavailable,
	Available
}

public struct NativeTouch
{
	public int id;
	public TouchPhase phase;
	public Vector2 delta;
	public float force;
	public float maxforce;
}

public static class ForceTouchPlugin
{
	private static readonly List<NativeTouch> noTouches = new List<NativeTouch>();
	private static bool tracking;

	public static void StartTracking()
	{
		tracking = true;
	}

	public static bool IsTracking()
	{
		return tracking;
	}

	public static ForceTouchState GetForceTouchState()
	{
		return ForceTouchState.Unavailable;
	}

	public static List<NativeTouch> GetNativeTouches()
	{
		return noTouches;
	}
}
