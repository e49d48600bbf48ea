// GoKit tweens: AbstractGoTween keeps time, loops and handlers; GoTween animates its target's properties with an ease.
using System;
using System.Collections.Generic;

/// <summary>
/// Seek moves a tween to a time clamped to the delay plus all iterations. Its first call fires the
/// init handler and then Prepare, and begin fires once the delay has passed. The active time splits
/// into an iteration and a local time, with odd iterations running backward in ping-pong, and Apply
/// shows that time. One iteration-end then fires per iteration crossed, followed by the update
/// handler, and the complete handler fires on reaching the end. play hands a tween with no parent
/// to Go; otherwise an owning chain or flow drives it. GoTween eases local time into 0..1 progress
/// for each copied property and destroys itself once its target engine object is destroyed.
/// </summary>
public abstract class AbstractGoTween
{
	public object customData;
	public bool autoRemoveOnComplete = true;
	internal float delay;
	internal int iterations = 1;
	internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
	internal GoUpdateType updateType = GoUpdateType.Update;
	internal GoTweenState state = GoTweenState.Running;
	internal AbstractGoTween parent;
	internal bool isInGo;
	internal float elapsed;
	internal bool didInit;
	internal bool didComplete;
	private bool didBegin;
	private int iterationsDone;
	private Action<AbstractGoTween> onInit;
	private Action<AbstractGoTween> onBegin;
	private Action<AbstractGoTween> onIterationEnd;
	protected Action<AbstractGoTween> onUpdate;
	protected Action<AbstractGoTween> onComplete;

	// Length of one iteration, without the delay.
	public float duration
	{
		get { return GetDuration(); }
	}

	// Delay plus every iteration; infinite when the iterations are -1.
	internal float totalDuration
	{
		get
		{
			float length = GetDuration();
			if (length <= 0f)
			{
				return delay;
			}
			return iterations < 0 ? float.PositiveInfinity : delay + length * iterations;
		}
	}

	public void setOnInitHandler(Action<AbstractGoTween> onInit)
	{
		this.onInit = onInit;
	}

	public void setOnBeginHandler(Action<AbstractGoTween> onBegin)
	{
		this.onBegin = onBegin;
	}

	public void setonIterationEndHandler(Action<AbstractGoTween> onIterationEnd)
	{
		this.onIterationEnd = onIterationEnd;
	}

	public void setOnUpdateHandler(Action<AbstractGoTween> onUpdate)
	{
		this.onUpdate = onUpdate;
	}

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		this.onComplete = onComplete;
	}

	// Runs (or resumes) the tween; a tween that is not part of a chain or flow is handed to Go to advance every frame.
	public void play()
	{
		if (state == GoTweenState.Destroyed)
		{
			return;
		}
		state = GoTweenState.Running;
		if (parent == null)
		{
			Go.addTween(this);
		}
	}

	public void pause()
	{
		if (state != GoTweenState.Destroyed)
		{
			state = GoTweenState.Paused;
		}
	}

	public virtual void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}

	// Goes back to the start (after the delay when skipDelay) and plays again.
	public void restart(bool skipDelay = true)
	{
		if (state == GoTweenState.Destroyed)
		{
			return;
		}
		didBegin = false;
		didComplete = false;
		iterationsDone = 0;
		state = GoTweenState.Running;
		Seek(skipDelay ? delay : 0f);
		play();
	}

	internal abstract float GetDuration();

	// Captures the start state of what the tween changes.
	internal virtual void Prepare()
	{
	}

	// Shows the state at time t (0..duration) within one iteration.
	internal abstract void Apply(float t);

	internal virtual bool IsTargetGone()
	{
		return false;
	}

	// Moves the tween to the given time since its start, firing its handlers; returns true when it completed now.
	internal bool Seek(float time)
	{
		if (state == GoTweenState.Destroyed)
		{
			return false;
		}
		if (IsTargetGone())
		{
			destroy();
			return false;
		}
		if (!didInit)
		{
			didInit = true;
			if (onInit != null)
			{
				onInit(this);
			}
			Prepare();
		}
		float total = totalDuration;
		float length = GetDuration();
		elapsed = Math.Clamp(time, 0f, total);
		float active = elapsed - delay;
		bool finished = elapsed >= total;
		if (active < 0f && !finished)
		{
			MarkRunning();
			return false;
		}
		if (!didBegin)
		{
			didBegin = true;
			if (onBegin != null)
			{
				onBegin(this);
			}
		}
		int iteration;
		float local;
		int done;
		if (length <= 0f)
		{
			iteration = 0;
			local = 0f;
			done = finished ? 1 : 0;
		}
		else if (finished)
		{
			iteration = iterations - 1;
			local = length;
			done = iterations;
		}
		else
		{
			iteration = (int)Math.Floor(active / length);
			local = active - iteration * length;
			done = iteration;
		}
		bool backwards = loopType == GoLoopType.PingPong && iteration % 2 == 1;
		Apply(backwards ? length - local : local);
		if (state == GoTweenState.Destroyed)
		{
			return false;
		}
		if (done < iterationsDone)
		{
			iterationsDone = done;
		}
		while (iterationsDone < done)
		{
			iterationsDone++;
			if (onIterationEnd != null)
			{
				onIterationEnd(this);
			}
		}
		if (onUpdate != null)
		{
			onUpdate(this);
		}
		if (!finished)
		{
			MarkRunning();
			return false;
		}
		if (state != GoTweenState.Destroyed)
		{
			state = GoTweenState.Complete;
		}
		if (didComplete)
		{
			return false;
		}
		didComplete = true;
		if (onComplete != null)
		{
			onComplete(this);
		}
		return true;
	}

	private void MarkRunning()
	{
		didComplete = false;
		if (state == GoTweenState.Complete)
		{
			state = GoTweenState.Running;
		}
	}
}

public class GoTween : AbstractGoTween
{
	public GoEaseType easeType;
	private readonly float tweenDuration;
	private readonly object tweenTarget;
	private readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
	internal bool isFrom;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		tweenTarget = target;
		tweenDuration = duration;
		easeType = config.easeType;
		delay = config.delay;
		iterations = config.iterations;
		loopType = config.loopType;
		updateType = config.updateType;
		onComplete = config.onCompleteHandler;
		onUpdate = config.onUpdateHandler;
		foreach (GoTweenProperty property in config.properties)
		{
			properties.Add(property.Copy());
		}
	}

	public object target
	{
		get { return tweenTarget; }
	}

	public GoTween setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public new GoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		base.setOnCompleteHandler(onComplete);
		return this;
	}

	internal override float GetDuration()
	{
		return tweenDuration;
	}

	internal override void Prepare()
	{
		foreach (GoTweenProperty property in properties)
		{
			property.Prepare(tweenTarget, isFrom);
		}
	}

	internal override void Apply(float t)
	{
		float eased = tweenDuration > 0f ? GoEase.Evaluate(easeType, t, 0f, 1f, tweenDuration) : 1f;
		foreach (GoTweenProperty property in properties)
		{
			property.Apply(eased);
		}
	}

	// A target that is a destroyed engine object.
	internal override bool IsTargetGone()
	{
		UnityEngine.Object engineObject = tweenTarget as UnityEngine.Object;
		return tweenTarget is UnityEngine.Object && engineObject == null;
	}
}
