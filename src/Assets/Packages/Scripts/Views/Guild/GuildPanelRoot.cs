using System.Collections.Generic;

using Pellabex.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The guild panel's controller, on the GuildView: opens the panel on AppEvent.SWITCH_GUILD_PANEL_REQUEST (and closes it
/// when open) or on AppEvent.LOAD_GUILD_PANEL_REQUEST {panelId}, reloads the user's guild, shows the tabs the user may use and
/// the asked pane (by default the own guild, or the explorer without a guild), and says AppEvent.CLOSE_GUILD_PANEL_COMPLETE
/// once closed. GuildEvent.GUILD_REFRESH (the user joined, created or left a guild) reloads it.
/// </summary>
public class GuildPanelRoot : GuildPanel
{
	private const string PREFAB_PATH = "Guild/GuildView";
	private const string PANE_PREFAB_FOLDER = "Guild/";

	private GuildView view;
	private TabContainer mainTabContainer;
	private string requestedPaneId;

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// The guild view under the parent, with its panes as its prefab holds them: the main tabs (chat, member tabs,
	/// leaderboard tabs, wars), the member tabs (own guild, explorer, bonus), the leaderboard tabs (leaderboards, gifts),
	/// a button per tab, and the guild info and edit panels over them; every pane hidden until shown.
	/// </summary>
	public static void Create(Transform parent)
	{
		GameObject guildViewGO = GameObjectUtils.InstantiatePrefab(PREFAB_PATH, "GuildView", parent);
		// Kept inactive while the panes are built, so that OnEnable (the listeners) and Start
		// (which uses view) run only once view is set and every pane exists.
		guildViewGO.SetActive(false);

		GuildPanelRoot root = guildViewGO.GetComponent<GuildPanelRoot>();
		root.view = guildViewGO.GetComponent<GuildView>();
		root.AddPanes();

		guildViewGO.SetActive(true);
	}

	private void AddPanes()
	{
		// The nested containers must exist before they are added as main tabs. The main tabs
		// follow the AddTab order: chat, member_tabs, leaderboard_tabs, war_panel.
		this.mainTabContainer = this.MoveTabContainer("mainTabContainer", "guild_tabs", this.transform);
		TabContainer memberTabContainer = this.MoveTabContainer("memberTabContainer", "member_tabs", this.mainTabContainer.transform);
		TabContainer leaderboardTabContainer = this.MoveTabContainer("leaderboardTabContainer", "leaderboard_tabs", this.mainTabContainer.transform);

		this.AddTab(this.mainTabContainer, this.AddPane<GuildChatPanel>("GuildChatPanel", "chat", this.mainTabContainer));
		this.AddTab(this.mainTabContainer, memberTabContainer);
		this.AddTab(this.mainTabContainer, leaderboardTabContainer);
		// The wars tab: WarPanel shows the war and tournament panes held in its innerPane.
		WarPanel warPanel = this.AddPane<WarPanel>("WarPanel", "war_panel", this.mainTabContainer);
		this.AddTab(this.mainTabContainer, warPanel);
		// The war and tournament panes get no tab buttons; WarPanel shows them itself.
		this.AddPane<WarHomePanel>("WarHomePanel", "war_home_panel", warPanel.innerPane);
		this.AddPane<WarDeclarationPanel>("WarDeclarationPanel", "war_declaration_panel", warPanel.innerPane);
		this.AddPane<WarRulesPanel>("WarRulesPanel", "war_rules_panel", warPanel.innerPane);
		this.AddPane<TournamentHomePanel>("TournamentHomePanel", "tournament_home_panel", warPanel.innerPane);

		this.AddTab(memberTabContainer, this.AddPane<GuildMainPanel>("GuildMainPanel", "main", memberTabContainer));
		this.AddTab(memberTabContainer, this.AddPane<GuildExplorerPanel>("GuildExplorerPanel", "explorer", memberTabContainer));
		this.AddTab(memberTabContainer, this.AddPane<GuildBonusPanel>("GuildBonusPanel", "bonus", memberTabContainer));

		GuildLeaderboardPanel leaderboardPanel = this.AddPane<GuildLeaderboardPanel>("GuildLeaderboardPanel", "leaderboard", leaderboardTabContainer);
		this.AddTab(leaderboardTabContainer, leaderboardPanel);
		// The menu and player rank panes sit inside the leaderboard pane and get no tab buttons.
		this.AddPane<GuildLeaderboardMenuPanel>("GuildLeaderboardMenuPanel", GuildLeaderboardPanel.MENU_ID, leaderboardPanel);
		this.AddPane<GuildLeaderboardPlayerRankPanel>("GuildLeaderboardPlayerRankPanel", GuildLeaderboardPanel.PLAYER_RANK_LEADERBOARD_ID, leaderboardPanel);
		this.AddTab(leaderboardTabContainer, this.AddPane<GuildGiftPanel>("GuildGiftPanel", "gifts", leaderboardTabContainer));

		// The info and edit panels hang under this root rather than a tab container, so they have
		// no tab.
		this.AddPane<GuildInfoPanel>("GuildInfoPanel", "guild_info", this);
		this.AddPane<GuildEditPanel>("GuildEditPanel", "guild_edit", this);
	}

	// One of the GuildView's tab containers, given its pane id and moved under the parent.
	private TabContainer MoveTabContainer(string fieldName, string paneId, Transform parent)
	{
		// fieldName is the child's name under the GuildView; a missing child makes Find return
		// null and GetComponent throw.
		TabContainer tabContainer = this.transform.Find(fieldName).GetComponent<TabContainer>();
		tabContainer.id = paneId;
		tabContainer.transform.SetParent(parent, false);

		// Only the nested containers start hidden; the main container stays shown until
		// OnCloseComplete hides it.
		if (parent != this.transform)
		{
			tabContainer.Hide();
		}

		return tabContainer;
	}

	private T AddPane<T>(string prefabName, string paneId, Component parent) where T : Pane
	{
		T pane = GameObjectUtils.InstantiatePrefab(PANE_PREFAB_FOLDER + prefabName, prefabName, parent.transform).GetComponent<T>();
		pane.id = paneId;
		pane.Hide();
		return pane;
	}

	private void AddTab(TabContainer tabContainer, Pane pane)
	{
		TabContainer.Tab tab = new TabContainer.Tab();
		tab.id = pane.id;
		// A bare button named after the pane, e.g. "chatTabButton".
		tab.button = new GameObject(pane.id + "TabButton").AddComponent<Button>();
		tab.button.transform.SetParent(tabContainer.transform, false);
		tabContainer.tabs.Add(tab);
	}

	private void OnEnable()
	{
		this.AddListener("AppEvent.SWITCH_GUILD_PANEL_REQUEST", this.OnSwitchGuildPanelRequest);
		this.AddListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", this.OnLoadGuildPanelRequest);
		this.AddListener(GuildEvent.GUILD_REFRESH, this.OnGuildRefresh);
	}

	private void Start()
	{
		this.view.MoveToLowerPosition();
	}

	////////////////////
	// OPEN AND CLOSE METHODS
	////////////////////

	private void OnSwitchGuildPanelRequest(object source, Dictionary<string, object> data)
	{
		// Requests that arrive while the window is Opening or Closing are ignored.
		if (GuildView.state == GuildViewState.Closed)
		{
			this.Open(null);
		}
		else if (GuildView.state == GuildViewState.Open)
		{
			this.Close();
		}
	}

	private void OnLoadGuildPanelRequest(object source, Dictionary<string, object> data)
	{
		// The "panelId" key must be present; a null id makes ShowPanes fall back to the default
		// pane.
		string paneId = data["panelId"] as string;

		if (GuildView.state == GuildViewState.Closed)
		{
			this.Open(paneId);
		}
		else if (GuildView.state == GuildViewState.Open)
		{
			this.ShowPane(paneId);
		}
		else
		{
			// While the window animates, the id is kept for ShowPanes. The next Open replaces it.
			this.requestedPaneId = paneId;
		}
	}

	public void OnCloseButtonClick()
	{
		if (GuildView.state == GuildViewState.Open)
		{
			this.Close();
		}
	}

	private void Open(string paneId)
	{
		// It is read by ShowPanes once the guild has been reloaded after the animation.
		this.requestedPaneId = paneId;
		UserBarView.Instance.Disable();
		this.view.Setup();
		this.view.AnimateToUpperPosition(this.OnOpenComplete);
	}

	private void OnOpenComplete()
	{
		GuildButton.Instance.Enable();
		this.Reload();
	}

	private void Close()
	{
		this.view.AnimateToLowerPosition(this.OnCloseComplete);
	}

	// The panes are hidden, so that they stop (the chat leaves).
	private void OnCloseComplete()
	{
		this.view.Setup();
		// Hiding the main container hides every pane under it. ShowPanes shows them again on the
		// next open.
		this.mainTabContainer.Hide();
		UserBarView.Instance.Enable();
		EventManager.DispatchEvent(this, "AppEvent.CLOSE_GUILD_PANEL_COMPLETE");
	}

	////////////////////
	// PANE METHODS
	////////////////////

	private void OnGuildRefresh(object source, Dictionary<string, object> data)
	{
		this.Reload();
	}

	// Reloads the user's own guild first, if any; a guild the user is no longer in is forgotten.
	private void Reload()
	{
		if (AppModel.Instance._User.HasGuild)
		{
			// If the data service answers with a conflict, the user is treated as having no guild.
			ServiceManager.CallGuildDataService(this.OnCallGuildDataServiceResponse, null);
		}
		else
		{
			this.ShowPanes();
		}
	}

	private void OnCallGuildDataServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			GuildPanelRoot.ParseReply(data);
			this.ShowPanes();
		}, delegate(ConflictError error)
		{
			AppModel.Instance._User.ClearGuild();
			AppModel.Instance._User.SetGuildRole(GuildUserType.GUILD_USER_TYPE_UNDEFINED);
			UserBarView.Instance.Refresh();
			this.ShowPanes();
		});
	}

	// A member uses every tab; without a guild only the explorer, the leaderboards and the gifts.
	private void ShowPanes()
	{
		User user = AppModel.Instance._User;

		this.view.ShowAllTabs();
		this.view.EnableAllTabs();

		if (user.HasGuild)
		{
			// The bonus button is offered only while the admin model enables guild bonuses.
			this.view.HideAllMemberButtonsBut(AppModel.Instance.AdminModel.guildBonusEnabled ? new string[] { "main", "bonus" } : new string[] { "main" });
		}
		else
		{
			// Without a guild, the chat and wars tabs stay disabled.
			this.view.DisableAllTabsBut("member_tabs", "leaderboard_tabs");
			this.view.HideAllMemberButtonsBut("explorer");
		}

		// A requested pane wins over the default. It is cleared so that a later GUILD_REFRESH
		// falls back to the default.
		this.ShowPane(this.requestedPaneId ?? (user.HasGuild ? "main" : "explorer"));
		this.requestedPaneId = null;
	}

	private void ShowPane(string paneId)
	{
		this.view.Setup();
		PaneNavigator.Instance.RequestPane(new PaneRequest(paneId, null));
	}

	////////////////////
	// REPLY METHODS
	////////////////////

	/// <summary>
	/// Reads a guild service's reply into the user: its "user" (a user without "_guild" is in no guild), then its "guild" as
	/// the user's guild (with "warfare" and "participation" when the reply has them) and the user's role in it.
	/// </summary>
	public static void ParseReply(Dictionary<string, object> reply)
	{
		User user = AppModel.Instance._User;

		if (reply.ContainsKey("user"))
		{
			Dictionary<string, object> userData = reply["user"] as Dictionary<string, object>;
			user.Parse(userData);

			// A reply whose user has no "_guild" clears the guild and role here, whatever Parse
			// left.
			if (!userData.ContainsKey("_guild") && user.HasGuild)
			{
				user.ClearGuild();
				user.SetGuildRole(GuildUserType.GUILD_USER_TYPE_UNDEFINED);
			}
		}

		// The guild is read only if the user still has one after the user part, so a "guild" sent
		// with a removal is ignored.
		if (reply.ContainsKey("guild") && user.HasGuild)
		{
			GuildPanelRoot.ParseGuild(user.Guild, reply);

			GuildUser guildUser = user.Guild.GetUser(user.Id);

			// If the user is not in the member list, the previous role is kept.
			if (guildUser != null)
			{
				user.SetGuildRole((GuildUserType)guildUser._Type);
			}
		}

		UserBarView.Instance.Refresh();
	}

	/// <summary>
	/// Reads a reply's "guild" into the guild, with the reply's "warfare" and "participation" when it has them.
	/// </summary>
	public static void ParseGuild(Guild guild, Dictionary<string, object> reply)
	{
		// The "guild" key must be present. Missing "warfare" or "participation" are passed as
		// null.
		guild.Parse(reply["guild"] as Dictionary<string, object>, reply.ContainsKey("warfare") ? reply["warfare"] as Dictionary<string, object> : null, reply.ContainsKey("participation") ? reply["participation"] as Dictionary<string, object> : null);
	}
}
