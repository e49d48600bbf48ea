using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Fonts loaded at run time (for languages whose glyphs the shipped fonts lack), by name.
/// </summary>
public static class FontManager
{
	private static Dictionary<string, Font> fonts = new Dictionary<string, Font>();

	public static bool HasFont(string name)
	{
		return FontManager.fonts.ContainsKey(name);
	}

	public static void AddFont(string name, Font font)
	{
		FontManager.fonts[name] = font;
	}
}
