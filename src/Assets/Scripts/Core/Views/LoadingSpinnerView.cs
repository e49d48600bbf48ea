/*
 * Spins its transform clockwise by 5 degrees every frame.
 */
using UnityEngine;

public class LoadingSpinnerView : MonoBehaviour 
{
	private const float ROTATION_SPEED = -5f;
	
	private void Update()
	{
		transform.Rotate(0, 0, ROTATION_SPEED);
	}
}
