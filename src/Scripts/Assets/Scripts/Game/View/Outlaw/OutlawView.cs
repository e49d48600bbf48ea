/*
 * Manages the outlaw collection screen: a scrollable, virtualised grid of outlaw cards, empty slot
 * cards and a trailing buy-slot button, plus a top bar that slides to reveal the forge panel.
 * Cards are created per user outlaw, keyed by outlaw id in a dictionary, and registered with the
 * virtualised scroll rect. Their enabled state is then switched in groups depending on squad
 * membership and flip side. Show/HideForgePanel share one tween flow field so only one slide runs
 * at a time, and both dispatch panel events when done. Named DLS actions are registered in Start
 * and removed in OnDestroy so external scripts can drive parts of this view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pellabex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OutlawView : MonoBehaviour {
	// Setting
	private const float TopBarUpperPosition = 210;
	private const float TopBarLowerPosition = 115;
	private const float ScrollRectUpperPosition = 180;
	private const float ScrollRectLowerPosition = -13;

	private const string SelectOutlawsLocKey = "forge_select_outlaws";
	private const string PowerUpLocKey = "outlaw_button_label";

	public Button backButton;
	public Text textSlot;
	public ScrollRect outlawCardContainerScrollRect;
	public VirtualisedGridScrollRect virtualisedScrollRect;
	public Transform outlawCardContainer;
	public Button buySlotButton;
	public AnimationSetting animationSetting;
	public ForgePanelView forgePanelView;
	public RectTransform topBarRectTransform;
	public Text topBarLabelText;
	/// <summary>
	/// Holds the running top bar slide; it is destroyed and cleared in its completion handler and
	/// replaced whenever a new slide starts.
	/// </summary>
	private GoTweenFlow topBarTween;
	private const string OutlawCardFormat = "OutlawCard_{0}";

	/// <summary>
	/// Keyed by UserOutlaw.Id; Dictionary.Add throws on a duplicate key, so each outlaw may be
	/// added once until removed.
	/// </summary>
	private Dictionary<string, OutlawCardView> outlawCardViews = new Dictionary<string, OutlawCardView>();
	/// <summary>
	/// Empty slot cards are kept apart so SortOutlaws can place them after all real cards.
	/// </summary>
	private List<VirtualisedListItem> emptyCardViews = new List<VirtualisedListItem>();

	// Use this for initialization
	void Awake () {
		topBarRectTransform.anchoredPosition = new Vector2(0, TopBarUpperPosition);
		// Only the vertical size is set here; the horizontal size delta is zero in every layout.
		topBarRectTransform.sizeDelta = new Vector2(0, ScrollRectUpperPosition);
	}

	// Use this for initialization
	void Start () {
		// The grid cell size is enlarged by the same 1.3 factor that ScaleCard applies to each
		// card, so scaled cards do not overlap.
		outlawCardContainer.GetComponent<GridLayoutGroup>().cellSize *= 1.3f;
		// Also animates the top bar towards its upper position over 0.5 s and dispatches
		// PANEL_COLLAPSED once that finishes.
		HideForgePanel();
		RegisterDLSAliases();
		SetTopBarLabel(PowerUpLocKey);
	}

	private void OnDestroy() {
		UnregisterDLSAliases();	
	}

	private void SetTopBarLabel(string locKey) {
        topBarLabelText.SetLocText(locKey, Pellabex.Utils.StringCase.Title);
	}

	#region DLS hooks
	private void UnregisterDLSAliases() {
		// Each name here matches one registered in RegisterDLSAliases; a name left registered
		// would still point at this destroyed view.
		DLSManager.Unregister("OutlawView:DisableOutlawContainerScroll");
		DLSManager.Unregister("OutlawView:HideBackButton");
		DLSManager.Unregister("OutlawView:ShowPointerOnTopFreeOutlawCard");
		DLSManager.Unregister("OutlawView:EnableForgeButton");
	}

	private void RegisterDLSAliases() {
		DLSManager.RegisterAction("OutlawView:DisableOutlawContainerScroll", DisableOutlawContainerScroll);
		DLSManager.RegisterAction("OutlawView:HideBackButton", HideBackButton);
		DLSManager.RegisterAction("OutlawView:ShowPointerOnTopFreeOutlawCard", ShowPointerOnTopFreeOutlawCard);
		DLSManager.RegisterAction("OutlawView:EnableForgeButton", forgePanelView.EnableForgeButton);
	}
	#endregion

	#region OutlawView members
	public void SetTextSlot(string slotText) {
		textSlot.text = slotText;
	}

	public void AddOutlawCardView(
        UserOutlaw userOutlaw, bool isInSquad, bool isNew) {

        SMOutlaw outlaw = userOutlaw.Outlaw;
        SMElement element = outlaw._element;
        // The object name comes from GetOutlawCardName, which ShowPointerOnTopFreeOutlawCard later
        // uses to build the card's hierarchy path.
        GameObject outlawCard = GameObjectUtils.InstantiatePrefab("Shared/SharedOutlawCard", GetOutlawCardName(userOutlaw));
        OutlawCardView outlawCardView = outlawCard.GetComponent<OutlawCardView>();
        outlawCardView.Init(outlaw._image.Id, element._minicardBackgroundImage.Id, 
            element._minicardForegroundImage.Id, outlaw.portraitZoom, outlaw.portraitReg);
        outlawCardView.SetTextLevel(userOutlaw.Level);
        outlawCardView.SetCustomData(userOutlaw);
        ScaleCard(outlawCard);
        if (isInSquad) {
            outlawCardView.ShowInUseIcon(AppModel.Instance._User.IsUserOutlawSquadLeader(userOutlaw));
        }
        if (isNew) {
            outlawCardView.ShowNewIcon();
        }
        VirtualisedListItem vli = outlawCardView.gameObject.AddComponent<VirtualisedListItem>();
        // Children start hidden; the virtualised scroll rect decides when the item's content is
        // shown.
        vli.HideAllChildren();
        virtualisedScrollRect.AddItem(vli);
        outlawCardView.transform.SetParent(outlawCardContainer, false);
        outlawCardViews.Add(userOutlaw.Id, outlawCardView);
        // Keeps the buy-slot button after every card in the grid whenever a card is added.
        buySlotButton.transform.SetAsLastSibling();
        // A normalized vertical position of 0 moves the ScrollRect to the bottom, where the new
        // card appears.
        outlawCardContainerScrollRect.verticalNormalizedPosition = 0;
    }

    private string GetOutlawCardName(UserOutlaw outlaw) {
        return string.Format(OutlawCardFormat, outlaw.Id);
    }

	public void RemoveOutlawCardViewWithId(string id) {
		if (outlawCardViews.ContainsKey(id)) {

			OutlawCardView outlawCardView = outlawCardViews[id];
			virtualisedScrollRect.RemoveItem(outlawCardView.GetComponent<VirtualisedListItem>());
			outlawCardViews.Remove(id);
			Destroy(outlawCardView.gameObject);
		}
	}

	public void AddEmptyOutlawCardView() {
		GameObject emptyOulawCard = GameObjectUtils.InstantiatePrefab("Shared/SharedEmptyOutlawCard", "SharedEmptyOutlawCard");
		ScaleCard(emptyOulawCard);
		VirtualisedListItem li = emptyOulawCard.gameObject.AddComponent<VirtualisedListItem>();
		li.HideAllChildren();
		virtualisedScrollRect.AddItem(li);
		emptyCardViews.Add(li);
		emptyOulawCard.transform.SetParent(outlawCardContainer, false);
		buySlotButton.transform.SetAsLastSibling();
	}

    private void ScaleCard(GameObject card) {
        card.GetComponent<RectTransform>().localScale = new Vector3(1.3f, 1.3f, 1);
    }

	public void DisableOutlawContainerScroll() {
		outlawCardContainerScrollRect.enabled = false;
	}

	public void Disable() {
		// Disable locks the buy-slot button too, but Enable does not touch it; UpdateUI sets it
		// from StaticModelUtils.CanBuySlot.
		ViewUtils.SetButtonInteractable(backButton, false);
		ViewUtils.SetButtonInteractable(buySlotButton, false);
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			outlawCardView.Disable();
		}
	}

	public void Enable() {
		ViewUtils.SetButtonInteractable(backButton, true);
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			outlawCardView.Enable();
		}
	}

	public void PositionScrolling(OutlawCardView outlawCardView, Action onMoveComplete) {
		float scrollRectHeight = outlawCardContainerScrollRect.GetComponent<RectTransform>().rect.height;
		// Grid cards sit below the container origin, so negating the anchored y gives a positive
		// downward distance, compared with the container's current offset yPos.
		float cardPosY = -outlawCardView.rectTransform.anchoredPosition.y;
		float halfCardHeight = (outlawCardView.rectTransform.rect.height / 2);
		RectTransform outlawCardContainerTransform = outlawCardContainer.GetComponent<RectTransform>();
		Vector2 newAnchorPosition = outlawCardContainerTransform.anchoredPosition;
		float yPos = newAnchorPosition.y;

		// Scrolls forward when the card's lower edge passes the viewport bottom, e.g. height 800,
		// card at 900 with half height 100, yPos 0: 1000 - 0 > 800, so y grows by (900 - 800) +
		// 100 = 200.
		bool shouldScroll = (halfCardHeight + cardPosY) - yPos > scrollRectHeight;
		if (shouldScroll) {
			newAnchorPosition.y += ((cardPosY - yPos) - scrollRectHeight) + halfCardHeight;
		}

		// Scrolls back when the card's upper edge is above the viewport top, e.g. yPos 850 and
		// card at 900: 800 < 850, so y changes by 50 - 100 = -50.
		bool shouldRevScroll = (cardPosY - halfCardHeight) < yPos;
		if (shouldRevScroll) {
			newAnchorPosition.y += (cardPosY - yPos) - halfCardHeight;
		}

		// onMoveComplete runs either right away or when the tween ends, so callers always get
		// exactly one callback.
		if (shouldScroll || shouldRevScroll) {
			GoTween tween = outlawCardContainerTransform.anchoredPositionTo(animationSetting.duration, newAnchorPosition);
			tween.easeType = animationSetting.easeType;
			tween.setOnCompleteHandler((t) => {
				onMoveComplete();
				t.destroy();
			});
		} else {
			onMoveComplete();
		}
	}

	public void DisableScrolling() {
		outlawCardContainerScrollRect.enabled = false;
		// The layout group is turned off as well so cards keep their positions while scrolling is
		// locked.
		outlawCardContainer.GetComponent<GridLayoutGroup>().enabled = false;
	}

	public void EnableScrolling() {
		outlawCardContainerScrollRect.enabled = true;
		outlawCardContainer.GetComponent<GridLayoutGroup>().enabled = true;
	}

	public void UpdateUI() {
		User user = AppModel.Instance._User;

		// The slot text uses the user's outlaw count against total slots.
		SetTextSlot(LocalisationManager.Format("outlaw_slots", user.Outlaws.Count, user.Slots));
		ViewUtils.SetButtonInteractable(buySlotButton, StaticModelUtils.CanBuySlot());
	}

	private void HideBackButton() {
		backButton.gameObject.SetActive(false);
	}

    private void Update()
    {
        // Escape (the device back key) triggers the back action only when the back button could
        // also be pressed and the user bar is not disabled.
        if (Input.GetKeyDown(KeyCode.Escape) && backButton.interactable && !UserBarView.Instance.Disabled)
        {
            NativeOSUtils.TryDispatchDeviceBackButtonClick();
        }
    }
	#endregion

	#region Callbacks
	public void SortOutlaws() {
		// All items are cleared from the virtualised list and then re-added in final order: sorted
		// cards, then empty slots, then the buy-slot button.
		virtualisedScrollRect.DisableAllItems();
		List<OutlawCardView> outlawCardViewList = outlawCardViews.Values.ToList();
		OutlawCardSorter.Sort(outlawCardViewList, OutlawOptionsManager.CurrentSortingOption);
		virtualisedScrollRect.AddItems(outlawCardViewList);
		virtualisedScrollRect.AddItems(emptyCardViews);
		// Buy slot button goes last
		buySlotButton.transform.SetAsLastSibling();

		virtualisedScrollRect.UpdateItems();
	}

	public void ShowForgePanel() {
		// Any slide still running is destroyed first so the expand and collapse tweens never drive
		// the top bar together.
		if (topBarTween != null) {
			topBarTween.destroy();
		}
		topBarTween = new GoTweenFlow();

		GoTween transformTween = topBarRectTransform.anchoredPositionTo(0.5f, new Vector2(0f, TopBarLowerPosition), false);
		transformTween.easeType = GoEaseType.QuadInOut;
		GoTween rectTransformPosTween = topBarRectTransform.sizeDeltaTo(0.5f, new Vector2(0f, ScrollRectLowerPosition), false);
		rectTransformPosTween.easeType = GoEaseType.QuadInOut;
		// Both tweens are inserted at time 0, so the position and size change in parallel over the
		// same 0.5 s.
		topBarTween.insert(0.0f, transformTween);
		topBarTween.insert(0.0f, rectTransformPosTween);

		topBarTween.setOnCompleteHandler((t) => {
			SetTopBarLabel(SelectOutlawsLocKey);
			topBarTween.destroy();
			topBarTween = null;
			// The forge panel's Show runs only after the slide completes, locking its forge button
			// at that point.
			forgePanelView.Show();
			EventManager.DispatchEvent(this, "ForgeViewEvent.PANEL_EXPANDED");
		});
		topBarTween.play();
	}

	public void HideForgePanel() {
		if (topBarTween != null) {
			topBarTween.destroy();
		}
		topBarTween = new GoTweenFlow();

		GoTween transformTween = topBarRectTransform.anchoredPositionTo(0.5f, new Vector2(0, TopBarUpperPosition), false);
		transformTween.easeType = GoEaseType.QuadInOut;
		GoTween rectTransformPosTween = topBarRectTransform.sizeDeltaTo(0.5f, new Vector2(0.0f, ScrollRectUpperPosition), false);
		rectTransformPosTween.easeType = GoEaseType.QuadInOut;
		topBarTween.insert(0.0f, transformTween);
		topBarTween.insert(0.0f,rectTransformPosTween);

		topBarTween.setOnCompleteHandler((t) => {
			SetTopBarLabel(PowerUpLocKey);
			topBarTween.destroy();
			topBarTween = null;
			EventManager.DispatchEvent(this, "ForgeViewEvent.PANEL_COLLAPSED");
		});
		topBarTween.play();
	}

	public void DisableUnavailableForgeOutlawCards() {
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			// Cards whose outlaw is in the user's squad are disabled and greyed; all other cards
			// are left unchanged.
			if (AppModel.Instance._User.IsUserOutlawSquad(outlawCardView.CustomData as UserOutlaw)) {
				outlawCardView.Disable();
				outlawCardView.ShowDisabled();
			}
		}
	}

	public void EnableAllOutlawCards() {
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			outlawCardView.Enable();
			outlawCardView.ShowEnabled();
			// Besides re-enabling, this clears the extra text that the forge level display may
			// have set and calls Flip(true) on every card.
			outlawCardView.SetTextExtra1(string.Empty);
			outlawCardView.Flip(true);
		}
	}

	public void DisableOutlawCard(UserOutlaw userOutlaw) {
		OutlawCardView outlawCardView = GetOutlawCardView(userOutlaw);
		if (outlawCardView != null) {
			outlawCardView.Disable();
			outlawCardView.ShowDisabled();
		}
	}

	/// <summary>
	/// Linear search by outlaw id through each card's CustomData, which must be a UserOutlaw;
	/// returns null when no card matches.
	/// </summary>
	public OutlawCardView GetOutlawCardView(UserOutlaw userOutlaw) {
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			if (((UserOutlaw)outlawCardView.CustomData).Id == userOutlaw.Id) {
				return outlawCardView;
			}
		}
		return null;
	}

	public void RemoveOutlawCardView(UserOutlaw userOutlaw) {
		OutlawCardView outlawCardView = GetOutlawCardView(userOutlaw);
		if (outlawCardView != null) {
			virtualisedScrollRect.RemoveItem(outlawCardView.GetComponent<VirtualisedListItem>());
			Destroy(outlawCardView.gameObject);
			// Removal is keyed by userOutlaw.Id, the same key that AddOutlawCardView used.
			outlawCardViews.Remove(userOutlaw.Id);
		}
	}

	public void ShowForgeEffect(UserOutlaw userOutlaw) {
		OutlawCardView card = GetOutlawCardView(userOutlaw);
		if (card != null) {
			GameObject effect = GameObjectUtils.InstantiatePrefab("Outlaw/ForgeEffect", "ForgeEffect");
			// The effect is spawned at the card's world position; nothing here keeps a reference
			// to it.
			effect.transform.position = card.transform.position;
		}
	}

	public void DisableAvailableOutlawCards() {
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			// Only non-squad cards still showing their front side are affected;
			// Enable/DisableAvailableOutlawCards use the same filter.
			if (!AppModel.Instance._User.IsUserOutlawSquad(outlawCardView.CustomData as UserOutlaw)
				&& !outlawCardView.isFlippedToBackSide) {
				outlawCardView.Disable();
				outlawCardView.ShowDisabled();
			}
		}
	}
	
	public void EnableAvailableOutlawCards() {
		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			if (!AppModel.Instance._User.IsUserOutlawSquad(outlawCardView.CustomData as UserOutlaw)
				&& !outlawCardView.isFlippedToBackSide) {
				outlawCardView.Enable();
				outlawCardView.ShowEnabled();
			}
		}
	}

	public void UpdateOutlaw(UserOutlaw userOutlaw) {
		OutlawCardView outlawCardView = GetOutlawCardView(userOutlaw);
		// No null check: a card for this outlaw must already exist, or this throws.
		outlawCardView.SetTextLevel(userOutlaw.Level);
		outlawCardView.SetCustomData(userOutlaw);
	}

	public void ShowPointerOnTopFreeOutlawCard() {

		User user = AppModel.Instance._User;
		// Walks children in hierarchy order, which after SortOutlaws is the sorted display order;
		// children without an OutlawCardView are skipped.
		for (int i = 0; i < outlawCardContainer.childCount; i++) {

			GameObject child = outlawCardContainer.GetChild(i).gameObject;
			OutlawCardView item = child.GetComponent<OutlawCardView>();
			if (item != null) {
				UserOutlaw curent = item.CustomData as UserOutlaw;
				// The first non-squad card shown as enabled gets the pointer; vertical scrolling
				// is turned off so the pointed card stays in place.
				if (!user.IsUserOutlawSquad(curent) && item.IsShowEnabled) {
					outlawCardContainerScrollRect.vertical = false;
					item.Enable();
					string path = GetOutlawCardName(curent);
					// The pointer target is found by its full hierarchy path, which ends in the
					// name given to the card when it was created.
					ViewUtils.ShowPointerWithName(string.Format("Root/Canvas/VerticalGroup/OutlawCards/OutlawCardContainer/" + path), true, 0.0f, 0.0f, 20.0f, -20.0f);
					return;
				}
			}
		}
	}
	#endregion
}
