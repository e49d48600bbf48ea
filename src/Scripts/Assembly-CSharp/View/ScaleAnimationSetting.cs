using System;
using UnityEngine;

// The duration, ease and target scale of a scale tween, set in the inspector.
[Serializable]
public class ScaleAnimationSetting : AnimationSetting
{
	public Vector3 targetScale = Vector3.one;
}
