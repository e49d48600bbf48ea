/*
 * A small count badge. SetCount shows the number, or "..." from 10 upward, and hides the badge at
 * zero or below. Show only makes it visible again when the last count was positive. Bounce starts
 * an endless ping-pong scale tween, which OnDestroy destroys.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoosterView : MonoBehaviour
{
	private const float BOUNCE_TIME = 0.5f;
	private static readonly Vector3 BOUNCE_SCALE = new Vector3(1.25f, 1.25f, 1.25f);

	public Text textCount;

	private int count;
	private GoTween bounceTween;

	private void OnDestroy()
	{
		if(bounceTween != null)
		{
			bounceTween.destroy();
		}
	}

	public void SetExclamation()
	{
		textCount.text = "!";
		gameObject.SetActive(true);
	}
	
	public void SetCount(int count)
	{
		this.count = count;
		
		if (count > 0)
		{
			// Counts of 10 or more collapse to "...", and the label is lifted to y 10 instead of
			// 2. For example, count 12 shows "..." at y 10, while count 7 shows "7" at y 2.
			textCount.text = count < 10 ? count.ToString() : "...";
			RectTransform countTransform = textCount.GetComponent<RectTransform>();
			countTransform.anchoredPosition = new Vector2(countTransform.anchoredPosition.x, 
				count < 10 ? 2 : 10);
			gameObject.SetActive(true);
		}
		else
		{
			Hide();
		}
	}
	
	public void Show()
	{
		if(count > 0)
		{
			gameObject.SetActive(true);
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// setIterations(-1) loops forever. Each call starts a new tween and keeps only the latest
	/// reference for OnDestroy.
	/// </summary>
	public void Bounce()
	{
		bounceTween = Go.to(transform, BOUNCE_TIME, new GoTweenConfig()
			.vector3Prop("localScale", BOUNCE_SCALE, false)
			.setIterations(-1, GoLoopType.PingPong));
	}
}
