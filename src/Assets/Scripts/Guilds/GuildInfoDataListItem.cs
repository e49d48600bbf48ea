/*
 * Row that shows one label next to one value, both set as plain text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildInfoDataListItem : MonoBehaviour
{
	[SerializeField] private Text				labelText;
	[SerializeField] private Text				dataText;

	public void Init(string label, string data)
	{
		labelText.text = label;
		dataText.text = data;
	}
}
