/*
 * Passes Unity's OnMouseDown and OnMouseUp for this object's collider to C# events, handing
 * subscribers this GameObject.
 */
using UnityEngine;

public class MouseInteractableView : MonoBehaviour {

	public delegate void MouseDelegate(GameObject source);
	
	public event MouseDelegate _OnMouseDown;
	public event MouseDelegate _OnMouseUp;
	
	private void OnMouseDown() {
		if (_OnMouseDown != null)
			_OnMouseDown(this.gameObject);
	}
	
	private void OnMouseUp() {
		
		if (_OnMouseUp != null) {
            _OnMouseUp(this.gameObject);			
		}

	}
}
