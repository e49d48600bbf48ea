/*
 * Keeps player-side state that outlives a session as public fields: pending and deferred in-app
 * purchases, several id lists, and free-form flags. The flags live in a private dictionary that
 * each change re-serializes into flagDataJson, so the string field is what gets stored. Init must
 * run on a loaded instance before any flag call, since the dictionary is null until then.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

[Serializable]
public class PersistentModel
{
	/// <summary>
	/// Working copy of the flags; rebuilt only by Init and mirrored into flagDataJson after every
	/// SetFlag or ClearFlag.
	/// </summary>
	private Dictionary<string, object> flagData;

	public string flagDataJson = string.Empty;
	public List<PendingIAPPurchase> pendingIAPPurchases = new List<PendingIAPPurchase>();
	public List<DeferredIAPPurchase> deferredIAPPurchases = new List<DeferredIAPPurchase>();
	public List<string> ownedOutawIds = new List<string>();
	public List<string> readMessageIds = new List<string>();
	public List<string> notifiedMessageIds = new List<string>();
	public List<int> androidLocalNotificationIds = new List<int>();
	public List<string> notifiedUnresolvedWarfareIds = new List<string>();
	public List<string> notifiedResolvedWarfareIds = new List<string>();

	public void Init()
	{
		if(!string.IsNullOrEmpty(flagDataJson))
		{
			// Values come back as MiniJSON produces them, so an int stored by SetFlag reads as a
			// long after a reload. JSON that is not an object leaves flagData null.
			flagData = MiniJSON.Json.Deserialize(flagDataJson) as Dictionary<string, object>;
		}
		else
		{
			flagData = new Dictionary<string, object>();
		}
	}

	public void SetFlag(string flagName, object value)
	{
		flagData[flagName] = value;
		// The whole dictionary is rewritten on each change, so each value must be something
		// MiniJSON can serialize.
		flagDataJson = MiniJSON.Json.Serialize(flagData);
	}

	public void ClearFlag(string flagName)
	{
		if(flagData.ContainsKey(flagName))
		{
			flagData.Remove(flagName);
			flagDataJson = MiniJSON.Json.Serialize(flagData);
		}
	}

	/// <summary>
	/// Null both for a missing flag and for one stored as null; HasFlag tells them apart.
	/// </summary>
	public object GetFlag(string flagName)
	{
		if(flagData.ContainsKey(flagName))
		{
			return flagData[flagName];
		}
		
		return null;
	}

	public bool HasFlag(string flagName)
	{
		return flagData.ContainsKey(flagName);
	}

	public bool ArePendingIAPPurchases
	{
		get
		{
			return pendingIAPPurchases.Count > 0;
		}
	}

	public bool AreDeferredIAPPurchases
	{
		get
		{
			return deferredIAPPurchases.Count > 0;
		}
	}

	public void AddPendingIAPPurchase(string iAPItemId, string receipt)
	{
		pendingIAPPurchases.Add(new PendingIAPPurchase(iAPItemId, receipt));
	}

	public void AddDeferredIAPPurchase(string iAPItemId)
	{
		deferredIAPPurchases.Add(new DeferredIAPPurchase(iAPItemId));
	}

	public void RemovePendingPurchaseByReceipt(string receipt)
	{
		// Walks backward so removals don't shift unvisited entries; every purchase with the
		// matching receipt is dropped.
		for(int i = pendingIAPPurchases.Count - 1; i >= 0; i--)
		{
			PendingIAPPurchase pendingIAPPurchase = pendingIAPPurchases[i];

			if(pendingIAPPurchase.Receipt == receipt)
			{
				pendingIAPPurchases.Remove(pendingIAPPurchase);
			}
		}
	}

	/// <summary>
	/// Linear IndexOf lookup; the Add methods call these checks first, so the id lists hold no
	/// duplicates.
	/// </summary>
	public bool IsOwnedOutlawId(string outlawId)
	{
		return !(ownedOutawIds.IndexOf(outlawId) == -1);
	}

	public void AddOwnedOutlawId(string outlawId)
	{
		if(!IsOwnedOutlawId(outlawId))
		{
			ownedOutawIds.Add(outlawId);
		}
	}

	/// <summary>
	/// Returns a new list so callers can change it without touching the stored ids.
	/// </summary>
	public List<string> GetOwnedOutlawIdClone()
	{
		List<string> clones = new List<string>();
	
		foreach(string outlawId in ownedOutawIds)
		{
			clones.Add(outlawId);
		}
		
		return clones;
	}

	public bool IsReadMessageId(string messageId)
	{
		return !(readMessageIds.IndexOf(messageId) == -1);
	}

	public void AddReadMessageId(string messageId)
	{
		if(!IsReadMessageId(messageId))
		{
			readMessageIds.Add(messageId);
		}
	}

	public bool IsNotifiedMessageId(string messageId)
	{
		return !(notifiedMessageIds.IndexOf(messageId) == -1);
	}

	public void AddNotifiedMessageId(string messageId)
	{
		if(!IsNotifiedMessageId(messageId))
		{
			notifiedMessageIds.Add(messageId);
		}
	}

	/// <summary>
	/// Appended without a duplicate check, unlike the string id lists.
	/// </summary>
	public void AddAndroidLocalNotificationId(int id)
	{
		androidLocalNotificationIds.Add(id);
	}

	public void ClearAndroidLocalNotificationIds()
	{
		androidLocalNotificationIds.Clear();
	}

	/// <summary>
	/// A null list counts every id as notified, so the matching Add method also does nothing.
	/// </summary>
	public bool IsNotifiedUnresolvedWarfareId(string warfareId)
	{
		if(notifiedUnresolvedWarfareIds != null)
		{
			return !(notifiedUnresolvedWarfareIds.IndexOf(warfareId) == -1);
		}

		return true;
	}

	public void AddNotifiedUnresolvedWarfareId(string warfareId)
	{
		if(notifiedUnresolvedWarfareIds != null && !IsNotifiedUnresolvedWarfareId(warfareId))
		{
			notifiedUnresolvedWarfareIds.Add(warfareId);
		}
	}

	public bool IsNotifiedResolvedWarfareId(string warfareId)
	{
		if(notifiedResolvedWarfareIds != null)
		{
			return !(notifiedResolvedWarfareIds.IndexOf(warfareId) == -1);
		}
		
		return true;
	}
	
	public void AddNotifiedResolvedWarfareId(string warfareId)
	{
		if(notifiedResolvedWarfareIds != null && !IsNotifiedResolvedWarfareId(warfareId))
		{
			notifiedResolvedWarfareIds.Add(warfareId);
		}
	}
}
