using UnityEngine.UI;

public static class ImageExtensions
{
	// GoKit tween of the image's fillAmount.
	public static GoTween fillTo(this Image image, float duration, float endValue, bool isRelative = false)
	{
		return Go.to(image, duration, new GoTweenConfig().floatProp("fillAmount", endValue, isRelative));
	}
}
