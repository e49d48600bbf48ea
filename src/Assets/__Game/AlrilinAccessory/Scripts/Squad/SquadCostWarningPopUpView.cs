/*
 * Popup showing squad cost against capacity; for example, Show(12, 10) displays "12/10". OK just
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadCostWarningPopUpView : MonoBehaviour {

	[SerializeField]
	Text costLabel;

	public SquadCostWarningPopUpView () 
	{
	}

	public void Show(int squadCost, int capacity)
	{
		costLabel.text = string.Format("{0}/{1}", squadCost, capacity);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnOkClick()
	{
		Hide();
	}
}
