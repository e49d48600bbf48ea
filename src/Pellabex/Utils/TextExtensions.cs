using Pellabex.Framework;
using UnityEngine.UI;

namespace Pellabex.Utils
{
	public static class TextExtensions
	{
		// Sets the text to the current language's text for the key, in the given case.
		public static void SetLocText(this Text text, string locKey, StringCase stringCase)
		{
			string value = LocalisationManager.Get(locKey);

			if (stringCase == StringCase.Title)
			{
				value = value.ToTitleCase();
			}

			text.text = value;
		}
	}
}
