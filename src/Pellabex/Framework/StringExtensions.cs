using System.Globalization;

namespace Pellabex.Framework
{
	public static class StringExtensions
	{
		// Each word with its first letter upper case and the others lower case.
		public static string ToTitleCase(this string value)
		{
			TextInfo textInfo = CultureInfo.InvariantCulture.TextInfo;

			return textInfo.ToTitleCase(textInfo.ToLower(value));
		}
	}
}
