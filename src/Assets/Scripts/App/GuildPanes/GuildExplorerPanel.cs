using System.Collections.Generic;

using Pellabex.UI;

/// <summary>
/// The guild explorer (member tab "explorer", for a user without a guild): the recommended guilds, or the guilds whose name
/// holds the search text; a guild opens in the guild info panel, and the create button opens the edit panel to create one.
/// </summary>
public class GuildExplorerPanel : GuildPanel
{
	public GuildExplorerPanelView view;

	private void OnEnable()
	{
		this.AddListener("GuildViewEvent.GUILD_MENU_BUTTON_TAP", this.OnGuildMenuButtonTap);
	}

	public override void Init(object data)
	{
		this.view.ClearSearchText();
		this.LoadRecommendedGuilds();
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

	private void LoadRecommendedGuilds()
	{
		// A user without friend ids still sends an empty list rather than null.
		List<string> facebookFriendIds = AppModel.Instance._User.FacebookFriendIds ?? new List<string>();
		ServiceManager.CallGuildRecommendedService(this.OnCallGuildListServiceResponse, facebookFriendIds);
	}

	private void OnCallGuildListServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		// This serves both the recommended list and search results. Views are cleared first, so
		// each response replaces the list. On failure the pane is only marked populated.
		this.OnListDataResponse(responseData, delegate(List<object> guilds)
		{
			this.view.ClearGuildViews();

			foreach (object guildData in guilds)
			{
				Guild guild = new Guild();
				guild.Parse(guildData as Dictionary<string, object>, null, null);
				this.view.AddGuildView(guild.Id, guild.Name, guild.Flag, string.Format("{0}/{1}", guild.MemberCount, guild.Slots), guild.Infamy.ToString(), false);
			}

			// An empty list shows a single no-results entry.
			if (guilds.Count == 0)
			{
				this.view.ShowNoResultsEntry();
			}

			this.view.ResetScrolling();
			this.OnPanePopulated();
		}, this.OnPanePopulated);
	}

	// The search field's text changed.
	public void OnSearchInputValueChanged()
	{
		this.view.UpdateSearchButton();
		this.view.UpdateInputField();
		this.view.UpdateCreateGuildState();
	}

	public void OnSearchButtonClick()
	{
		if (this.view.IsSearchValid)
		{
			this.Disable();
			// Searches the typed text from page 0. An invalid search does nothing and shows no
			// message.
			ServiceManager.CallGuildService(this.OnCallGuildListServiceResponse, this.view.InputText, 0);
		}
	}

	public void OnClearSearchButtonClick()
	{
		this.view.ClearSearchText();
		this.Disable();
		this.LoadRecommendedGuilds();
	}

	public void OnCreateButtonClick()
	{
		PaneNavigator.Instance.RequestPane(new PaneRequest("guild_edit", GuildEditPanelMode.CREATE));
	}

	private void OnGuildMenuButtonTap(object source, Dictionary<string, object> data)
	{
		// The event's source is cast to GuildExplorerGuildListItem, and its Id opens guild_info.
		PaneNavigator.Instance.RequestPane(new PaneRequest("guild_info", (source as GuildExplorerGuildListItem).Id));
	}
}
