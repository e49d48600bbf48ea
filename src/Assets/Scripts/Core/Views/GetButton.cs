/*
 * Spins the two ray transforms in opposite directions, one twice as fast.
 */
using UnityEngine;

public class GetButton : MonoBehaviour 
{
	public Transform rays0;
	public Transform rays1;

	void Update () 
	{
		rays0.Rotate(0, 0, 1);
		rays1.Rotate(0, 0, -2);
	}
}
