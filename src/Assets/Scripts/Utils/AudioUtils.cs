/*
 * Converts between decibels and linear 0 to 1 gain: decibels are clamped to -80..0 and gain to
 * 0..1.
 */
using UnityEngine;

public class AudioUtils
{
	public static float DecibelToLinear(float input)
	{
	    return Mathf.Clamp(Mathf.Pow(10.0f, input / 20.0f), 0f, 1f);
	}
	
	public static float LinearToDecibel(float input)
	{
	    return Mathf.Clamp(Mathf.Log10(input) * 20, -80f, 0f);
	}
}
