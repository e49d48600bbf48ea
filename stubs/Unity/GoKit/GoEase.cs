// GoKit easing: Penner's equations (t = time, b = start, c = change, d = duration) for each GoEaseType.
using System;

public static class GoEaseElastic
{
	public static float EaseOut(float t, float b, float c, float d)
	{
		if (t == 0f)
		{
			return b;
		}
		if ((t /= d) == 1f)
		{
			return b + c;
		}
		float p = d * 0.3f;
		float s = p / 4f;
		return c * MathF.Pow(2f, -10f * t) * MathF.Sin((t * d - s) * (2f * MathF.PI) / p) + c + b;
	}
}

internal static class GoEase
{
	private const float BackOvershoot = 1.70158f;

	public static float Evaluate(GoEaseType type, float t, float b, float c, float d)
	{
		switch (type)
		{
			case GoEaseType.SineIn:
				return -c * MathF.Cos(t / d * (MathF.PI / 2f)) + c + b;
			case GoEaseType.SineOut:
				return c * MathF.Sin(t / d * (MathF.PI / 2f)) + b;
			case GoEaseType.QuadIn:
				t /= d;
				return c * t * t + b;
			case GoEaseType.QuadOut:
				t /= d;
				return -c * t * (t - 2f) + b;
			case GoEaseType.QuadInOut:
				t /= d / 2f;
				if (t < 1f)
				{
					return c / 2f * t * t + b;
				}
				t -= 1f;
				return -c / 2f * (t * (t - 2f) - 1f) + b;
			case GoEaseType.QuintOut:
				t = t / d - 1f;
				return c * (t * t * t * t * t + 1f) + b;
			case GoEaseType.ExpoIn:
				return t == 0f ? b : c * MathF.Pow(2f, 10f * (t / d - 1f)) + b;
			case GoEaseType.CircIn:
				t /= d;
				return -c * (MathF.Sqrt(1f - t * t) - 1f) + b;
			case GoEaseType.CircOut:
				t = t / d - 1f;
				return c * MathF.Sqrt(1f - t * t) + b;
			case GoEaseType.ElasticOut:
				return GoEaseElastic.EaseOut(t, b, c, d);
			case GoEaseType.BackOut:
				t = t / d - 1f;
				return c * (t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f) + b;
			case GoEaseType.BackInOut:
			{
				float s = BackOvershoot * 1.525f;
				t /= d / 2f;
				if (t < 1f)
				{
					return c / 2f * (t * t * ((s + 1f) * t - s)) + b;
				}
				t -= 2f;
				return c / 2f * (t * t * ((s + 1f) * t + s) + 2f) + b;
			}
			case GoEaseType.BounceOut:
				return BounceOut(t, b, c, d);
			// Any type without a case above falls to the linear formula in this stub, while GoKit
			// gives each ease type its own curve. For example, t=1, b=0, c=10, d=4 gives 2.5.
			default:
				return c * t / d + b;
		}
	}

	private static float BounceOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1f / 2.75f)
		{
			return c * (7.5625f * t * t) + b;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}
}
