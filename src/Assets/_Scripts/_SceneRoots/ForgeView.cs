/*
 * Holds the widgets of the forge screen and the card objects it makes, while callers decide what
 * they show. List cards and spent cards are kept in two dictionaries keyed by UserOutlaw.Id, which
 * the Get, Remove and Clear calls use to find them again. The oil cost is kept only as the text
 * shown, and GetOilCost parses it back. The XP bar is animated with a GoKit tween chain whose end
 * raises OnLevelUpAnimationComplete and then dispatches an EventManager event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The view of the FORGE scene: the outlaw being built up with its XP bar and stats, the user's outlaws to spend,
/// the spent outlaws' slots, the oil cost, and the buttons that clear, forge, go back and switch between the panels.
/// </summary>
public class ForgeView : MonoBehaviour
{
	private const string FORGE_EFFECT_PREFAB_PATH = "Outlaw/ForgeEffect";
	private const float XP_FILL_DURATION = 3.5f;

	public OutlawCardView builtOutlawCardView;
	public Button switchPanelButton;

	[SerializeField]
	private GameObject switchPanelButtonGlow;
	[SerializeField]
	private Button clearButton;
	[SerializeField]
	private Button forgeButton;
	[SerializeField]
	private Button backButton;
	[SerializeField]
	private GameObject expandedPanel;
	[SerializeField]
	private Transform outlawCardContainer;
	[SerializeField]
	private Transform spentOutlawCardContainer;
	[SerializeField]
	private Image xpBarImage;
	[SerializeField]
	private Text textData0;
	[SerializeField]
	private Text textXPToNextLabel;
	[SerializeField]
	private Text textXPToNext;
	[SerializeField]
	private Text textXPToMaxLabel;
	[SerializeField]
	private Text textXPToMax;
	[SerializeField]
	private Text textMaxLevelLabel;
	[SerializeField]
	private Text textMaxLevel;
	[SerializeField]
	private Text textSkillLevelLabel;
	[SerializeField]
	private Text textSkillLevel;
	[SerializeField]
	private Text textOilCost;
	[SerializeField]
	private Text textXPIncrement;

	/// <summary>
	/// Both maps hold the card objects made here; removing an entry also destroys its card.
	/// </summary>
	private readonly Dictionary<string, OutlawCardView> outlawCardViews = new Dictionary<string, OutlawCardView>();
	private readonly Dictionary<string, OutlawCardView> spentOutlawCardViews = new Dictionary<string, OutlawCardView>();

	public event Action OnLevelUpAnimationComplete;

	////////////////////
	// TEXTS
	////////////////////

	public void SetTextData0(string text)
	{
		this.textData0.text = text;
	}

	public void SetXPToNext(string label, string value)
	{
		this.textXPToNextLabel.text = label;
		this.textXPToNext.text = value;
	}

	public void SetXPToMax(string label, string value)
	{
		this.textXPToMaxLabel.text = label;
		this.textXPToMax.text = value;
	}

	public void SetMaxLevel(string label, int level)
	{
		this.textMaxLevelLabel.text = label;
		this.textMaxLevel.text = level.ToString();
	}

	public void SetSkillLevel(string label, int level)
	{
		this.textSkillLevelLabel.text = label;
		this.textSkillLevel.text = level.ToString();
	}

	public void SetTextOilCost(string text)
	{
		this.textOilCost.text = text;
	}

	public void SetTextXPIncrement(string text)
	{
		this.textXPIncrement.text = text;
	}

	public int GetOilCost()
	{
		int cost;
		// The text is parsed as a plain integer, so an empty text or one with a thousands
		// separator such as "1,200" reads as 0.
		return int.TryParse(this.textOilCost.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out cost) ? cost : 0;
	}

	////////////////////
	// XP BAR
	////////////////////

	/// <summary>
	/// Fills the XP bar to the progress; animated, it fills once per level gained first, the built card counting up.
	/// </summary>
	public void SetXPFill(int levelUpCount, float progress, bool animate)
	{
		if (!animate)
		{
			this.xpBarImage.fillAmount = progress;
			return;
		}

		// The time is split evenly between the full fills and the last fill: two level-ups give
		// three fills of about 1.17 seconds each, none give one fill of 3.5 seconds.
		float eachDuration = XP_FILL_DURATION / (1f + levelUpCount);
		GoTweenChain chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;
		for (int i = 0; i < levelUpCount; i++)
		{
			// Each full fill's handler empties the bar and raises the card's level, so the next
			// tween starts from 0.
			chain.append(this.xpBarImage.fillTo(eachDuration, 1f).setOnCompleteHandler(this.OnLevelUpFillComplete));
		}
		chain.append(this.xpBarImage.fillTo(eachDuration, progress));
		// Set on the chain, so it runs once, after the last partial fill.
		chain.setOnCompleteHandler(this.OnXPFillComplete);
		chain.play();
	}

	private void OnLevelUpFillComplete(AbstractGoTween tween)
	{
		this.builtOutlawCardView.IncreaseTextLevel();
		this.xpBarImage.fillAmount = 0f;
	}

	private void OnXPFillComplete(AbstractGoTween tween)
	{
		// The event may have no subscribers, hence the null check.
		if (this.OnLevelUpAnimationComplete != null)
		{
			this.OnLevelUpAnimationComplete();
		}

		EventManager.DispatchEvent(this, "ForgeViewEvent.XP_FILL_ANIMATION_COMPLETE");
	}

	public void ShowForgeEffect()
	{
		GameObjectUtils.InstantiatePrefab(FORGE_EFFECT_PREFAB_PATH, "ForgeEffect", this.builtOutlawCardView.transform);
	}

	////////////////////
	// OUTLAW CARDS
	////////////////////

	public void AddOutlawCardView(UserOutlaw userOutlaw, bool inSquad)
	{
		OutlawCardView outlawCardView = ViewUtils.InstantiateSharedOutlawCard(userOutlaw, this.outlawCardContainer);
		if (inSquad)
		{
			// The icon takes its leader form when the user's squad has this outlaw as leader.
			outlawCardView.ShowInUseIcon(AppModel.Instance._User.IsUserOutlawSquadLeader(userOutlaw));
		}
		this.outlawCardViews[userOutlaw.Id] = outlawCardView;
	}

	public void RemoveOutlawCardView(string id)
	{
		OutlawCardView outlawCardView;
		if (this.outlawCardViews.TryGetValue(id, out outlawCardView))
		{
			this.outlawCardViews.Remove(id);
			Destroy(outlawCardView.gameObject);
		}
	}

	public OutlawCardView GetOutlawCardView(string id)
	{
		OutlawCardView outlawCardView;
		return this.outlawCardViews.TryGetValue(id, out outlawCardView) ? outlawCardView : null;
	}

	public void EnableOutlawCardViews()
	{
		foreach (OutlawCardView outlawCardView in this.outlawCardViews.Values)
		{
			outlawCardView.Enable();
		}
	}

	public void ShowPointerOnTopFreeOutlawCard()
	{
		User user = AppModel.Instance._User;
		// Children are walked in sibling order, which is their order on screen; the first enabled
		// card whose outlaw is not in the squad gets the pointer, and if none qualifies no pointer
		// is shown.
		for (int i = 0; i < this.outlawCardContainer.childCount; i++)
		{
			OutlawCardView outlawCardView = this.outlawCardContainer.GetChild(i).GetComponent<OutlawCardView>();
			UserOutlaw userOutlaw = outlawCardView != null ? outlawCardView.CustomData as UserOutlaw : null;
			if (userOutlaw != null && !user.IsUserOutlawSquad(userOutlaw) && outlawCardView.IsShowEnabled)
			{
				ViewUtils.ShowPointerWithName(outlawCardView.name, true);
				return;
			}
		}
	}

	////////////////////
	// SPENT OUTLAW CARDS
	////////////////////

	public void AddSpentOutlawCardView(int index, UserOutlaw userOutlaw)
	{
		OutlawCardView outlawCardView = ViewUtils.InstantiateSharedOutlawCard(userOutlaw, this.spentOutlawCardContainer);
		this.spentOutlawCardViews[userOutlaw.Id] = outlawCardView;
		// The sibling index is the slot, so index 0 is the first slot of the spent container.
		this.PlaceSpentOutlawCardView(index, outlawCardView);
	}

	public void RemoveSpentOutlawCardView(string id)
	{
		OutlawCardView outlawCardView;
		if (this.spentOutlawCardViews.TryGetValue(id, out outlawCardView))
		{
			this.spentOutlawCardViews.Remove(id);
			Destroy(outlawCardView.gameObject);
		}
	}

	public OutlawCardView GetSpentOutlawCardView(string id)
	{
		OutlawCardView outlawCardView;
		return this.spentOutlawCardViews.TryGetValue(id, out outlawCardView) ? outlawCardView : null;
	}

	/// <summary>
	/// Puts the spent card in its slot: the slots are the spent container's children, in order.
	/// </summary>
	public void PlaceSpentOutlawCardView(int index, OutlawCardView outlawCardView)
	{
		outlawCardView.transform.SetSiblingIndex(index);
	}

	public void Clear()
	{
		foreach (OutlawCardView outlawCardView in this.spentOutlawCardViews.Values)
		{
			Destroy(outlawCardView.gameObject);
		}
		// Only spent cards are removed; the list cards stay, and the oil cost text is reset to
		// "0", so GetOilCost then gives 0.
		this.spentOutlawCardViews.Clear();
		this.SetTextOilCost("0");
	}

	////////////////////
	// PANELS AND BUTTONS
	////////////////////

	public void SwitchPanel()
	{
		this.expandedPanel.SetActive(!this.expandedPanel.activeSelf);
	}

	public void CollapsePanel()
	{
		this.expandedPanel.SetActive(false);
	}

	public void EnableSwitchPanelButton()
	{
		this.switchPanelButton.interactable = true;
	}

	public void DisableSwitchPanelButton()
	{
		this.switchPanelButton.interactable = false;
	}

	public void GlowSwitchPanelButton()
	{
		this.switchPanelButtonGlow.SetActive(true);
	}

	public void DeGlowSwitchPanelButton()
	{
		this.switchPanelButtonGlow.SetActive(false);
	}

	public void EnableClearButton()
	{
		this.clearButton.interactable = true;
	}

	public void DisableClearButton()
	{
		this.clearButton.interactable = false;
	}

	public void EnableForgeButton()
	{
		this.forgeButton.interactable = true;
	}

	public void DisableForgeButton()
	{
		this.forgeButton.interactable = false;
	}

	public void EnableBackButton()
	{
		this.backButton.interactable = true;
	}

	public void Enable()
	{
		// The forge and switch panel buttons are not turned back on here; callers use their own
		// Enable methods, while Disable turns off all four buttons and every list card.
		this.clearButton.interactable = true;
		this.backButton.interactable = true;
		this.EnableOutlawCardViews();
	}

	public void Disable()
	{
		this.switchPanelButton.interactable = false;
		this.clearButton.interactable = false;
		this.forgeButton.interactable = false;
		this.backButton.interactable = false;
		foreach (OutlawCardView outlawCardView in this.outlawCardViews.Values)
		{
			outlawCardView.Disable();
		}
	}
}
