/*
 * Shows a paged, scrolling leaderboard that keeps only a small window of pages loaded. Init reads
 * the page size from config and loads page 0. Scrolling past either edge requests the neighbouring
 * page, at most one at a time and two seconds apart. Each response adds entries at the top or
 * bottom, trims the farthest page and moves the scroll position so the visible rows stay put. Each
 * frame, the user's separate entry is shown while their own row is loaded but off-screen. Clicking
 * that entry jumps to their row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GuildLeaderboardPanelBase<TEntry, TView, TListItem> : GuildPanel
	where TEntry : class, ILeaderboardEntry
	where TView : GuildLeaderboardViewBase<TEntry, TListItem>
	where TListItem : GuildLeaderboardListItem<TEntry>
{
	
	private const float MIN_TIME_BETWEN_PAGE_LOADS = 2.0f;

	[SerializeField]
	protected TView view;
	
	/// <summary>
	/// Items grouped by page index, so that a whole page can be removed from the view when it
	/// leaves the window.
	/// </summary>
	protected Dictionary<int, List<TListItem>> pageItems = new Dictionary<int, List<TListItem>>();

	/// <summary>
	/// int.MinValue means no jump is pending.
	/// </summary>
	protected int absoluteIndexToJumpTo = int.MinValue;
	
	protected bool isPageLoading;
	protected float lastPageLoadTime;
	
	/// <summary>
	/// Records which edge the pending page belongs to, because the response handler reads it to
	/// choose where to insert.
	/// </summary>
	protected bool isUp;
	protected int pageToAdd;
	protected int bottomPageIndex;
	protected int topPageIndex;
	
	protected int itemsPerPage;
	
	// Index of user in overall list, and index of their page
	protected int userIndex;
	protected int userPageIndex;

	protected User user;

	protected GuildLeaderboardPanelBase() {
	}
	
	private void Update() {
		if (userPageIndex < topPageIndex || userPageIndex > bottomPageIndex) {
			return;
		}
		
		float scrollTop = 0;
		float viewHeight = view.ScrollMaskHeight;
		
		float itemHeight = view.ListItemHeight;
		
		float listViewStart = view.ListItemContainerTop;
		
		float distanceToStart = listViewStart - scrollTop;
		
		// scrollTop is always 0, so the visible range comes from the container top alone. Example:
		// top 250, item height 100 and mask 400 give rows 2 to 6.
		int firstItemIndex = (int)Mathf.Floor(distanceToStart / itemHeight);
		int lastItemIndex = (int)(firstItemIndex + Mathf.Ceil(viewHeight / itemHeight));
		
		int pageStartIndex = topPageIndex * itemsPerPage;

		// This is the user's row relative to the first loaded page. Example: userIndex 57, top
		// page 2 and 20 per page give 17, which is outside 2 to 6, so the entry is shown.
		int i = userIndex - pageStartIndex;
		
		if (i < firstItemIndex || i > lastItemIndex) {
			view.ShowUserEntry();
		} else {
			view.HideUserEntry();
		}
	}
	
	public override void Init(object data) {
		user = AppModel.Instance._User;

		view.OnScrollPastBounds = OnViewScrollPastBounds;

		itemsPerPage = Convert.ToInt32(AppModel.Instance.GetConfigObject("leaderboardEntryPerPage"));

		LoadInitialPage(0);
	}

	/// <summary>
	/// An empty or missing entries list returns before any state changes, so paging past the last
	/// page leaves nothing added.
	/// </summary>
	protected virtual void OnCallLeaderboardPlayerRankServiceSuccess(Dictionary<string, object> data) {
		List<object> array = data["entries"] as List<object>;

		if (array == null || array.Count == 0) {
			return;
		}

		userIndex = Convert.ToInt32(data["index"]);
		// Example: index 57 with 20 per page gives page 2.
		userPageIndex = (int)Mathf.Floor((float)userIndex / (float)itemsPerPage);

		if (isUp) {
			AddEntriesAtTop(array);
		} else {
			AddEntriesAtBottom(array);
		}

		OnPanePopulated();
	}

	protected virtual void OnCallLeaderboardPlayerRankServiceFail(ConflictError error) {
		ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));
	}
	
	private void AddEntriesAtTop(List<object> entries) {
		// Entries run last to first, and each one is inserted above the previous, so the list
		// keeps its order. Page 1 at 20 per page gets positions 40 down to 21.
		int index = itemsPerPage * (pageToAdd + 1);
		
		int tempIndex = index;
		
		topPageIndex = pageToAdd;
		
		for (int i = entries.Count - 1; i >= 0; i--) {
			object gd = entries[i];
			TEntry playerRankLeaderboardEntry = InstantiateEntry();
			playerRankLeaderboardEntry.Parse(gd as Dictionary<string, object>);
			playerRankLeaderboardEntry.Position = index;
			InitialiseEntry(playerRankLeaderboardEntry);
			TListItem item = view.AddTopListItem(playerRankLeaderboardEntry);
			AddPageItem(pageToAdd, item);
			
			index--;
		}
		
		// Once the window spans more than three pages, the bottom page is dropped to keep three.
		if (bottomPageIndex - topPageIndex > 2 && bottomPageIndex != pageToAdd) {
			RemovePageItems(bottomPageIndex);
			bottomPageIndex--;
		}
		
		view.StopScrolling();
		
		// topPageIndex now equals pageToAdd, so this offset is exactly one page of rows, which
		// keeps the rows already shown in place. Scrolling stays unrestricted until the coroutine
		// switches it back to elastic 0.1 seconds later.
		int relativeIndex = tempIndex - (topPageIndex * itemsPerPage);
		float y = relativeIndex * view.ListItemHeight;
		
		view.SetUnrestrictedScroll();
		view.SetScrollAnchoredPosition(y - view.LoadingListItemHeight);

		CoroutineManager.Instance.StartCoroutine(ChangeScroll());
	}

	private void AddEntriesAtBottom(List<object> entries) {
		// Positions for page 1 at 20 per page run 21 to 40, matching the top-insert numbering.
		int index = itemsPerPage * pageToAdd + 1;
		
		int tempIndex = index;
		
		bottomPageIndex = pageToAdd;
		
		for (int i = 0; i < entries.Count; i++) {
			object gd = entries[i];
			TEntry playerRankLeaderboardEntry = InstantiateEntry();
			playerRankLeaderboardEntry.Parse(gd as Dictionary<string, object>);
			
			playerRankLeaderboardEntry.Position = index;
			InitialiseEntry(playerRankLeaderboardEntry);
			
			TListItem item = view.AddBottomListItem(playerRankLeaderboardEntry);
			
			AddPageItem(pageToAdd, item);
			
			index++;
		}

		if (topPageIndex != pageToAdd && bottomPageIndex - topPageIndex > 2) {
			RemovePageItems(topPageIndex);
			topPageIndex++;
		}

		// A pending jump is set by OnUserEntryClicked and is carried out once its page has been
		// added.
		if (absoluteIndexToJumpTo != int.MinValue) {
			JumpToIndex();
			
		} else if (pageToAdd > 0 && topPageIndex > 0 && bottomPageIndex > 0 &&
			pageToAdd != topPageIndex && topPageIndex != bottomPageIndex) {
			
			view.StopScrolling();
			
			// Example: pageToAdd 3, top page 1 after the trim, 20 per page: tempIndex 61 gives row
			// 40. The first new row is placed at the mask's bottom edge.
			int relativeIndex = tempIndex - (topPageIndex * itemsPerPage) - 1;
			float y = relativeIndex * view.ListItemHeight - view.ScrollMaskHeight;
			
			view.SetScrollAnchoredPosition(y + view.LoadingListItemHeight);
		}
	}

	private TEntry InstantiateEntry() {
		return Activator.CreateInstance(typeof(TEntry)) as TEntry;
	}
	
	private IEnumerator ChangeScroll() {
		yield return new WaitForSeconds(0.1f);
		
		view.SetElasticScroll();
	}
	
	private void LoadInitialPage(int pageIndex) {
		foreach (List<TListItem> page in pageItems.Values) {
			view.ClearPageListItems(page);
		}

		view.Reset();
		pageItems.Clear();
		
		// The window collapses to the single start page. isUp is cleared so the response is
		// appended at the bottom.
		bottomPageIndex = topPageIndex = pageToAdd = pageIndex;
		isUp = false;
		LoadPage(pageToAdd);
	}

	private void LoadPage(int pageIndex) {
		isPageLoading = true;
		lastPageLoadTime = Time.time;

		ServiceManager.CallLeaderboardPlayerRankService(OnCallLeaderboardPlayerRankService, pageIndex);
	}

	private void OnCallLeaderboardPlayerRankService(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData) {
		isPageLoading = false;
		
		// The loading placeholder is cleared before the data is checked, so it also goes away on
		// failure or on an empty page.
		view.ClearLoadingListItem();
		view.StopScrolling();

		OnDataResponse(responseData, OnCallLeaderboardPlayerRankServiceSuccess, OnCallLeaderboardPlayerRankServiceFail, null);
	}
	
	private void OnViewScrollPastBounds(bool isTop) {
		// This skips the request while a page is in flight or less than MIN_TIME_BETWEN_PAGE_LOADS
		// seconds after the last request.
		if (isPageLoading || (Time.time - lastPageLoadTime) < MIN_TIME_BETWEN_PAGE_LOADS) {
			return;
		}
		
		if (isTop) {
			// Page 0 has nothing above it. The bottom edge has no limit, so it relies on an empty
			// response to add nothing.
			if (topPageIndex > 0) {
				pageToAdd = topPageIndex - 1;
				
				view.AddLoadingListItem(true);
				
				LoadPage(pageToAdd);
				
				isUp = true;
			}
		} else {
			pageToAdd = bottomPageIndex + 1;
			view.AddLoadingListItem(false);
			LoadPage(pageToAdd);
			
			isUp = false;
		}
	}
	
	private void JumpToIndex() {
		int firstIndex = topPageIndex * itemsPerPage;
		// Converts the absolute index to one relative to the first loaded page. Example: 57 with
		// top page 2 and 20 per page gives 17.
		int index = absoluteIndexToJumpTo - firstIndex;
		
		view.JumpToIndex(index);
		
		absoluteIndexToJumpTo = int.MinValue;
	}
	
	private List<TListItem> GetPageItemList(int pageIndex) {
		if (!pageItems.ContainsKey(pageToAdd)) {
			pageItems.Add(pageToAdd, new List<TListItem>());
		}
		
		return pageItems[pageIndex];
	}
	
	private void AddPageItem(int pageIndex, TListItem item) {
		List<TListItem> itemList = GetPageItemList(pageIndex);
		itemList.Add(item);
	}
	
	private void RemovePageItems(int pageIndex) {
		if (pageItems.ContainsKey(pageIndex)) {
			view.ClearPageListItems(pageItems[pageIndex]);
			pageItems.Remove(pageIndex);
		}
	}
	
	public void OnUserEntryClicked() {
		// When the user's page is outside the window, the list is rebuilt from that page and the
		// jump waits for its response. Otherwise the jump happens immediately.
		if (userPageIndex < topPageIndex || userPageIndex > bottomPageIndex) {
			LoadInitialPage(userPageIndex);
			absoluteIndexToJumpTo = userIndex;
		} else {
			absoluteIndexToJumpTo = userIndex;
			JumpToIndex();
		}
	}
	
	protected abstract void InitialiseEntry(TEntry leaderboardEntry);
	
	public void OnBackButtonClicked() {
		EventManager.DispatchEvent(this, "GuildViewEvent.CHANGE_LEADERBOARD", new Dictionary<string, object> { { "leaderboardId", "leaderboard_menu" } });
	}
}
