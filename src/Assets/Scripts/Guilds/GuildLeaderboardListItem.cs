/*
 * Generic base for leaderboard rows that hold an entry of type TEntry and handle pointer clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class GuildLeaderboardListItem<TEntry> : AlternatingListItem, IPointerClickHandler
	where TEntry : ILeaderboardEntry
{
	public bool         Reusable;

	protected TEntry		leaderboardEntry;

	/// <summary>
	/// Does nothing here; subclasses override it to store and show their entry.
	/// </summary>
	public virtual void Init(TEntry entry){}
	public abstract void OnPointerClick(PointerEventData eventData);
}
