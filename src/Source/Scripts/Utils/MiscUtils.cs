using UnityEngine;

// class for holding respective function
public class MiscUtils
{
	// function to get vector3
	public static Vector3 GetVector3 (float x, float y, float z)
	{
		Vector3 v = new Vector3 (x, y, z);
		return v;
	}
	
	// function to get vector2
	public static Vector2 GetVector2 (float x, float y)
	{
		Vector2 v = new Vector2 (x, y);
		return v;
	}
	
	// function to get quaternion
	public static Quaternion GetQuaternion (float x, float y, float z, float w)
	{
		Quaternion quat = new Quaternion (x, y, z, w);
		return quat;
	}
	
	// function to get rect values
	public static Rect GetRect (float x, float y, float width, float height)
	{
		Rect rect = new Rect (x, y, width, height);
		return rect;
	}
	
	// special function to put obj through untouched 
	public static object GetSame (float obj) 
	{
		return obj;
	}
}
