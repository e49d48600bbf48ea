using UnityEngine;
using UnityEngine.UI;

public class GuildNoResultsListItem : MonoBehaviour
{
	[SerializeField]
	private Text                             labelText;

	/// <summary>
	/// Shows the string exactly as given, with no localisation lookup.
	/// </summary>
	public void SetText(string label)
	{
        labelText.text = label;
	}
}
