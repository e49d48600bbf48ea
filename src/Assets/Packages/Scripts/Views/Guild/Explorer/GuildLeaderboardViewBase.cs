/*
 * A generic scrolling leaderboard list, specialised by subclasses through CreateListItem and
 * GetPrefabForPosition. Entries are added at the bottom or the top of listItemContainer. The first
 * item added fixes ListItemHeight, which JumpToIndex and OnScrollRectChanged then multiply by the
 * child count to estimate the content size. A loading placeholder can be inserted at either end
 * and is removed along with a page of items. Cleared items marked Reusable go back to a lazily
 * built ComponentPool, whose factory reparents them under the container; other items are
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class GuildLeaderboardViewBase<TEntry, TListItem> : MonoBehaviour
    where TEntry : ILeaderboardEntry
    where TListItem : GuildLeaderboardListItem<TEntry>
{
    [SerializeField]
    protected ScrollRect scroll;
    [SerializeField]
    protected Transform listItemContainer;
    [SerializeField]
    protected GameObject listItemPrefab;
    [SerializeField]
    protected GameObject userListItemPrefab;
    [SerializeField]
    protected GameObject loadingListItemPrefab;
    [SerializeField]
    protected GameObject userDataContainer;
    /// <summary>
    /// This is how far the container must be pulled past either end before OnScrollRectChanged
    /// raises OnScrollPastBounds.
    /// </summary>
    [SerializeField]
    protected float scrollRectLoadDistance = 80;

    protected GameObject loadingListItem;

    private RectTransform _listItemContainerRectTransform;
    private ComponentPool<TListItem> _listItemPool;

    public Action<bool> OnScrollPastBounds { get; set; }
    /// <summary>
    /// This is measured from the first item added and stays zero until then.
    /// </summary>
    public float ListItemHeight { get; private set; }
    public float LoadingListItemHeight { get; private set; }

    public float ScrollMaskHeight
    {
        get
        {
            return scroll.GetComponent<RectTransform>().sizeDelta.y;
        }
    }

    public int ListItemContainerChildCount
    {
        get
        {
            return listItemContainer.childCount;
        }
    }

    public float ListItemContainerTop
    {
        get
        {
            return ListItemContainerRectTransform.anchoredPosition.y;
        }
    }

    public RectTransform ListItemContainerRectTransform
    {
        get
        {
            // The RectTransform is fetched on first access and cached.
            return _listItemContainerRectTransform ?? (_listItemContainerRectTransform = listItemContainer.GetComponent<RectTransform>());
        }
    }

    public ComponentPool<TListItem> ListItemPool
    {
        get
        {
            // The pool is built on first access, with a factory bound to this container and
            // listItemPrefab.
            return _listItemPool ?? (_listItemPool = new ComponentPool<TListItem>(new ListItemFactory(listItemContainer, listItemPrefab)));
        }
    }

    public void HideUserEntry()
    {
        userDataContainer.SetActive(false);
    }

    public void ShowUserEntry()
    {
        userDataContainer.SetActive(true);
    }

    public TListItem AddBottomListItem(TEntry leaderboardEntry)
    {
        TListItem item = CreateListItem(leaderboardEntry);
        item.Init(leaderboardEntry);
        // Odd positions get the alternative style, so position 3 is alternative and position 4 is
        // not.
        item.IsAlternative = (leaderboardEntry.Position % 2 != 0);

        // Only the first item ever measured sets the height; later calls keep the cached value.
        SetListItemHeight(item);

        return item;
    }

    public TListItem AddTopListItem(TEntry leaderboardEntry)
    {
        TListItem item = AddBottomListItem(leaderboardEntry);
        // The item is built through the bottom path and then moved to sibling index 0.
        item.transform.SetSiblingIndex(0);

        return item;
    }

    public void AddLoadingListItem(bool isAtTop)
    {
        // The loading row is instantiated directly rather than taken from the pool, and only one
        // reference to it is kept.
        loadingListItem = (GameObject)Instantiate(loadingListItemPrefab);
        loadingListItem.transform.SetParent(listItemContainer, false);
        loadingListItem.gameObject.SetActive(true);
        loadingListItem.transform.localScale = Vector3.one;

        if (isAtTop)
        {
            loadingListItem.transform.SetSiblingIndex(0);
        }

        SetLoadingListItemHeight();
    }

    public void SetUnrestrictedScroll()
    {
        scroll.movementType = ScrollRect.MovementType.Unrestricted;
    }

    public void SetElasticScroll()
    {
        scroll.movementType = ScrollRect.MovementType.Elastic;
    }

    public void StopScrolling()
    {
        scroll.StopMovement();
    }

    public void SetScrollAnchoredPosition(float position)
    {
        Vector2 anchoredPosition = ListItemContainerRectTransform.anchoredPosition;
        anchoredPosition.y = position;
        ListItemContainerRectTransform.anchoredPosition = anchoredPosition;
    }

    public void JumpToIndex(int indexRelativeToStart)
    {
        StopScrolling();

        // This centres the item in the mask. With an item height of 100, a mask height of 500 and
        // index 10, the position is 1000 - 250 + 50 = 800.
        float position = (indexRelativeToStart * ListItemHeight) - (ScrollMaskHeight * 0.5f) + (ListItemHeight * 0.5f);
        float totalSize = ListItemContainerChildCount * ListItemHeight;

        if (position < 0)
        {
            position = 0;
        }

        // This clamps the position so the view stops at the last item. With 12 children of height
        // 100, totalSize is 1200, and 800 - 1200 = -400 is above -500, so the position becomes
        // 700.
        if (position - totalSize > -ScrollMaskHeight)
        {
            position = -ScrollMaskHeight + totalSize;
        }

        SetScrollAnchoredPosition(position);
    }

    public void ClearLoadingListItem()
    {
        if (loadingListItem == null)
        {
            return;
        }

        Destroy(loadingListItem.gameObject);
        loadingListItem = null;
    }

    public void ClearPageListItems(List<TListItem> items)
    {
        foreach (TListItem item in items)
        {
            // Reusable items go back to the pool and the rest are destroyed.
            if (item.Reusable)
            {
                ListItemPool.Return(item);
            }
            else
            {
                ClearItem(item);
            }
        }

        // Clearing a page also drops any loading placeholder.
        ClearLoadingListItem();
    }

    public virtual void Reset()
    {
        SetScrollAnchoredPosition(0);
    }

    #region rendering

    protected virtual TListItem InstantiateUserListItem(int position)
    {
        GameObject go = (GameObject)Instantiate(GetPrefabForPosition(position));
        go.transform.SetParent(listItemContainer, false);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;
        return go.GetComponent<TListItem>();
    }

    #endregion

    #region private methods

    protected void SetLoadingListItemHeight()
    {
        // A near-zero value means the height has not been measured yet, so only the first loading
        // item's LayoutElement is read.
        if (Math.Abs(LoadingListItemHeight) < 0.0001f)
        {
            LoadingListItemHeight = loadingListItem.GetComponent<LayoutElement>().preferredHeight;
        }
    }

    protected void SetListItemHeight(TListItem item)
    {
        if (Math.Abs(ListItemHeight) < 0.0001f)
        {
            VerticalLayoutGroup verticalLayoutGroup = listItemContainer.GetComponent<VerticalLayoutGroup>();
            ListItemHeight = item.GetComponent<LayoutElement>().preferredHeight + verticalLayoutGroup.spacing;
        }
    }

    private void ClearItem(TListItem item)
    {
        Destroy(item.gameObject);
    }

    #endregion

    #region scroll events

    public void OnScrollRectChanged()
    {
        // Every child counts, including a loading placeholder, and each is assumed to be
        // ListItemHeight tall.
        float totalSize = ListItemContainerChildCount * ListItemHeight;
        float position = ListItemContainerRectTransform.anchoredPosition.y;

        float positionTop = -ScrollMaskHeight;
        float positionBottom = position - totalSize;
        float overScrollBy = positionTop - positionBottom;

        // An anchored y below minus the load distance means the list is pulled down past its top,
        // which is reported as true.
        if (ListItemContainerRectTransform.anchoredPosition.y < -scrollRectLoadDistance)
        {
            if (OnScrollPastBounds != null)
            {
                OnScrollPastBounds(true);
            }
        }
        else if (overScrollBy < -scrollRectLoadDistance)
        {
            // Here overScrollBy = -mask - (y - totalSize). With a mask of 500, totalSize of 1200
            // and y of 800, that is -500 + 400 = -100, which is below -80, so the bottom is
            // reported as false.
            if (OnScrollPastBounds != null)
            {
                OnScrollPastBounds(false);
            }
        }
    }

    #endregion

    protected abstract TListItem CreateListItem(TEntry leaderboardEntry);
    protected abstract GameObject GetPrefabForPosition(int position);

    #region pool management

    /// <summary>
    /// The pool factory creates items from listItemPrefab. Get reattaches each handed-out item
    /// under the container, activates it and resets its scale.
    /// </summary>
    private class ListItemFactory : ComponentFactory<TListItem>
    {
        private Transform container;

        public ListItemFactory(string prefabPath) : base(prefabPath)
        {
        }

        public ListItemFactory(Transform container, GameObject prefab) : base(prefab)
        {
            this.container = container;
        }

        public override void Get(TListItem item)
        {
            item.transform.SetParent(container, false);
            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.one;
        }
    }

    #endregion
}
