using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The outlaw info panel: the outlaw's card, name, rarity, level, stats, element and abilities; a "new" mark when
/// the outlaw was just obtained. Closing it destroys it and dispatches AppViewEvent.OUTLAW_INFO_PANEL_CLOSE.
/// </summary>
public class OutlawInfoPanel : OutlawInfoPanelBase
{
	public OutlawCardView outlawCardView;
	public Text nameText;
	public Text rarityText;
	public Text levelText;
	public Text attackText;
	public Text defenseText;
	public Text hpText;
	public Text recoveryText;
	public Text elementText;
	public Text activeAbilityText;
	public Text passiveAbilityText;
	public GameObject newOutlawIndicator;

	////////////////////
	// INIT METHODS
	////////////////////

	public void Init(UserOutlaw userOutlaw, bool firstTime)
	{
		this.InitOutlaw(userOutlaw, firstTime);
	}

	/// <summary>
	/// An outlaw the user does not own: shown at its base level.
	/// </summary>
	public override void InitOutlaw(SMOutlaw sMOutlaw, bool firstTime)
	{
		this.InitOutlaw(new UserOutlaw(string.Empty, sMOutlaw, 0, sMOutlaw.levelBase, 0), firstTime);
	}

	public override void InitOutlaw(UserOutlaw userOutlaw, bool firstTime)
	{
		this.firstTime = firstTime;

		SMOutlaw sMOutlaw = userOutlaw.Outlaw;
		SMElement element = sMOutlaw._element;
		Outlaw outlaw = new Outlaw(sMOutlaw, userOutlaw.Level, userOutlaw.AbilityLevel);

		this.outlawCardView.Init(sMOutlaw._image.Id, element._minicardBackgroundImage.Id, element._minicardForegroundImage.Id, sMOutlaw.portraitZoom, sMOutlaw.portraitReg);
		this.outlawCardView.SetTextLevel(userOutlaw.Level);
		this.outlawCardView.SetCustomData(userOutlaw);
		this.outlawCardView.Disable();

		this.nameText.text = LocalisationManager.Get(sMOutlaw._nameKey.Id);
		this.rarityText.text = OutlawInfoUtils.GetRarityLabel(sMOutlaw);
		this.levelText.text = LocalisationManager.Format("outlaw_card_level", userOutlaw.Level);
		this.attackText.text = outlaw.Attack.ToString();
		this.defenseText.text = outlaw.Defense.ToString();
		this.hpText.text = outlaw.HP.ToString();
		this.recoveryText.text = outlaw.Recovery.ToString();
		this.elementText.text = LocalisationManager.Get(element._nameKey.Id);
		this.activeAbilityText.text = sMOutlaw._activeAbility != null ? LocalisationManager.Get(sMOutlaw._activeAbility._nameKey.Id) : string.Empty;
		this.passiveAbilityText.text = sMOutlaw._passiveAbility != null ? LocalisationManager.Get(sMOutlaw._passiveAbility._nameKey.Id) : string.Empty;
		this.newOutlawIndicator.SetActive(firstTime);

		this.OnPanePopulated();
	}

	////////////////////
	// EVENT HANDLER METHODS
	////////////////////

	public void OnCloseButtonClick()
	{
		Destroy(this.gameObject);
		EventManager.DispatchEvent(this, AppViewEvent.OUTLAW_INFO_PANEL_CLOSE);
	}
}
