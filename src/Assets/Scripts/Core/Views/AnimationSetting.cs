using System;

// The duration and ease of a tween, set in the inspector.
[Serializable]
public class AnimationSetting
{
	public float duration;
	public GoEaseType easeType;
}
