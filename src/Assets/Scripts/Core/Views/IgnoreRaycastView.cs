/*
 * Rejects every canvas raycast, so clicks pass through this object.
 */
using UnityEngine;

public class IgnoreRaycastView : MonoBehaviour, ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		return false;
	}
}
