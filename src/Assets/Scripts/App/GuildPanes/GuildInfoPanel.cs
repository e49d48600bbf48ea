using System.Collections.Generic;

/// <summary>
/// The panel of any guild (pane "guild_info", shown with the guild's id over the guild panel's tabs): the guild and its
/// members with their roles. A user without a guild joins an open guild, or asks to join a closed one.
/// </summary>
public class GuildInfoPanel : GuildPanel
{
	public GuildInfoPanelView view;

	private string guildId;

	public override void Init(object data)
	{
		// A non-string argument leaves guildId null, and that null is what the data service is
		// asked for.
		this.guildId = data as string;
		this.view.ClearAllData();

		ServiceManager.CallGuildDataService(this.OnCallGuildDataServiceResponse, this.guildId);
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

	/// <summary>
	/// Shows the guild on a guild panel view: its data, flag and members (each with its role, level and donations).
	/// </summary>
	public static void ShowGuild(GuildInfoPanelViewBase view, Guild guild)
	{
		view.ClearAllData();
		view.SetTextName(guild.Name);
		view.SetTextDescription(guild.Description);
		view.SetTextWebsite(guild.Web);
		view.SetFlag(guild.Flag);
		view.SetInfamyData(guild.Infamy.ToString());
		view.SetMemberData(string.Format("{0}/{1}", guild.MemberCount, guild.Slots));
		view.SetGuildTypeData(LocalisationManager.Get(guild.Open ? "guild_type_open" : "guild_type_closed"));
		view.SetMinLevelData(guild.MinRank.ToString());

		foreach (GuildUser guildUser in guild.Users.Values)
		{
			// The first squad outlaw is shown as leader. A member with a null or empty squad gets
			// null.
			UserOutlaw leader = guildUser.Squad != null && guildUser.Squad.Count > 0 ? guildUser.Squad[0] : null;
			view.AddGuildUserView(guildUser.UserId, guildUser.Name, guildUser.Level.ToString(), guildUser.Infamy.ToString(), guild.GetDonationForUser(guildUser.UserId).ToString(), leader, (GuildUserType)guildUser._Type, false, guild.IsInWarfare);
		}
	}

	private void OnCallGuildDataServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			Guild guild = new Guild();
			GuildPanelRoot.ParseGuild(guild, data);
			GuildInfoPanel.ShowGuild(this.view, guild);
			this.OnPanePopulated();

			// Join and apply are offered only to a user without a guild: join for an open guild,
			// apply for a closed one.
			if (!AppModel.Instance._User.HasGuild)
			{
				if (guild.Open)
				{
					this.view.EnableJoinButton();
				}
				else
				{
					this.view.EnableApplyButton();
				}
			}
		}, delegate(ConflictError error)
		{
			// A conflict while loading closes the panel instead of showing a partial guild.
			this.Hide();
		});
	}

	public void OnBackButtonClick()
	{
		this.Hide();
	}

	public void OnJoinButtonClick()
	{
		this.Disable();
		ServiceManager.CallGuildJoinService(this.OnCallGuildJoinServiceResponse, this.guildId);
	}

	private void OnCallGuildJoinServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			// On join the reply is parsed and the panel closes, then GUILD_REFRESH is dispatched.
			GuildPanelRoot.ParseReply(data);
			this.Hide();
			EventManager.DispatchEvent(this, GuildEvent.GUILD_REFRESH);
		});
	}

	public void OnApplyButtonClick()
	{
		this.Disable();
		ServiceManager.CallGuildJoinRequestService(this.OnCallGuildJoinRequestServiceResponse, this.guildId);
	}

	private void OnCallGuildJoinRequestServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			// A join request changes nothing locally. The panel is re-enabled and stays open, and
			// a prompt confirms the request was sent.
			this.Enable();
			ViewUtils.ShowPromptPopUp(false, LocalisationManager.Get("guild_join_request_sent"), LocalisationManager.Get("ok"), true);
		});
	}
}
