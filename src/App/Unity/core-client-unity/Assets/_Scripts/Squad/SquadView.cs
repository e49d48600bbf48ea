/*
 * Drives the squad-building screen: up to five squad slots along the top panel, a virtualised,
 * sortable grid of all owned outlaw cards below it, and a bottom panel that slides between
 * collapsed and expanded. Squad cards and grid cards live in two separate dictionaries keyed by
 * user-outlaw id, and every add or remove keeps the dictionary in step with the scene. A
 * controller calls these methods, and the view reports panel changes back through EventManager.
 * Disable and Enable lock and unlock the whole screen, including the hardware back key checked in
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class SquadView : MonoBehaviour {
	/// <summary>
	/// Scale for the leader slot and for every grid card. Start multiplies the grid cell size by
	/// the same factor, so the scaled cards still fit their cells.
	/// </summary>
	private const float OUTLAW_SCALE = 1.3f;
	/// <summary>
	/// Collapsed and expanded anchored Y targets for the bottom and background panels. The two
	/// panels always tween together to a matching pair of values.
	/// </summary>
	private const float COLLAPSED_BOTTOM_PANEL_POSITION_Y = 670f;
	private const float EXPANDED_BOTTOM_PANEL_POSITION_Y = 245f;
	private const float COLLAPSED_BACKGROUND_PANEL_POSITION_Y = -200f;
	private const float EXPANDED_BACKGROUND_PANEL_POSITION_Y = 45f;
	private const float PANEL_ANIMATION_DURATION = 0.5f;

	public Text textHeader;
	public Text textClear;
	public Text textSwitch;
	public RectTransform topPanelTransform;
	public RectTransform bottomPanelTransform;
	public RectTransform backgroundPanelTransform;
	public RectTransform outlawCardPanelTransform;
	public Transform outlawCardContainer;
	public Button backButton;
	public Button clearButton;
	public Button sortButton;
	public Button switchPanelButton;
	public Button buySlotButton;
	public SquadSlotHighlightView[] slotHighlightViews;
	public Text[] textSpaceCost;
	public Text textTotalSpaceCost;
	public Text textTotalAttack;
	public Text textTotalDefense;
	public Text textTotalHP;
	public Text textTotalRecovery;
	public Text textLeaderAbility;
	public ScrollRect scrollRect;
	public VirtualisedGridScrollRect virtualisedScrollRect;
	public SquadCostWarningPopUpView squadCostWarningPopUpView;

	/// <summary>
	/// Slot layout indexed by squad position: slot 0 is the centred leader, slots 1–2 sit at ±105
	/// and slots 3–4 at ±195. All three arrays must stay the same length as textSpaceCost and
	/// slotHighlightViews.
	/// </summary>
	private static readonly float[] SQUAD_OUTLAW_POSITION_X = {0, -105, 105, -195, 195};
	private static readonly float[] SQUAD_OUTLAW_POSITION_Y = {-75, -80, -80, -80, -80};
	private static readonly float[] SQUAD_OUTLAW_SCALES = {OUTLAW_SCALE, 1, 1, 1, 1};

	/// <summary>
	/// Cards shown in the squad slots, keyed by user-outlaw id. These are separate objects from the
	/// grid cards in outlawCardViews, even when both show the same outlaw.
	/// </summary>
	private Dictionary<string, OutlawCardView> squadOutlawCardViews = new Dictionary<string, OutlawCardView>();
	private Dictionary<string, OutlawCardView> outlawCardViews = new Dictionary<string, OutlawCardView>();
	/// <summary>
	/// Placeholder cards kept so SortOutlaws can re-append them after the sorted outlaw cards.
	/// </summary>
	private List<VirtualisedListItem> emptyCardViews = new List<VirtualisedListItem>();

	public bool IsPanelExpanded { get; private set; }

	private void Start() {
		IsPanelExpanded = false;
		textHeader.text = LocalisationManager.Get("squad_header");
		textClear.text = LocalisationManager.Get("clear_button_label");
		textSwitch.text = LocalisationManager.Get("panel_open");
		squadCostWarningPopUpView.Hide();

		// Runs once, so the cell size is scaled a single time. For example, a 100×140 cell becomes
		// 130×182.
		outlawCardContainer.GetComponent<GridLayoutGroup>().cellSize *= OUTLAW_SCALE;
	}

	public void ShowHightlightSlot(int index) {
		slotHighlightViews[index].Show();
	}
	
	public void HideHightlightSlot(int index) {
		slotHighlightViews[index].Hide();
	}

	/// <summary>
	/// The id must not already be in the squad, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	public void AddSquadOutlawCardView(int index, UserOutlaw userOutlaw) {
		OutlawCardView outlawCardView = ViewUtils.InstantiateSharedOutlawCard(userOutlaw, topPanelTransform);
		squadOutlawCardViews.Add(userOutlaw.Id, outlawCardView);

		PlaceSquadOutlawCardView(index, outlawCardView);
	}

	public OutlawCardView GetSquadOutlawCardView(string userOutlawId) {
		if (squadOutlawCardViews.ContainsKey(userOutlawId)) {
			return squadOutlawCardViews[userOutlawId];
		}
		return null;
	}

	public void RemoveSquadOutlawCardView(string userOutlawId) {
		// The id must be present, because the indexer throws otherwise. RemoveOutlawCardView, by
		// contrast, ignores unknown ids.
		OutlawCardView outlawCardView = squadOutlawCardViews[userOutlawId];
		Destroy(outlawCardView.gameObject);
		squadOutlawCardViews.Remove(userOutlawId);
	}

	/// <summary>
	/// Index must be 0–4. For example, index 3 gives position (-195, -80) at scale 1, and index 0
	/// gives (0, -75) at scale 1.3. The card's CustomData must be a UserOutlaw, or the cost lookup
	/// fails.
	/// </summary>
	public void PlaceSquadOutlawCardView(int index, OutlawCardView outlawCardView) {
		outlawCardView.rectTransform.anchoredPosition = new Vector3(SQUAD_OUTLAW_POSITION_X[index], SQUAD_OUTLAW_POSITION_Y[index], 0f);
		outlawCardView.rectTransform.localScale = new Vector3(SQUAD_OUTLAW_SCALES[index], SQUAD_OUTLAW_SCALES[index], 1f);

		textSpaceCost[index].text = (outlawCardView.CustomData as UserOutlaw).Outlaw.spaceCost.ToString();
	}

	/// <summary>
	/// Destroys every squad card and blanks all slot cost texts, leaving the slots empty without
	/// touching the grid.
	/// </summary>
	public void ClearSquad() {
		foreach (OutlawCardView outlawCardView in squadOutlawCardViews.Values) {
			Destroy(outlawCardView.gameObject);
		}
		squadOutlawCardViews.Clear();

		for (int i = 0; i < textSpaceCost.Length; i++) {
			textSpaceCost[i].text = string.Empty;
		}
	}

	public void AddOutlawCardView(UserOutlaw userOutlaw, bool isNew) {
		SMOutlaw outlaw = userOutlaw.Outlaw;
		SMElement element = outlaw._element;
		// The object name embeds the user-outlaw id, and ShowPointerOnTopFreeOutlawCard relies on
		// that name to find the card by path.
		GameObject gameObject = GameObjectUtils.InstantiatePrefab("Shared/SharedOutlawCard", string.Format("SharedOutlawCard_{0}", userOutlaw.Id));

		OutlawCardView outlawCardView = gameObject.GetComponent<OutlawCardView>();
		outlawCardView.Init(outlaw._image.Id,
		                    element._minicardBackgroundImage.Id,
		                    element._minicardForegroundImage.Id,
		                    outlaw.portraitZoom,
		                    outlaw.portraitReg);
		outlawCardView.SetTextLevel(userOutlaw.Level);
		outlawCardView.SetCustomData(userOutlaw);
		outlawCardView.GetComponent<RectTransform>().localScale = new Vector3(OUTLAW_SCALE, OUTLAW_SCALE, 1f);

		// Each card is registered with the virtualised scroll rect before it is parented into the
		// grid container.
		VirtualisedListItem newVirtualisedListItem = outlawCardView.gameObject.AddComponent<VirtualisedListItem>();
		newVirtualisedListItem.HideAllChildren();
		virtualisedScrollRect.AddItem(newVirtualisedListItem);

		// Passing false keeps the local scale of 1.3 set above instead of recomputing it against
		// the new parent.
		outlawCardView.transform.SetParent(outlawCardContainer, false);
		// Throws if the same user outlaw is added twice.
		outlawCardViews.Add(userOutlaw.Id, outlawCardView);

		// Keeps the buy-slot button as the last child, so it always ends the grid after any newly
		// added card.
		buySlotButton.transform.SetAsLastSibling();
	}

	public void AddEmptyOutlawCardView() {
		GameObject gameObject = GameObjectUtils.InstantiatePrefab("Shared/SharedEmptyOutlawCard", string.Format("SharedEmptyOutlawCard"));
		gameObject.GetComponent<RectTransform>().localScale = new Vector3(OUTLAW_SCALE, OUTLAW_SCALE, 1f);

		VirtualisedListItem newVirtualisedListItem = gameObject.gameObject.AddComponent<VirtualisedListItem>();
		newVirtualisedListItem.HideAllChildren();
		virtualisedScrollRect.AddItem(newVirtualisedListItem);
		emptyCardViews.Add(newVirtualisedListItem);

		gameObject.transform.SetParent(outlawCardContainer, false);

		buySlotButton.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Rebuilds the virtualised list order: all items are disabled, then the outlaw cards are
	/// re-added in the order chosen by the current sorting option, and then the empty cards. Empty
	/// slots therefore always follow the outlaws, and the buy-slot button stays last.
	/// </summary>
	public void SortOutlaws() {
		virtualisedScrollRect.DisableAllItems();

		List<OutlawCardView> outlawCardViewsToSort = outlawCardViews.Values.ToList();
		OutlawCardSorter.Sort(outlawCardViewsToSort, OutlawOptionsManager.CurrentSortingOption);
		virtualisedScrollRect.AddItems<OutlawCardView>(outlawCardViewsToSort);
		virtualisedScrollRect.AddItems<VirtualisedListItem>(emptyCardViews);
		buySlotButton.transform.SetAsLastSibling();

		virtualisedScrollRect.UpdateItems();
	}

	public OutlawCardView GetOutlawCardView(string userOutlawId) {
		if (outlawCardViews.ContainsKey(userOutlawId)) {
			return outlawCardViews[userOutlawId];
		}
		return null;
	}

	public void RemoveOutlawCardView(string id) {
		if (outlawCardViews.ContainsKey(id)) {
			OutlawCardView outlawCardView = outlawCardViews[id];
			outlawCardViews.Remove(id);
			Destroy(outlawCardView.gameObject);
		}
	}

	/// <summary>
	/// IsPanelExpanded changes at once, not when the tween ends, so SwitchPanel called
	/// mid-animation heads back to the other state. Collapsing bounces on arrival while expanding
	/// eases out, and both panels tween for 0.5 s.
	/// </summary>
	public void CollapsePanel() {
		IsPanelExpanded = false;

		GoTween tween = Go.to(bottomPanelTransform, PANEL_ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, COLLAPSED_BOTTOM_PANEL_POSITION_Y)));
		tween.easeType = GoEaseType.BounceOut;

		GoTween outlawTween = Go.to(backgroundPanelTransform, PANEL_ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, COLLAPSED_BACKGROUND_PANEL_POSITION_Y)));
		outlawTween.easeType = GoEaseType.BounceOut;

		textSwitch.text = LocalisationManager.Get("panel_open");
		EventManager.DispatchEvent(this, "SquadViewEvent.PANEL_COLLAPSED");
	}

	public void ExpandPanel() {
		IsPanelExpanded = true;

		GoTween tween = Go.to(bottomPanelTransform, PANEL_ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, EXPANDED_BOTTOM_PANEL_POSITION_Y)));
		tween.easeType = GoEaseType.QuadOut;

		GoTween outlawTween = Go.to(backgroundPanelTransform, PANEL_ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, EXPANDED_BACKGROUND_PANEL_POSITION_Y)));
		outlawTween.easeType = GoEaseType.QuadOut;

		textSwitch.text = LocalisationManager.Get("panel_close");
		EventManager.DispatchEvent(this, "SquadViewEvent.PANEL_EXPANDED");
	}

	public void SwitchPanel() {
		if (IsPanelExpanded) {
			CollapsePanel();
		} else {
			ExpandPanel();
		}
	}

    public void SetTextSpaceCost(int index, string spaceCostText)
    {
        textSpaceCost[index].text = spaceCostText;
    }

    public void DisableBackButon()
	{
		ViewUtils.SetButtonInteractable(backButton, false);
	}

	public void EnableBackButton()
	{
		ViewUtils.SetButtonInteractable(backButton, true);
	}

	public void DisableClearButton()
	{
		ViewUtils.SetButtonInteractable(clearButton, false);
	}

	public void EnableClearButton()
	{
		ViewUtils.SetButtonInteractable(clearButton, true);
	}

	public void DisableSortButton()
	{
		ViewUtils.SetButtonInteractable(sortButton, false);
	}

	public void EnableSortButton()
	{
		ViewUtils.SetButtonInteractable(sortButton, true);
	}

	public void DisableSwitchPanelButton()
	{
		ViewUtils.SetButtonInteractable(switchPanelButton, false);
	}
	
	public void EnableSwitchPanelButton()
	{
		ViewUtils.SetButtonInteractable(switchPanelButton, true);
	}

	public void DisableBuySlotButton() {
		ViewUtils.SetButtonInteractable(buySlotButton, false);
	}

	public void EnableBuySlotButton() {
		ViewUtils.SetButtonInteractable(buySlotButton, true);
	}

	public void UpdateSquadData(string totalSpaceCostText, string totalAttackText, string totalDefenseText, string totalHPText, string totalRecoveryText, string leaderAbilityText) {
		textTotalSpaceCost.text = totalSpaceCostText;
		textTotalAttack.text = totalAttackText;
		textTotalDefense.text = totalDefenseText;
		textTotalHP.text = totalHPText;
		textTotalRecovery.text = totalRecoveryText;
		textLeaderAbility.text = leaderAbilityText;
	}

	/// <summary>
	/// Locks the whole screen: vertical scrolling, all five buttons, every card and every slot
	/// highlight. Because Update checks backButton.interactable, the hardware back key is blocked
	/// too.
	/// </summary>
	public void Disable() {
		scrollRect.vertical = false;

		DisableBackButon();
		DisableClearButton();
		DisableSortButton();
		DisableSwitchPanelButton();
		DisableBuySlotButton();

		foreach (OutlawCardView squadOutlawCardView in squadOutlawCardViews.Values) {
			squadOutlawCardView.Disable();
		}

		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			outlawCardView.Disable();
		}

		foreach (SquadSlotHighlightView squadSlotHighlightView in slotHighlightViews) {
			squadSlotHighlightView.Disable();
		}
	}
	
	/// <summary>
	/// Re-enables scrolling, slot highlights and all cards, but among the buttons only the sort
	/// button. The back, clear, switch and buy-slot buttons stay as they were.
	/// </summary>
	public void Enable() {
		scrollRect.vertical = true;

		EnableSortButton();

		foreach (SquadSlotHighlightView squadSlotHighlightView in slotHighlightViews) {
			squadSlotHighlightView.Enable();
		}

		foreach (OutlawCardView squadOutlawCardView in squadOutlawCardViews.Values) {
			squadOutlawCardView.Enable();
		}

		foreach (OutlawCardView outlawCardView in outlawCardViews.Values) {
			outlawCardView.Enable();
		}
	}
	
	/// <summary>
	/// Walks the grid in child order and skips children without an OutlawCardView, such as empty
	/// cards and the buy-slot button. The first card whose outlaw is not in the squad is enabled
	/// and gets the pointer. If none qualifies, nothing is shown.
	/// </summary>
	public void ShowPointerOnTopFreeOutlawCard() {
		User user = AppModel.Instance._User;
		for (int i = 0; i < outlawCardContainer.childCount; ++i) {
			GameObject outlawCardGameObject = outlawCardContainer.GetChild(i).gameObject;	
			OutlawCardView outlawCardView = outlawCardGameObject.GetComponent<OutlawCardView>();
			
			if (outlawCardView != null) {
				UserOutlaw userOutlaw = outlawCardView.CustomData as UserOutlaw;
				if (!user.IsUserOutlawSquad(userOutlaw)) {
					outlawCardView.Enable();
					// The hierarchy path must match the scene layout and the name set in
					// AddOutlawCardView.
					ViewUtils.ShowPointerWithName(string.Format("Root/MiddleCanvas/OutlawCards/OutlawCardContainer/SharedOutlawCard_{0}", userOutlaw.Id), true, 0f, 0f, 20f, -20f);
					return;
				}
			}
		}
	}

	private void Update() {
		// Android back button pressed
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// The back action is forwarded only when the on-screen back button is usable and the
			// user bar is not disabled, so a disabled screen ignores the key.
			if (backButton.interactable && !UserBarView.Instance.Disabled) {
				NativeOSUtils.TryDispatchDeviceBackButtonClick();
			}
		}
	}

	/// <summary>
	/// Greys out grid cards that no longer fit. A card is disabled only when its cost is strictly
	/// greater than the space left. For example, with 5 space left, a cost-5 card stays enabled and
	/// a cost-6 card is disabled.
	/// </summary>
	public void UpdateCards(int availableSpaceCost)
    {
        foreach (var item in outlawCardViews)
        {
            UserOutlaw userOutlaw = item.Value.CustomData as UserOutlaw;

            if (userOutlaw.Outlaw.spaceCost > availableSpaceCost)
            {
                item.Value.ShowDisabled();
            }
            else {

                item.Value.ShowEnabled();
            }
        }
    }

    public void ShowCostWarningPopUp(int newSquadCost, int maxOutlawSpaceCost) {
		squadCostWarningPopUpView.Show(newSquadCost, maxOutlawSpaceCost);
	}
}
