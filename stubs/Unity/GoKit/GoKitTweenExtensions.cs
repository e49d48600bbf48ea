// GoKit shortcuts: Transform and Material extension methods that start a tween with Go.to / Go.from.
using UnityEngine;

/// <summary>
/// Shortcut extension methods: each builds a one-property config for the Transform or Material and
/// starts it with Go.to, or with Go.from for the From variants; rotationTo and eulerAnglesTo build
/// the same world Euler-angle tween, and colorTo never takes a relative value.
/// </summary>
public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween scaleFrom(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.from(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween localPositionFrom(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.from(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
	}

	public static GoTween positionFrom(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.from(self, duration, new GoTweenConfig().position(endValue, isRelative));
	}

	// World rotation to the given Euler angles.
	public static GoTween rotationTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().eulerAngles(endValue, isRelative));
	}

	public static GoTween localRotationTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localRotation(endValue, isRelative));
	}

	public static GoTween eulerAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().eulerAngles(endValue, isRelative));
	}

	// Shakes position, scale or rotation by random offsets within the magnitude, settling back over the duration.
	public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1)
	{
		return Go.to(self, duration, new GoTweenConfig().shake(shakeMagnitude, shakeType, frameMod));
	}

	public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName = "_Color")
	{
		return Go.to(self, duration, new GoTweenConfig().materialColor(endValue, colorName));
	}
}
