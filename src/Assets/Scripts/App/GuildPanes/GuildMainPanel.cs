/*
 * Renders the user's guild from AppModel through GuildInfoPanel.ShowGuild and, for the owner only,
 * hooks a press handler onto every other member's row. A press opens a context menu; the chosen
 * option id, with the member id carried in the menu's CustomData, picks one of three guild
 * services. The panel is disabled while a call runs, and a reply is parsed by
 * GuildPanelRoot.ParseReply before the guild is drawn again from the updated model. Leaving ends
 * with a GUILD_REFRESH event instead of a redraw.
 */
using System.Collections.Generic;

using Pellabex.UI;

/// <summary>
/// The user's own guild (member tab "main"): the guild and its members with their roles. The owner edits the guild, and
/// pressing another member chooses what to do to them: promote to elite (while elite slots are free), demote to basic,
/// make owner, or boot. A member leaves the guild.
/// </summary>
public class GuildMainPanel : GuildPanel
{
	private const string MEMBER_MENU_POP_UP_ID = "GuildMemberMenuPopUp";

	public GuildMainPanelView view;

	public override void Init(object data)
	{
		this.ShowGuild();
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

	private void ShowGuild()
	{
		User user = AppModel.Instance._User;
		bool isOwner = user.GuildRole == GuildUserType.GUILD_USER_TYPE_OWNER;

		GuildInfoPanel.ShowGuild(this.view, user.Guild);
		this.view.SetupUI(true, isOwner);
		this.view.HideFacebookButtons();

		if (isOwner)
		{
			foreach (string userId in user.Guild.Users.Keys)
			{
				// The owner's own row gets no handler, so the owner cannot open the menu on
				// themself.
				if (userId != user.Id)
				{
					this.view.GetGuildUserView(userId).OnPressed = this.OnGuildUserPressed;
				}
			}
		}
	}

	private void OnGuildUserPressed(string userId)
	{
		Guild guild = AppModel.Instance._User.Guild;
		GuildUser guildUser = guild.GetUser(userId);
		// The enabled flags follow from this. A basic member can be promoted only while
		// FreeEliteSlots is above 0. Any non-basic member can be demoted. For example, an elite
		// member shows demote but not promote.
		bool isBasic = guildUser._Type == (int)GuildUserType.GUILD_USER_TYPE_BASIC;

		ContextMenuPopUpView menu = ViewUtils.ShowContextMenuPopUp(MEMBER_MENU_POP_UP_ID, guildUser.Name, null,
			new string[] { "promote", "demote", "transfer", "boot" },
			new string[] { LocalisationManager.Get("guild_member_promote"), LocalisationManager.Get("guild_member_demote"), LocalisationManager.Get("guild_member_transfer"), LocalisationManager.Get("guild_member_boot") },
			new ContextMenuPopUpView.ButtonColor[] { ContextMenuPopUpView.ButtonColor.GREEN, ContextMenuPopUpView.ButtonColor.GREY, ContextMenuPopUpView.ButtonColor.BLUE, ContextMenuPopUpView.ButtonColor.RED },
			new bool[] { isBasic && guild.FreeEliteSlots > 0, !isBasic, true, true }, true);
		// The option handler receives only the menu and the option id, so the member id travels on
		// the menu.
		menu.CustomData = userId;
		menu.OnOptionSelected += this.OnMemberMenuOptionSelected;
	}

	private void OnMemberMenuOptionSelected(ContextMenuPopUpView source, string optionId)
	{
		string userId = source.CustomData as string;

		this.Disable();

		switch (optionId)
		{
			case "transfer":
				ServiceManager.CallGuildTransferService(this.OnCallGuildServiceResponse, userId);
				break;
			case "boot":
				ServiceManager.CallGuildUserBootService(this.OnCallGuildServiceResponse, userId);
				break;
			// The "promote" and "demote" option ids are passed as they are, as the edit action.
			default:
				ServiceManager.CallGuildUserEditService(this.OnCallGuildServiceResponse, userId, optionId);
				break;
		}
	}

	private void OnCallGuildServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			// ParseReply must run before ShowGuild, because ShowGuild reads the guild back from
			// AppModel.
			GuildPanelRoot.ParseReply(data);
			this.ShowGuild();
			this.Enable();
		}, delegate(ConflictError error)
		{
			this.Enable();
		});
	}

	public void OnEditButtonClick()
	{
		PaneNavigator.Instance.RequestPane(new PaneRequest("guild_edit", GuildEditPanelMode.EDIT));
	}

	public void OnLeaveButtonClick()
	{
		this.Disable();
		ServiceManager.CallGuildLeaveService(this.OnCallGuildLeaveServiceResponse);
	}

	private void OnCallGuildLeaveServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			// Success and conflict both dispatch GUILD_REFRESH, and neither re-enables this panel.
			GuildPanelRoot.ParseReply(data);
			EventManager.DispatchEvent(this, GuildEvent.GUILD_REFRESH);
		}, delegate(ConflictError error)
		{
			EventManager.DispatchEvent(this, GuildEvent.GUILD_REFRESH);
		});
	}
}
