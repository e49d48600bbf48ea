/*
 * Holds a static, process-wide list of outlaw ids that callers add to, test for membership in, and
 * clear.
 */
using UnityEngine;
using System.Collections.Generic;

public static class NewOutlawManager 
{
	static List<string> newOutlawIds = new List<string>();

	public static void AddOutlaw(string id)
	{
		newOutlawIds.Add(id);
	}

	public static void ClearOutlaws()
	{
		newOutlawIds.Clear();
	}

	public static bool ContainsOutlaw(string id)
	{
		return newOutlawIds.Contains(id);
	}
}
