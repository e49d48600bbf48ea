using UnityEngine;
using UnityEngine.UI;

namespace Pellabex.UI
{
	// Sets the Text beside it to the current language's text for a localisation key.
	public class LocalisationText : MonoBehaviour
	{
		public string key;

		private void Start()
		{
			this.Apply();
		}

		public void Apply()
		{
			this.GetComponent<Text>().text = LocalisationManager.Get(this.key);
		}
	}
}
