// GoKit tween collections: a chain plays its tweens and delays one after another, a flow plays them at given start times.
using System;
using System.Collections.Generic;

public abstract class AbstractGoTweenCollection : AbstractGoTween
{
	// A tween, or a pause when tween is null, placed at start.
	protected sealed class Item
	{
		public AbstractGoTween tween;
		public float delay;
		public float start;

		public float Length
		{
			get { return tween != null ? tween.totalDuration : delay; }
		}
	}

	protected readonly List<Item> items = new List<Item>();

	protected AbstractGoTweenCollection(GoTweenCollectionConfig config)
	{
		state = GoTweenState.Paused;
		iterations = config.iterations;
		loopType = config.loopType;
		onComplete = config.onCompleteHandler;
		onUpdate = config.onUpdateHandler;
	}

	// Takes the tween out of Go's own list: from now on this collection drives it.
	protected Item Adopt(AbstractGoTween tween, float start)
	{
		Go.removeTween(tween);
		tween.parent = this;
		if (tween.state != GoTweenState.Destroyed)
		{
			tween.state = GoTweenState.Running;
		}
		return new Item { tween = tween, start = start };
	}

	// Sets each item's start time from the item order (chains) or keeps the given ones (flows).
	protected abstract void Layout();

	internal override float GetDuration()
	{
		Layout();
		float end = 0f;
		foreach (Item item in items)
		{
			end = Math.Max(end, item.start + item.Length);
		}
		return end;
	}

	// Moves every tween to its own time at collection time t: those going back first (latest first), then those going forward.
	internal override void Apply(float t)
	{
		Layout();
		Item[] current = items.ToArray();
		for (int i = current.Length - 1; i >= 0; i--)
		{
			AbstractGoTween tween = current[i].tween;
			if (tween != null && state != GoTweenState.Destroyed && tween.state != GoTweenState.Destroyed)
			{
				float time = Math.Clamp(t - current[i].start, 0f, tween.totalDuration);
				if (time < tween.elapsed)
				{
					tween.Seek(time);
				}
			}
		}
		for (int i = 0; i < current.Length; i++)
		{
			AbstractGoTween tween = current[i].tween;
			if (tween != null && state != GoTweenState.Destroyed && tween.state != GoTweenState.Destroyed && t >= current[i].start)
			{
				float time = Math.Clamp(t - current[i].start, 0f, tween.totalDuration);
				if (time > tween.elapsed || !tween.didInit || (time >= tween.totalDuration && !tween.didComplete))
				{
					tween.Seek(time);
				}
			}
		}
	}

	public override void destroy()
	{
		base.destroy();
		foreach (Item item in items.ToArray())
		{
			if (item.tween != null && item.tween.state != GoTweenState.Destroyed)
			{
				item.tween.destroy();
			}
		}
	}

	// Destroys the tweens inside (at any depth) that animate the target.
	internal void DestroyTweensWithTarget(object target)
	{
		foreach (Item item in items.ToArray())
		{
			GoTween tween = item.tween as GoTween;
			AbstractGoTweenCollection collection = item.tween as AbstractGoTweenCollection;
			if (tween != null && ReferenceEquals(tween.target, target))
			{
				tween.destroy();
			}
			else if (collection != null)
			{
				collection.DestroyTweensWithTarget(target);
			}
		}
	}
}

public class GoTweenChain : AbstractGoTweenCollection
{
	public GoTweenChain()
		: this(new GoTweenCollectionConfig())
	{
	}

	public GoTweenChain(GoTweenCollectionConfig config)
		: base(config)
	{
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		items.Add(Adopt(tween, 0f));
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		items.Add(new Item { delay = delay });
		return this;
	}

	public GoTweenChain prepend(AbstractGoTween tween)
	{
		items.Insert(0, Adopt(tween, 0f));
		return this;
	}

	public GoTweenChain prependDelay(float delay)
	{
		items.Insert(0, new Item { delay = delay });
		return this;
	}

	protected override void Layout()
	{
		float start = 0f;
		foreach (Item item in items)
		{
			item.start = start;
			start += item.Length;
		}
	}
}

public class GoTweenFlow : AbstractGoTweenCollection
{
	public GoTweenFlow()
		: this(new GoTweenCollectionConfig())
	{
	}

	public GoTweenFlow(GoTweenCollectionConfig config)
		: base(config)
	{
	}

	public GoTweenFlow insert(float startTime, AbstractGoTween tween)
	{
		items.Add(Adopt(tween, startTime));
		return this;
	}

	protected override void Layout()
	{
	}
}
