/*
 * Forwards a color property to an inspector-assigned SpriteRenderer.
 */
using UnityEngine;

public class SpriteRendererWrapper : MonoBehaviour {
	public SpriteRenderer spriteRenderer;

	public Color color {
		get {
			return spriteRenderer.color;
		}
		set {
			spriteRenderer.color = value;
		}
	}
}
