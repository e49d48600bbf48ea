// GoKit's entry point: creates tweens and advances every running tween once per frame, after the frame's updates.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	static Go()
	{
		Engine.AfterUpdate += Update;
	}

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	// A tween that starts at the configured values and goes to the target's current ones.
	public static GoTween from(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		tween.isFrom = true;
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (tween.isInGo || tween.parent != null || tween.state == GoTweenState.Destroyed)
		{
			return;
		}
		tween.isInGo = true;
		tweens.Add(tween);
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		if (tween.isInGo)
		{
			tween.isInGo = false;
			tweens.Remove(tween);
		}
	}

	// Destroys the tweens animating the target, also those inside chains and flows.
	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in tweens.ToArray())
		{
			GoTween single = tween as GoTween;
			AbstractGoTweenCollection collection = tween as AbstractGoTweenCollection;
			if (single != null && ReferenceEquals(single.target, target))
			{
				single.destroy();
			}
			else if (collection != null)
			{
				collection.DestroyTweensWithTarget(target);
			}
		}
	}

	public static void killAllTweens()
	{
		foreach (AbstractGoTween tween in tweens.ToArray())
		{
			tween.destroy();
		}
	}

	private static void Update()
	{
		foreach (AbstractGoTween tween in tweens.ToArray())
		{
			if (tween.isInGo && tween.IsTargetGone())
			{
				tween.destroy();
			}
			if (!tween.isInGo || tween.state != GoTweenState.Running)
			{
				continue;
			}
			float deltaTime = tween.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
			tween.Seek(tween.elapsed + deltaTime);
			if (tween.state == GoTweenState.Destroyed || (tween.state == GoTweenState.Complete && tween.autoRemoveOnComplete))
			{
				removeTween(tween);
			}
		}
	}
}
