// GoKit tween enums: ease, loop, update and shake types, and the internal tween state.
using System;

public enum GoEaseType
{
	Linear,
	SineIn,
	SineOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	QuintOut,
	ExpoIn,
	CircIn,
	CircOut,
	ElasticOut,
	BackOut,
	BackInOut,
	BounceOut
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}

public enum GoUpdateType
{
	Update,
	TimeScaleIndependentUpdate
}

[Flags]
public enum GoShakeType
{
	Position = 1,
	Scale = 2,
	Eulers = 4
}

internal enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}
