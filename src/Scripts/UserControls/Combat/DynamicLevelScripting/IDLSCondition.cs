using System.Collections.Generic;

/// <summary>
/// A condition a DLS action needs before it runs, checked against the triggering event's data.
/// </summary>
public interface IDLSCondition
{
	bool Check(Dictionary<string, object> eventData);
}
