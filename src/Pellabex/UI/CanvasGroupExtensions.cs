/*
 * Fades a CanvasGroup by tweening its alpha through Go.to and returns the started tween.
 */
using UnityEngine;

namespace Pellabex.UI
{
	// GoKit tween of a CanvasGroup's alpha.
	public static class CanvasGroupExtensions
	{
		public static GoTween alphaTo(this CanvasGroup group, float duration, float endValue, bool isRelative = false)
		{
			// GoKit finds the property by the name "alpha"; with isRelative, endValue is added to
			// the current alpha.
			return Go.to(group, duration, new GoTweenConfig().floatProp("alpha", endValue, isRelative));
		}
	}
}
