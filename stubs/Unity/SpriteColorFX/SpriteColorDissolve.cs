// Stand-in for the SpriteColorFX dissolve effect: holds the dissolve amount that tweens drive; nothing is drawn.
using UnityEngine;

namespace SpriteColorFX
{
	public enum DisolveTextureType
	{
		Burn,
		Explosion,
		Pixel
	}

	public class SpriteColorDissolve : MonoBehaviour
	{
		public float DissolveAmount { get; set; }

		// The dissolve pattern only changes how the absent shader would draw.
		public void SetTextureType(DisolveTextureType type)
		{
		}
	}
}
