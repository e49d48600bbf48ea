/*
 * Builds the bonus list from the static guild levels in ascending order, adding a row only where a
 * level raises a count over the level below it. It then runs two kinds of server round trip. A
 * token donation is one, and it goes straight on to a level upgrade when the banked tokens cover
 * the next level. An element edit for one slot is the other. Each action disables the panel before
 * its call and re-enables it in both the success and the conflict callback.
 * GuildPanelRoot.ParseReply refreshes the user and guild from every reply before the view reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The guild's bonuses (member tab "bonus") from the static guild levels: the members, elite members and element slots each
/// level gives, lit up to the guild's level, and the guild tokens towards the next level. Tokens donated on
/// GuildDonationPopUpView fill the level bar, and a full bar upgrades the guild's level; the element of a reached slot is
/// chosen on GuildElementPopUpView (replacing an element costs cobalt).
/// </summary>
public class GuildBonusPanel : GuildPanel
{
	private const string DONATION_POP_UP_PREFAB_PATH = "Guild/GuildDonationPopUp";
	private const string ELEMENT_POP_UP_PREFAB_PATH = "Guild/GuildElementPopUp";

	public GuildBonusPanelView view;

	/// <summary>
	/// The guild's token count just before a donation, so UpdateGuildStatus can show the change
	/// from it; it is kept through the chained upgrade call.
	/// </summary>
	private int previousTokens;
	/// <summary>
	/// The slot level being edited, held across the service call because the response callback is
	/// given no level.
	/// </summary>
	private int elementLevel;

	private void OnEnable()
	{
		this.AddListener("GuildViewEvent.BONUS_DONATE_POPUP_BUTTON_CLICK", this.OnDonatePopUpButtonClick);
		this.AddListener("GuildViewEvent.BONUS_DONATE_BUTTON_TAP", this.OnDonateButtonTap);
		this.AddListener("GuildViewEvent.BONUS_ELEMENT_ITEM_EDIT_ELEMENT_BUTTON_TAP", this.OnEditElementButtonTap);
		this.AddListener(GuildEvent.ELEMENT_POP_UP_ACCEPT, this.OnElementPopUpAccept);
	}

	public override void Init(object data)
	{
		Guild guild = AppModel.Instance._User.Guild;
		// A new SMGuildLevel is the baseline that the lowest static level is compared with.
		SMGuildLevel previous = new SMGuildLevel();

		this.view.Clear();

		// Sorted by level so each level is compared with the one below; e.g. members 10, 10, 15 on
		// levels 1 to 3 give member rows on levels 1 and 3 only, if the baseline's members are
		// below 10.
		foreach (SMGuildLevel level in AppModel.Instance.GetStaticModel<SMGuildLevel>().Values.OrderBy(level => level.level))
		{
			// A row is lit when the guild's level is at least the row's level.
			bool reached = guild.Level >= level.level;
			string levelText = level.level.ToString();

			if (level.members > previous.members)
			{
				this.view.AddBonusMemberItemView(level.level, levelText, LocalisationManager.Get("guild_bonus_members_name"), LocalisationManager.Format("guild_bonus_members_desc", level.members), reached);
			}

			if (level.elites > previous.elites)
			{
				this.view.AddBonusEliteItemView(level.level, levelText, LocalisationManager.Get("guild_bonus_elites_name"), LocalisationManager.Format("guild_bonus_elites_desc", level.elites), reached);
			}

			if (level.elementTotal > previous.elementTotal)
			{
				// The slot is keyed by the level that opens it; when no element is chosen there,
				// the view gets null.
				GuildElement element = guild.GetGuildElement(level.level);
				this.view.AddBonusElementItemView(level.level, levelText, LocalisationManager.Get("guild_bonus_element_name"), LocalisationManager.Format("guild_bonus_element_desc", level.elementTotal), reached, element != null ? element.Element : null);
			}

			previous = level;
		}

		SMGuildLevel currentLevel = StaticModelUtils.GetGuildLevelByLevel(guild.Level);
		// When no next level is found, the current level is used, so the bar's start and target
		// are equal.
		SMGuildLevel nextLevel = StaticModelUtils.GetGuildLevelByLevel(guild.Level + 1) ?? currentLevel;

		this.view.SetupUI(guild, nextLevel, currentLevel);
		// The bar spans the two levels' xPRequired and is filled from the current one by the
		// banked tokens; e.g. 100 and 250 with 40 tokens fill it to 140 of the 100 to 250 span.
		// False is passed here, true after an upgrade.
		this.view.UpdateTotaliser(guild.Level, currentLevel.xPRequired, nextLevel.xPRequired, currentLevel.xPRequired + guild.Tokens, false);
		this.OnPanePopulated();
	}

	public override void Disable()
	{
		base.Disable();
		this.view.Disable();
	}

	public override void Enable()
	{
		base.Enable();
		this.view.Enable();
	}

	////////////////////
	// DONATION METHODS
	////////////////////

	private void OnDonatePopUpButtonClick(object source, Dictionary<string, object> data)
	{
		GameObjectUtils.InstantiatePrefab(DONATION_POP_UP_PREFAB_PATH, "GuildDonationPopUp", App.RootCanvas.foreground).GetComponent<GuildDonationPopUpView>().Init(AppModel.Instance._User.GuildTokens);
	}

	private void OnDonateButtonTap(object source, Dictionary<string, object> data)
	{
		// Taken before the call because ParseReply overwrites the guild's tokens with the server's
		// count.
		this.previousTokens = AppModel.Instance._User.Guild.Tokens;
		this.Disable();
		// The tokens to give come in the donation pop-up's event data.
		ServiceManager.CallGuildTokenDonateService(this.OnCallGuildTokenDonateServiceResponse, Convert.ToInt32(data["tokens"]));
	}

	// With the tokens a next level costs (the difference of the two levels' xPRequired), the guild upgrades at once.
	private void OnCallGuildTokenDonateServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			GuildPanelRoot.ParseReply(data);

			Guild guild = AppModel.Instance._User.Guild;
			SMGuildLevel currentLevel = StaticModelUtils.GetGuildLevelByLevel(guild.Level);
			SMGuildLevel nextLevel = StaticModelUtils.GetGuildLevelByLevel(guild.Level + 1);

			// E.g. levels needing 100 and 250 cost 150 tokens; with 160 the upgrade is called, and
			// the panel stays disabled until that response re-enables it.
			if (nextLevel != null && guild.Tokens >= nextLevel.xPRequired - currentLevel.xPRequired)
			{
				ServiceManager.CallGuildLevelUpgradeService(this.OnCallGuildLevelUpgradeServiceResponse);
				return;
			}

			// Only reached when no upgrade follows, so the bar shows the new token count against
			// the unchanged level.
			this.view.UpdateGuildStatus(guild.Tokens, this.previousTokens, guild.Level, nextLevel ?? currentLevel);
			this.Enable();
		}, delegate(ConflictError error)
		{
			this.Enable();
		});
	}

	private void OnCallGuildLevelUpgradeServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			GuildPanelRoot.ParseReply(data);

			Guild guild = AppModel.Instance._User.Guild;
			SMGuildLevel currentLevel = StaticModelUtils.GetGuildLevelByLevel(guild.Level);
			SMGuildLevel nextLevel = StaticModelUtils.GetGuildLevelByLevel(guild.Level + 1) ?? currentLevel;

			this.view.UpdateGuildStatus(guild.Tokens, this.previousTokens, guild.Level, nextLevel);
			// Passing the new level lights the rows it now reaches.
			this.view.UpdateItemStatus(guild.Level, true);
			// Started from the new current level, so the tokens left after the upgrade fill the
			// next span.
			this.view.UpdateTotaliser(guild.Level, currentLevel.xPRequired, nextLevel.xPRequired, currentLevel.xPRequired + guild.Tokens, true);
			this.Enable();
		}, delegate(ConflictError error)
		{
			this.Enable();
		});
	}

	////////////////////
	// ELEMENT METHODS
	////////////////////

	private void OnEditElementButtonTap(object source, Dictionary<string, object> data)
	{
		// The event's source is the element row tapped; its Level names the slot.
		int level = (source as GuildBonusElementItemView).Level;
		GuildElement element = AppModel.Instance._User.Guild.GetGuildElement(level);

		// The slot's current element goes to the pop-up, or null for an empty slot.
		GameObjectUtils.InstantiatePrefab(ELEMENT_POP_UP_PREFAB_PATH, "GuildElementPopUp", App.RootCanvas.foreground).GetComponent<GuildElementPopUpView>().Init(level, element != null ? element.Element : null);
	}

	private void OnElementPopUpAccept(object source, Dictionary<string, object> data)
	{
		// The accept event comes from the pop-up, which carries the slot level; it is saved for
		// the response.
		this.elementLevel = (source as GuildElementPopUpView).Level;
		this.Disable();
		ServiceManager.CallGuildElementEditService(this.OnCallGuildElementEditServiceResponse, this.elementLevel, (data["element"] as SMElement).Id);
	}

	private void OnCallGuildElementEditServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			GuildPanelRoot.ParseReply(data);
			// Read back from the guild after ParseReply, so the row shows the element the server
			// stored.
			this.view.UpdateItemElement(this.elementLevel, AppModel.Instance._User.Guild.GetGuildElement(this.elementLevel).Element);
			this.Enable();
		}, delegate(ConflictError error)
		{
			this.Enable();
		});
	}
}
