using System;
using System.Collections.Generic;

/// <summary>
/// A DLS condition on one value, named the way DLS call parameters are: "var#flag" (a flag),
/// "var$path" (a property path of AppModel) or "var@key" (a key of the event data).
/// With an expected value the condition holds when the value equals it (numbers and enums compared by value, an enum and a string by name);
/// without one it holds when the value exists. Negated, it holds when the test fails.
/// </summary>
public class DLSCondition : IDLSCondition
{
	private string variable;
	private bool hasExpectedValue;
	private object expectedValue;
	private bool negate;

	public DLSCondition(string variable, bool hasExpectedValue, object expectedValue, bool negate)
	{
		this.variable = variable;
		this.hasExpectedValue = hasExpectedValue;
		this.expectedValue = expectedValue;
		this.negate = negate;
	}

	public bool Check(Dictionary<string, object> eventData)
	{
		object value = this.GetValue(eventData);
		bool result = this.hasExpectedValue ? DLSCondition.AreEqual(value, this.expectedValue) : value != null;

		return result != this.negate;
	}

	private object GetValue(Dictionary<string, object> eventData)
	{
		string name = this.variable.Substring(4);

		switch (this.variable.Substring(0, 4))
		{
			case "var#":
				return DLSManager.GetFlag(name);

			case "var$":
				return TokenReflectionUtils.GetPropertyOrFieldFromPath(AppModel.Instance, name);

			case "var@":
				return eventData != null && eventData.ContainsKey(name) ? eventData[name] : null;
		}

		throw new FormatException(string.Format("DLSCondition :: Unknown variable: {0}", this.variable));
	}

	private static bool AreEqual(object value, object expectedValue)
	{
		if (value == null || expectedValue == null)
		{
			return value == expectedValue;
		}

		if (DLSCondition.IsNumber(value) && DLSCondition.IsNumber(expectedValue))
		{
			return Convert.ToDouble(value) == Convert.ToDouble(expectedValue);
		}

		if ((value is Enum && expectedValue is string) || (value is string && expectedValue is Enum))
		{
			return value.ToString() == expectedValue.ToString();
		}

		return value.Equals(expectedValue);
	}

	private static bool IsNumber(object value)
	{
		return value is Enum || value is int || value is long || value is float || value is double || value is short || value is byte || value is decimal;
	}
}
