// GoKit tween configs: the properties, ease, loops, delay, update type and handlers that a tween or a chain/flow starts with.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fluent builders: each setter stores its value and returns the same config, and each property
/// method appends a property, so one config can tween several things at once. A GoTween takes the
/// ease, delay, loops, update type, handlers and a copy of every property when it is built, so
/// later changes to the config leave that tween alone. Relative values are added to the target's
/// current value when the tween starts, and material colors are never relative.
/// GoTweenCollectionConfig carries only loops and handlers for chains and flows.
/// </summary>
public class GoTweenConfig
{
	public int iterations = 1;
	public GoLoopType loopType = GoLoopType.RestartFromBeginning;
	public GoEaseType easeType = GoEaseType.Linear;
	internal float delay;
	internal GoUpdateType updateType = GoUpdateType.Update;
	internal Action<AbstractGoTween> onCompleteHandler;
	internal Action<AbstractGoTween> onUpdateHandler;
	internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<float>(propertyName, endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<int>(propertyName, endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<Vector2>(propertyName, endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<Vector3>(propertyName, endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<Color>(propertyName, endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<Vector3>(o => ((Transform)o).localPosition, (o, v) => ((Transform)o).localPosition = v,
			endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	internal GoTweenConfig position(Vector3 endValue, bool isRelative)
	{
		return Add(new GoValueProperty<Vector3>(o => ((Transform)o).position, (o, v) => ((Transform)o).position = v,
			endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	// Local rotation, tweened through its Euler angles.
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<Vector3>(o => ((Transform)o).localEulerAngles, (o, v) => ((Transform)o).localEulerAngles = v,
			endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	// World rotation, tweened through its Euler angles.
	internal GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative)
	{
		return Add(new GoValueProperty<Vector3>(o => ((Transform)o).eulerAngles, (o, v) => ((Transform)o).eulerAngles = v,
			endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Add(new GoValueProperty<Vector3>(o => ((Transform)o).localScale, (o, v) => ((Transform)o).localScale = v,
			endValue, isRelative, GoValues.Lerp, GoValues.Add));
	}

	// World position along the spline; relative paths are offset by the target's start position.
	public GoTweenConfig positionPath(GoSpline path, bool isRelative = false)
	{
		return Add(new GoPathProperty(path, isRelative));
	}

	internal GoTweenConfig materialColor(Color endValue, string colorName)
	{
		return Add(new GoValueProperty<Color>(o => ((Material)o).GetColor(colorName), (o, v) => ((Material)o).SetColor(colorName, v),
			endValue, false, GoValues.Lerp, GoValues.Add));
	}

	internal GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod)
	{
		return Add(new GoShakeProperty(shakeMagnitude, shakeType, frameMod));
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setIterations(int iterations)
	{
		this.iterations = iterations;
		return this;
	}

	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig setUpdateType(GoUpdateType updateType)
	{
		this.updateType = updateType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
	{
		onUpdateHandler = onUpdate;
		return this;
	}

	private GoTweenConfig Add(GoTweenProperty property)
	{
		properties.Add(property);
		return this;
	}
}

public class GoTweenCollectionConfig
{
	internal int iterations = 1;
	internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
	internal Action<AbstractGoTween> onCompleteHandler;
	internal Action<AbstractGoTween> onUpdateHandler;

	public GoTweenCollectionConfig setIterations(int iterations)
	{
		this.iterations = iterations;
		return this;
	}

	public GoTweenCollectionConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenCollectionConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	public GoTweenCollectionConfig onUpdate(Action<AbstractGoTween> onUpdate)
	{
		onUpdateHandler = onUpdate;
		return this;
	}
}
