/*
 * Keeps a grid of outlaw cards for war targets, one card per drop-pool outlaw Id. Each card is
 * registered with a virtualised scroll rect as well as parented under the container. The methods
 * also disable or enable all cards or the scrolling together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WantedOutlawsView : MonoBehaviour
{
    public ScrollRect outlawCardContainerScrollRect;
    public VirtualisedGridScrollRect virtualisedScrollRect;

    public Transform outlawCardContainer;

    /// <summary>
    /// Keyed by SMDropPoolOutlaw Id. Removal looks the card up here so it can be taken out of the
    /// virtualised list as well.
    /// </summary>
    private Dictionary<string, OutlawCardView> outlawCardViews = new Dictionary<string, OutlawCardView>();

    public void AddOutlawCardView(SMDropPoolOutlaw dropPoolOutlaw, bool isCaptured)
    {
        // Removing any card with the same Id first lets callers add again to refresh a card
        // instead of throwing on the Dictionary.Add below.
        RemoveOutlawCardViewWithId(dropPoolOutlaw.Id);

        var outlaw = dropPoolOutlaw._outlaw;
        var element = outlaw._element;

        var outlawCardGO = GameObjectUtils.InstantiatePrefab("Shared/SharedOutlawCard", "SharedEmptyOutlawCard");
        var outlawCardView = outlawCardGO.GetComponent<OutlawCardView>();

        outlawCardView.Init(outlaw._image.Id, element._minicardBackgroundImage.Id, element._minicardForegroundImage.Id, outlaw.portraitZoom, outlaw.portraitReg);

		outlawCardView.SetCustomData(dropPoolOutlaw);

        if (isCaptured)
        {
            outlawCardView.ShowCapturedIcon();
        }

        var virtualisedListItem = outlawCardView.gameObject.AddComponent<VirtualisedListItem>();
        // Children start hidden. The card's contents are shown through the virtualised list.
        virtualisedListItem.HideAllChildren();
        virtualisedScrollRect.AddItem(virtualisedListItem);

        // worldPositionStays false lets the grid layout place the card rather than keeping its
        // prefab world position.
        outlawCardView.transform.SetParent(outlawCardContainer, false);
        outlawCardViews.Add(dropPoolOutlaw.Id, outlawCardView);

        // Scrolls the container to the bottom after each addition.
        outlawCardContainerScrollRect.verticalNormalizedPosition = 0f;
    }

    public void RemoveOutlawCardViewWithId(string id)
    {
        if (outlawCardViews.ContainsKey(id))
        {
            var outlawCardView = outlawCardViews[id];

            // The card leaves the virtualised list before its GameObject is destroyed.
            virtualisedScrollRect.RemoveItem(outlawCardView.GetComponent<VirtualisedListItem>());
            outlawCardViews.Remove(id);
            Destroy(outlawCardView.gameObject);
        }
    }

    public void DisableOutlawContainerScroll()
    {
        outlawCardContainerScrollRect.enabled = false;
    }

    public void Disable()
    {
        foreach (var outlawCardView in outlawCardViews.Values)
        {
            outlawCardView.Disable();
        }
    }

    public void Enable()
    {
        foreach (var outlawCardView in outlawCardViews.Values)
        {
            outlawCardView.Enable();
        }
    }

    public void DisableScrolling()
    {
        outlawCardContainerScrollRect.enabled = false;
        // Unlike DisableOutlawContainerScroll, this also turns off the GridLayoutGroup, so the
        // cards stop being re-laid out while it is off.
        outlawCardContainer.GetComponent<GridLayoutGroup>().enabled = false;
    }

    public void EnableScrolling()
    {
        outlawCardContainerScrollRect.enabled = true;
        outlawCardContainer.GetComponent<GridLayoutGroup>().enabled = true;
    }
}
