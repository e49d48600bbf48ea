namespace Pellabex.Utils
{
	// How a text's letters are cased when it is set.
	public enum StringCase
	{
		Title
	}
}
