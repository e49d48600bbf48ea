/*
 * Fades its image in from transparent over one second, then destroys its object from a coroutine
 * run on CoroutineManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlashPanelView : MonoBehaviour
{
	private const float ANIMATION_DURATION = 1f;

	public Image image;
	
	private void Start()
	{
		image.CrossFadeAlpha(0.0f, 0.0f, false);
		image.CrossFadeAlpha(1.0f, ANIMATION_DURATION, true);
		CoroutineManager.Instance.ExternalStartCoroutine(DelayedDestroy());
	}

	private IEnumerator DelayedDestroy()
	{
		yield return new WaitForSeconds(ANIMATION_DURATION);
		Destroy(gameObject);
	}
}
