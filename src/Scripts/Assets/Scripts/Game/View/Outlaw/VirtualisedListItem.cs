using UnityEngine;

// An item of a VirtualisedGridScrollRect: its object keeps its place in the layout while its children are hidden or shown.
public class VirtualisedListItem : MonoBehaviour
{
	public void HideAllChildren()
	{
		this.SetChildrenActive(false);
	}

	public void ShowAllChildren()
	{
		this.SetChildrenActive(true);
	}

	private void SetChildrenActive(bool active)
	{
		foreach (Transform child in this.transform)
		{
			child.gameObject.SetActive(active);
		}
	}
}
