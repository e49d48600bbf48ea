/*
 * Shows a tooltip for this object after the pointer has been held on it for half a second, and
 * removes the tooltip when the pointer is released. The text comes from a localisation key at
 * Start unless SetContent replaces it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipEmitter : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	private const float HoldDownTime = 0.5f;

	[SerializeField]
	private string tooltipContentKey;
	
	private bool isDown;
	private float pointerDownTime;
	private string tooltipContent;
	private bool pointerInteractionsEnabled = true;

	private void Start()
	{
		if (tooltipContentKey != null)
		{
			tooltipContent = LocalisationManager.Get(tooltipContentKey);
		}
	}
	
	private void Update()
	{
		if (isDown)
		{
			var time = UnityEngine.Time.time - pointerDownTime;
			
			if (time >= HoldDownTime)
			{
				// Cleared before showing, so one press shows the tooltip only once.
				isDown = false;
				
				ViewUtils.ShowTooltip(gameObject, tooltipContent);
			}
		}
	}
	
	public void SetContent(string content)
	{
		tooltipContent = content;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (pointerInteractionsEnabled)
		{
			isDown = true;
			pointerDownTime = Time.time;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Runs even when interactions are off, so a tooltip left open from an earlier press is
		// still removed.
		ViewUtils.DestroyTooltip();
		
		if (pointerInteractionsEnabled)
		{
			isDown = false;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}
}
