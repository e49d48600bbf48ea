using UnityEngine;

// A list item whose background alternates from one row to the next, and which can be made unresponsive.
public class AlternatingListItem : MonoBehaviour
{
	// The background shown on alternative rows.
	public GameObject alternativeBackground;

	protected bool isEnabled = true;

	public bool IsAlternative
	{
		set
		{
			// True shows the alternative background and false hides it; there is no getter.
			this.alternativeBackground.SetActive(value);
		}
	}

	public void Enable()
	{
		this.isEnabled = true;
	}

	public void Disable()
	{
		this.isEnabled = false;
	}
}
