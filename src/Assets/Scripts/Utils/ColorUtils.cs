/*
 * Converts colors to and from six-digit hex text, makes random opaque colors and picks the display
 * color for a grid item from its type. Hex parsing reads the low 24 bits as red, green and blue,
 * and every color built here has alpha 1 except WHITE_CLEAR.
 */
using System;
using System.Globalization;

using UnityEngine;

public class ColorUtils
{
    public static readonly Color WHITE_CLEAR = new Color(1, 1, 1, 0);
    public static readonly Color HEAL = new Color(1f, 0.42f, 1f);

	public static Color GetColorFromHexString(string hexString) 
	{
        // The string must be bare hex digits, because NumberStyles.HexNumber rejects a leading '#'
        // or '0x' with a FormatException; the '#' that GetHexStringFromColor adds must be removed
        // first. Example: "FF8000" gives 255, 128, 0.
        int i = int.Parse(hexString, NumberStyles.HexNumber); 

        byte r = (byte)((i >> 16) & 0xFF);
        byte g = (byte)((i >> 8) & 0xFF);
        byte b = (byte)(i & 0xFF);
        
        return new Color(r/255.0f, g/255.0f, b/255.0f);
	}
	
	public static string GetHexStringFromColor(Color color)
    {
        // Components are truncated, not rounded: 0.5 becomes 127.5, then 127, and is written as
        // 7F.
        return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255));
	}

    public static Color GetRandomColor()
    {
        return new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1);
    }

    /// <summary>
    /// Each component lands between minComp and 1; for example, minComp 0.4 gives 0.4 plus a random
    /// share of the remaining 0.6.
    /// </summary>
    public static Color GetRandomColor(float minComp)
    {
        float available = 1.0f - minComp;
        float r = minComp + UnityEngine.Random.value * available;
        float g = minComp + UnityEngine.Random.value * available;
        float b = minComp + UnityEngine.Random.value * available;


        return new Color(r, g, b, 1);
    }


    /// <summary>
    /// ELEMENT and BOMB items use their element's RGB, HEAL uses the HEAL constant, and any other
    /// type stays white.
    /// </summary>
    public static Color GetGridItemColor(GridItem item)
    {
        Color color = Color.white;
        switch (item._Type)
        {
            case GridItemType.ELEMENT:
                SMElement elementScElement = (item as GridElementItem).Element;
                color = new Color(elementScElement.colorR, elementScElement.colorG, elementScElement.colorB);
                break;
            case GridItemType.HEAL:
                color = HEAL;
                break;
            case GridItemType.BOMB:
                SMElement bombElement = (item as GridBombItem).Element;
                color = new Color(bombElement.colorR, bombElement.colorG, bombElement.colorB);
                break;
        }

        return color;
    }
}
