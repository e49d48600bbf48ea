/*
 * A squad slot highlight whose icon visibility is independent of its disabled flag. Pointer-down
 * dispatches SLOT_HIGHLIGHT_TAP, with no data, only while not disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadSlotHighlightView : MonoBehaviour 
{
	public int index;
	public Image iconImage;
	public bool disabled = false;

	public SquadSlotHighlightView () 
	{
	}

	public void Show()
	{
		iconImage.enabled = true;
	}

	public void Hide()
	{
		iconImage.enabled = false;
	}

	public void Disable()
	{
		disabled = true;
	}

	public void Enable()
	{
		disabled = false;
	}

	public void OnPointerDown()
	{
		if(!disabled) EventManager.DispatchEvent(this, "SquadViewEvent.SLOT_HIGHLIGHT_TAP", null);
	}
}
