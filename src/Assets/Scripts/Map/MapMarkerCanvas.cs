/*
 * Only exposes a target camera; Awake and Update are empty.
 */
using UnityEngine;
using Pellabex.UI;

[RequireComponent( typeof(Canvas) )]
public class MapMarkerCanvas : MonoBehaviour
{
    public Camera targetCamera;

	void Awake () {
	
	}
	
	void Update () {
	
	}
}
