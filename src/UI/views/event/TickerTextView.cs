/*
 * A marquee for a single Text inside its parent. After a two-second delay, if the text is wider
 * than the parent, a copy (textAux) and a separator are placed after it. All three slide left
 * together until the copy stands where the original started, and then the flow restarts, so the
 * scroll loops with no visible jump. LateUpdate watches for text changes, resets the layout and
 * reruns the setup after the delay. Text that fits stays still, with the copy and separator
 * hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TickerTextView : MonoBehaviour
{
	private const float INIT_DELAY = 2f;
	private const float PADDING = 20f;

	public Text textAux;
	public RectTransform separator;
	
	private RectTransform rectTransform;
	private Vector2 initialAnchoredPosition;
	private Text text;
	private string initText;
	private GoTweenFlow tweenFlow;
	private bool destroyed;
	
	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		initialAnchoredPosition = rectTransform.anchoredPosition;
		text = GetComponent<Text>();
		initText = text.text;
		
		StartCoroutine(DelayedInit());
	}
	
	private IEnumerator DelayedInit()
	{
		yield return new WaitForSeconds(INIT_DELAY);
		InitTween();
	}
	
	private void InitTween()
	{
		if (destroyed)
		{
			return;
		}
		
		// Re-read here because the text may have changed during the delay.
		initText = text.text;
		
		float rectWidth = rectTransform.rect.width;
		float maskCanvasWidth = transform.parent.GetComponent<RectTransform>().rect.width;
		// Positive only when the text is wider than its parent; otherwise the else branch leaves
		// the text static.
		float widthDelta = rectWidth - maskCanvasWidth;
		
		if (tweenFlow != null)
		{
			tweenFlow.destroy();
			tweenFlow = null;
		}
		
		rectTransform.anchoredPosition = initialAnchoredPosition;
		
		if (widthDelta > 0)
		{
			textAux.text = initText;
			textAux.gameObject.SetActive(true);
			separator.gameObject.SetActive(true);
			
			// The separator starts 20 units past the original's right edge, and the copy starts 20
			// units past the separator's right edge.
			separator.anchoredPosition = new Vector2(initialAnchoredPosition.x + rectWidth + PADDING, 
				separator.anchoredPosition.y);
			RectTransform rectTransformAux = textAux.GetComponent<RectTransform>();
			rectTransformAux.anchoredPosition = new Vector2(
				separator.anchoredPosition.x + separator.sizeDelta.x + PADDING, rectTransformAux.anchoredPosition.y);
			
			// The duration is the overflow divided by 25, with a 3 s floor. For example, 100 units
			// of overflow takes 4 s, and 40 units takes the 3 s minimum.
			float tweenDuration = Mathf.Max(widthDelta / 25f, 3);
			
			// The shift is width + 2 * PADDING + separator width, which is exactly the copy's
			// offset. With a width of 300 and a separator of 10, the shift is 350 and the copy
			// starts at x0 + 350, so it ends on the original's start position.
			Vector2 targetAnchoredPosition = initialAnchoredPosition - 
				new Vector2(rectWidth + 2 * PADDING + separator.sizeDelta.x, 0);
			
			tweenFlow = new GoTweenFlow ();
			tweenFlow.insert (0, rectTransform.anchoredPositionTo(tweenDuration, targetAnchoredPosition, false));
			tweenFlow.insert (0, separator.anchoredPositionTo(tweenDuration, new Vector2(targetAnchoredPosition.x + 
				rectWidth + PADDING, separator.anchoredPosition.y), false));
			tweenFlow.insert (0, rectTransformAux.anchoredPositionTo(tweenDuration, initialAnchoredPosition, false));
			tweenFlow.setOnCompleteHandler(OnTweenFlowComplete);
			tweenFlow.play();
		}
		else
		{
			textAux.gameObject.SetActive(false);
			separator.gameObject.SetActive(false);
		}
	}
	
	private void OnTweenFlowComplete(AbstractGoTween tween)
	{
		if (tween != null)
		{
			// Restarting on every completion makes the scroll repeat indefinitely.
			tween.restart(true);
		}
	}
	
	private void LateUpdate()
	{
		// Any change to the text tears down the scroll, puts everything back at rest and schedules
		// a fresh setup after INIT_DELAY.
		if (text.text != initText)
		{
			initText = text.text;
			
			if (tweenFlow != null)
			{
				tweenFlow.destroy();
				tweenFlow = null;
			}
			
			textAux.gameObject.SetActive(false);
			separator.gameObject.SetActive(false);
			
			rectTransform.anchoredPosition = initialAnchoredPosition;
			
			CoroutineManager.Instance.ExternalStartCoroutine(DelayedInit());
		}
	}

	private void OnDestroy()
	{
		// StopAllCoroutines only stops this component's coroutines. A DelayedInit started on
		// CoroutineManager can still reach InitTween, which returns early because of this flag.
		destroyed = true;
		
		StopAllCoroutines();
		
		if (tweenFlow != null)
		{
			tweenFlow.destroy();
			tweenFlow = null;
		}
	}
}
