// GoKit tween properties: what a tween changes on its target (a named member, a Transform value, a spline path, a Material color, a shake).
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each property is copied per tween, reads the target in Prepare and writes it in Apply from eased
/// progress. A value property lerps from start to end, with integers rounded. A from tween swaps
/// start and end, and a relative one adds the configured value to the current one. A named member
/// is found by reflection as a readable and writable property or a field, searching base types too;
/// a missing name only logs a warning and leaves Apply doing nothing. A path property follows the
/// spline, reversed for from tweens. A shake jitters around the start values with shrinking
/// strength, moving on every frameMod-th Apply until the end.
/// </summary>
internal abstract class GoTweenProperty
{
	// Each tween gets its own copy, as one config may serve many tweens.
	internal GoTweenProperty Copy()
	{
		return (GoTweenProperty)MemberwiseClone();
	}

	// Reads the start state from the target; a from tween starts at the configured value and ends at the current one.
	internal abstract void Prepare(object target, bool isFrom);

	// Sets the target to the state at eased progress (0 = start, 1 = end; ease curves may overshoot).
	internal abstract void Apply(float eased);
}

internal sealed class GoValueProperty<T> : GoTweenProperty
{
	private readonly string memberName;
	private readonly T value;
	private readonly bool isRelative;
	private readonly Func<T, T, float, T> lerp;
	private readonly Func<T, T, T> add;
	private Func<object, T> getter;
	private Action<object, T> setter;
	private object target;
	private T start;
	private T end;

	// A value read and written by member name (property or field) on the target.
	internal GoValueProperty(string memberName, T value, bool isRelative, Func<T, T, float, T> lerp, Func<T, T, T> add)
	{
		this.memberName = memberName;
		this.value = value;
		this.isRelative = isRelative;
		this.lerp = lerp;
		this.add = add;
	}

	// A value read and written through the given accessors.
	internal GoValueProperty(Func<object, T> getter, Action<object, T> setter, T value, bool isRelative, Func<T, T, float, T> lerp, Func<T, T, T> add)
		: this(null, value, isRelative, lerp, add)
	{
		this.getter = getter;
		this.setter = setter;
	}

	internal override void Prepare(object target, bool isFrom)
	{
		this.target = target;
		if (memberName != null && !FindMember(target.GetType()))
		{
			Debug.LogWarning("GoKit: " + target.GetType().Name + " has no property or field named " + memberName);
			return;
		}
		T current = getter(target);
		T configured = isRelative ? add(current, value) : value;
		start = isFrom ? configured : current;
		end = isFrom ? current : configured;
	}

	internal override void Apply(float eased)
	{
		if (setter != null)
		{
			setter(target, lerp(start, end, eased));
		}
	}

	private bool FindMember(Type type)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null; t = t.BaseType)
		{
			PropertyInfo property = t.GetProperty(memberName, flags);
			if (property != null && property.CanRead && property.CanWrite)
			{
				Type memberType = property.PropertyType;
				getter = o => Unbox(property.GetValue(o));
				setter = (o, v) => property.SetValue(o, ConvertTo(v, memberType));
				return true;
			}
			FieldInfo field = t.GetField(memberName, flags);
			if (field != null)
			{
				Type memberType = field.FieldType;
				getter = o => Unbox(field.GetValue(o));
				setter = (o, v) => field.SetValue(o, ConvertTo(v, memberType));
				return true;
			}
		}
		return false;
	}

	private static T Unbox(object v)
	{
		return v is T typed ? typed : (T)System.Convert.ChangeType(v, typeof(T));
	}

	private static object ConvertTo(object v, Type type)
	{
		return type.IsInstanceOfType(v) ? v : System.Convert.ChangeType(v, type);
	}
}

internal sealed class GoPathProperty : GoTweenProperty
{
	private readonly GoSpline path;
	private readonly bool isRelative;
	private Transform target;
	private Vector3 offset;
	private bool reversed;

	internal GoPathProperty(GoSpline path, bool isRelative)
	{
		this.path = path;
		this.isRelative = isRelative;
	}

	internal override void Prepare(object target, bool isFrom)
	{
		this.target = (Transform)target;
		reversed = isFrom;
		offset = isRelative ? this.target.position : new Vector3(0f, 0f, 0f);
	}

	internal override void Apply(float eased)
	{
		Vector3 point = path.GetPoint(eased, reversed);
		target.position = new Vector3(point.x + offset.x, point.y + offset.y, point.z + offset.z);
	}
}

internal sealed class GoShakeProperty : GoTweenProperty
{
	private readonly Vector3 magnitude;
	private readonly GoShakeType shakeType;
	private readonly int frameMod;
	private Transform target;
	private Vector3 startPosition;
	private Vector3 startScale;
	private Vector3 startEulers;
	private int frame;

	internal GoShakeProperty(Vector3 magnitude, GoShakeType shakeType, int frameMod)
	{
		this.magnitude = magnitude;
		this.shakeType = shakeType;
		this.frameMod = frameMod;
	}

	internal override void Prepare(object target, bool isFrom)
	{
		this.target = (Transform)target;
		startPosition = this.target.position;
		startScale = this.target.localScale;
		startEulers = this.target.eulerAngles;
		frame = 0;
	}

	// Random offsets within the magnitude, shrinking to none as the tween ends; only every frameMod-th frame moves.
	internal override void Apply(float eased)
	{
		float strength = 1f - eased;
		frame++;
		if (strength > 0f && frameMod > 1 && frame % frameMod != 0)
		{
			return;
		}
		if ((shakeType & GoShakeType.Position) != 0)
		{
			target.position = Shaken(startPosition, strength);
		}
		if ((shakeType & GoShakeType.Scale) != 0)
		{
			target.localScale = Shaken(startScale, strength);
		}
		if ((shakeType & GoShakeType.Eulers) != 0)
		{
			target.eulerAngles = Shaken(startEulers, strength);
		}
	}

	private Vector3 Shaken(Vector3 origin, float strength)
	{
		if (strength <= 0f)
		{
			return origin;
		}
		return new Vector3(
			origin.x + UnityEngine.Random.Range(-1f, 1f) * magnitude.x * strength,
			origin.y + UnityEngine.Random.Range(-1f, 1f) * magnitude.y * strength,
			origin.z + UnityEngine.Random.Range(-1f, 1f) * magnitude.z * strength);
	}
}

internal static class GoValues
{
	internal static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	internal static int Lerp(int a, int b, float t)
	{
		return (int)Math.Round(a + (b - a) * (double)t);
	}

	internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
	{
		return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
	}

	internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
	}

	internal static Color Lerp(Color a, Color b, float t)
	{
		return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
	}

	internal static float Add(float a, float b)
	{
		return a + b;
	}

	internal static int Add(int a, int b)
	{
		return a + b;
	}

	internal static Vector2 Add(Vector2 a, Vector2 b)
	{
		return new Vector2(a.x + b.x, a.y + b.y);
	}

	internal static Vector3 Add(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	internal static Color Add(Color a, Color b)
	{
		return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
	}
}
