/*
 * Adds RectTransform helpers: GoKit tweens that drive anchoredPosition or sizeDelta by property
 * name, and direct setters that change one or both anchored axes.
 */
using UnityEngine;

public static class RectTransformExtensions
{
	// RectTransform specific glue method for doing vector2Tos
	public static GoTween anchoredPositionTo( this RectTransform transform, float duration, Vector2 endValue, bool isRelative = false )
	{
		// The string names the RectTransform property the tween drives, so it must match that
		// property exactly.
		return Go.to( transform, duration, new GoTweenConfig().vector2Prop( "anchoredPosition", endValue, isRelative ) );
	}
	
	
	public static GoTween anchoredPositionFrom( this RectTransform transform, float duration, Vector2 endValue, bool isRelative = false )
	{
		// Go.from starts at endValue and animates back to the current anchored position, the
		// reverse of anchoredPositionTo.
		return Go.from( transform, duration, new GoTweenConfig().vector2Prop( "anchoredPosition", endValue, isRelative ) );
	}


    // RectTransform specific glue method for doing vector2Tos
    public static GoTween sizeDeltaTo(this RectTransform transform, float duration, Vector2 endValue, bool isRelative = false)
    {
        // Animates sizeDelta toward endValue; with isRelative set, endValue is treated as an
        // offset.
        return Go.to(transform, duration, new GoTweenConfig().vector2Prop("sizeDelta", endValue, isRelative));
    }


    public static GoTween sizeDeltaFrom(this RectTransform transform, float duration, Vector2 endValue, bool isRelative = false)
    {
        // Starts sizeDelta at endValue and tweens back to its current size.
        return Go.from(transform, duration, new GoTweenConfig().vector2Prop("sizeDelta", endValue, isRelative));
    }


    /// <summary>
    /// A null axis keeps its current value, so SetAnchoredPosition(y: 0) moves only vertically.
    /// </summary>
    public static void SetAnchoredPosition(this RectTransform transform, float? x = null, float? y = null)
    {
        // anchoredPosition is a Vector2 struct and comes back as a copy, so the edited copy must
        // be assigned back at the end for any change to take effect.
        Vector2 position = transform.anchoredPosition;

        if (x != null)
        {
            position.x = (float)x;
        }

        if (y != null)
        {
            position.y = (float)y;
        }

        transform.anchoredPosition = position;
    }


    /// <summary>
    /// Adds to each axis that is given; from (5, 5), x: 10 gives (15, 5) and leaves y unchanged.
    /// </summary>
    public static void IncrementAnchoredPosition(this RectTransform transform, float? x = null, float? y = null)
    {
        Vector2 position = transform.anchoredPosition;

        if (x != null)
        {
            position.x += (float)x;
        }

        if (y != null)
        {
            position.y += (float)y;
        }

        transform.anchoredPosition = position;
    }


    public static void IncrementAnchoredPosition(this RectTransform transform, Vector2 offset)
    {
        Vector2 position = transform.anchoredPosition;
        position += offset;

        transform.anchoredPosition = position;
    }


    /// <summary>
    /// Subtracts from each axis that is given; from (5, 5), y: 2 gives (5, 3).
    /// </summary>
    public static void DecrementAnchoredPosition(this RectTransform transform, float? x = null, float? y = null)
    {
        Vector2 position = transform.anchoredPosition;

        if (x != null)
        {
            position.x -= (float)x;
        }

        if (y != null)
        {
            position.y -= (float)y;
        }

        transform.anchoredPosition = position;
    }


    public static void DecrementAnchoredPosition(this RectTransform transform, Vector2 offset)
    {
        Vector2 position = transform.anchoredPosition;
        position -= offset;

        transform.anchoredPosition = position;
    }
}
