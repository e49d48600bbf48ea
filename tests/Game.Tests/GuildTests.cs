/*
 * Plays the guild screens through GameSession against a server state that each scenario prepares
 * directly with GuildServices, WarServices and UserState before Start. Player creates the user the
 * game logs in as, Start loads the area, and OpenPanel or OpenPanelOn opens the guild view. After
 * that, panes are reached with Find and Shown, tabs and rows are pressed by object name, and the
 * views' handlers are called directly. Shown and RunUntil wait until a pane is active and its
 * CanvasGroup interactable again, which marks it ready for the next step. The asserts then compare
 * the views' texts and icons with the server's GuildState and UserState and with
 * AppModel.Instance._User.
 */
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Guilds: the guild panel from the guild button, the explorer, creating and editing, joining, members, tokens and level,
/// gifts, the player-rank leaderboard, the bonuses and the chat.
public class GuildTests
{
	/// <summary>
	/// As in BattleTests, each fact passes this type and the scenario's nameof to Isolated.Run.
	/// </summary>
	[Fact] public void PanelOpensOnTheExplorerSearchFindsAGuildAndItCloses() { Isolated.Run(typeof(GuildTests), nameof(Explorer)); }
	[Fact] public void GuildButtonIsLockedBelowTheUnlockLevel() { Isolated.Run(typeof(GuildTests), nameof(Locked)); }
	[Fact] public void CreatingAGuildSetsItsElementAndEditingChangesIt() { Isolated.Run(typeof(GuildTests), nameof(CreateAndEdit)); }
	[Fact] public void AGuildNameTooShortToSearchIsRefused() { Isolated.Run(typeof(GuildTests), nameof(ShortName)); }
	[Fact] public void JoiningAnOpenGuildAndAskingToJoinAClosedOne() { Isolated.Run(typeof(GuildTests), nameof(Join)); }
	[Fact] public void OwnerAcceptsAndDeclinesJoinRequests() { Isolated.Run(typeof(GuildTests), nameof(JoinRequests)); }
	[Fact] public void OwnerManagesMembersAndAMemberLeaves() { Isolated.Run(typeof(GuildTests), nameof(Members)); }
	[Fact] public void AMemberBootedMeanwhileFindsTheExplorer() { Isolated.Run(typeof(GuildTests), nameof(Booted)); }
	[Fact] public void DonatedTokensUpgradeTheGuildLevel() { Isolated.Run(typeof(GuildTests), nameof(Donate)); }
	[Fact] public void AWarsRewardGiftIsRedeemedAndTheLeaderboardShowsTheUsersRank() { Isolated.Run(typeof(GuildTests), nameof(GiftsAndLeaderboard)); }
	[Fact] public void BonusPanelShowsTheStaticLevelsBonuses() { Isolated.Run(typeof(GuildTests), nameof(Bonus)); }
	[Fact] public void ChatSendsShowsOthersMessagesAndSetsTheTopic() { Isolated.Run(typeof(GuildTests), nameof(Chat)); }
	[Fact] public void ChatWithoutItsSocketPolls() { Isolated.Run(typeof(GuildTests), nameof(ChatPolling)); }

	public static void Explorer()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			// Two guilds made by fresh users; true makes the open one and false the closed one, as
			// Join shows by their buttons.
			GuildServices.CreateGuild(state, state.CreateUser(), "Iron Riders", true);
			GuildServices.CreateGuild(state, state.CreateUser(), "Night Owls", false);
			// Level 3 unlocks the guild button; Locked shows that level 2 does not.
			Start(session, Player(session, 3));

			GuildExplorerPanel explorer = OpenPanel<GuildExplorerPanel>(session);
			// Sorted before comparing, so the explorer's list order does not matter.
			Assert.Equal(new[] { "Iron Riders", "Night Owls" }, GuildNames(explorer).OrderBy(n => n));

			// The lower-case "owl" is expected to find "Night Owls" and nothing else.
			Field<InputField>(explorer.view, "inputFieldSearch").text = "owl";
			explorer.OnSearchButtonClick();
			session.RunUntil(() => GuildNames(explorer).SequenceEqual(new[] { "Night Owls" }));

			// The listener is set before the press; the wait needs the close event, the Closed
			// state and the hidden explorer all together.
			bool closed = false;
			EventManager.AddListener("AppEvent.CLOSE_GUILD_PANEL_COMPLETE", (source, data) => closed = true);
			// The guild button closes the panel when it is already open.
			GuildButton.Instance.OnGuildButtonClick();
			session.RunUntil(() => closed && GuildView.state == GuildViewState.Closed && !explorer.gameObject.activeInHierarchy);
		}
	}

	public static void Locked()
	{
		using (GameSession session = new GameSession())
		{
			Start(session, Player(session, 2));
			// At level 2 the guild button's Button component is disabled.
			Assert.False(GuildButton.Instance.GetComponent<Button>().enabled);
		}
	}

	public static void CreateAndEdit()
	{
		using (GameSession session = new GameSession())
		{
			UserState player = Player(session, 3);
			Start(session, player);
			// Cobalt is read before any element choice, to show that the first choice is free and
			// the second is paid.
			int cobalt = player.Cobalt;

			OpenPanel<GuildExplorerPanel>(session).OnCreateButtonClick();
			GuildEditPanel edit = Shown<GuildEditPanel>(session);
			Field<InputField>(edit.view, "nameInputField").text = "Dust Devils";
			Field<InputField>(edit.view, "descriptionInputField").text = "Riders of the plain";
			// The flag's foreground id before the pop-up; pressing next and accepting must change
			// it.
			GuildFlagView flag = edit.view.GetComponentInChildren<GuildFlagView>();
			string foreground = flag.FlagForeground.Id;
			edit.OnEditFlagButtonClick();
			GuildFlagPopUpView flagPopUp = Object.FindObjectOfType<GuildFlagPopUpView>();
			flagPopUp.OnNextForegroundButtonClick();
			flagPopUp.OnAcceptButtonClick();
			Assert.NotEqual(foreground, flag.FlagForeground.Id);
			edit.OnCreateButtonClick();

			GuildMainPanel main = Shown<GuildMainPanel>(session);
			// The only guild on the server, since none was made before; its Flag[0] holds the
			// foreground id.
			GuildState guild = session.Server.State.Guilds.Values.Single();
			Assert.Equal(new[] { "Dust Devils", "Riders of the plain", flag.FlagForeground.Id }, new[] { guild.Name, guild.Description, guild.Flag[0] });
			Assert.Equal(GuildUserType.GUILD_USER_TYPE_OWNER, AppModel.Instance._User.GuildRole);
			Assert.Equal("Dust Devils", Field<Text>(main.view, "textName").text);

			// The first element is free; replacing it costs the element change cobalt.
			Tab(session, "bonus");
			GuildBonusPanel bonus = Shown<GuildBonusPanel>(session);
			// The level-1 element item changes guild.Elements[1].
			ChooseElement(session, bonus, 1);
			string element = guild.Elements[1];
			Assert.Equal(cobalt, player.Cobalt);
			ChooseElement(session, bonus, 1);
			Assert.NotEqual(element, guild.Elements[1]);
			// Checked on the game's user, which must show the element change cost taken.
			Assert.Equal(cobalt - AppModel.Instance.AdminModel.guildElementChangeCobaltCost, AppModel.Instance._User.Cobalt);

			Tab(session, "main");
			// Editing opens the same edit pane, now saving instead of creating; the main pane's
			// text changes once the save returns.
			Shown<GuildMainPanel>(session).OnEditButtonClick();
			edit = Shown<GuildEditPanel>(session);
			Field<InputField>(edit.view, "descriptionInputField").text = "Kings of the plain";
			edit.OnSaveButtonClick();
			session.RunUntil(() => Field<Text>(main.view, "textDescription").text == "Kings of the plain");
			Assert.Equal("Kings of the plain", guild.Description);
		}
	}

	public static void ShortName()
	{
		using (GameSession session = new GameSession())
		{
			Start(session, Player(session, 3));
			OpenPanel<GuildExplorerPanel>(session).OnCreateButtonClick();
			GuildEditPanel edit = Shown<GuildEditPanel>(session);
			// A one-letter name with spaces around it.
			Field<InputField>(edit.view, "nameInputField").text = " D ";
			edit.OnCreateButtonClick();
			// There is no pane to wait for, so half a second is run.
			session.Run(0.5f);
			// The name is refused: no guild on the server, an error pop-up, and the edit pane
			// still open.
			Assert.Empty(session.Server.State.Guilds);
			Assert.NotNull(GameObject.Find("ErrorPopUp"));
			Assert.True(edit.gameObject.activeInHierarchy);
		}
	}

	public static void Join()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			GuildState open = GuildServices.CreateGuild(state, state.CreateUser(), "Iron Riders", true);
			GuildState closed = GuildServices.CreateGuild(state, state.CreateUser(), "Night Owls", false);
			UserState player = Player(session, 3);
			Start(session, player);
			GuildExplorerPanel explorer = OpenPanel<GuildExplorerPanel>(session);

			GuildInfoPanel info = ShowGuildInfo(session, explorer, "Night Owls");
			// A closed guild offers apply, not join.
			Assert.True(Field<Button>(info.view, "applyButton").gameObject.activeSelf);
			Assert.False(Field<Button>(info.view, "joinButton").gameObject.activeSelf);
			info.OnApplyButtonClick();
			// Waits until the pane is usable again and the request is on the server.
			session.RunUntil(() => Shown(info) && closed.Requests.Any(request => request.User == player));
			info.OnBackButtonClick();

			// Set before the info pane opens, so its single member row shows 7 donations.
			open.Donations[open.CreatorId] = 7;
			info = ShowGuildInfo(session, explorer, "Iron Riders");
			Assert.Equal("7", Field<Text>(Rows(info.view).Single(), "textDonations").text);
			Assert.True(Field<Button>(info.view, "joinButton").gameObject.activeSelf);
			// Joining an open guild goes straight to the main pane, with the creator and the
			// player as its two rows.
			info.OnJoinButtonClick();
			GuildMainPanel main = Shown<GuildMainPanel>(session);
			Assert.Equal("Iron Riders", Field<Text>(main.view, "textName").text);
			Assert.Contains(player, open.Members);
			Assert.Equal(2, Rows(main.view).Count);
		}
	}

	public static void JoinRequests()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			// The player owns a closed guild with two requests, which the chat lists in the order
			// they were added.
			GuildState guild = GuildServices.CreateGuild(state, player, "Dust Devils", false);
			UserState accepted = Named(state, "Ann");
			UserState declined = Named(state, "Bob");
			GuildServices.AddRequest(state, guild, accepted);
			GuildServices.AddRequest(state, guild, declined);
			Start(session, player);
			OpenPanel<GuildMainPanel>(session);

			Tab(session, "chat");
			GuildChatPanel chat = Shown<GuildChatPanel>(session);
			GuildChatJoinRequestListItem[] requests = Under<GuildChatJoinRequestListItem>(chat.view);
			Assert.Equal(new[] { accepted.Id, declined.Id }, requests.Select(request => request.UserId));
			// Accepts one request and declines the other; the wait needs both gone from the server
			// and from the chat.
			requests[0].OnAcceptButtonClick();
			requests[1].OnDeclineButtonClick();
			session.RunUntil(() => guild.Requests.Count == 0 && Under<GuildChatJoinRequestListItem>(chat.view).Length == 0);
			// Members keep join order, the owner then the accepted user; the declined one has no
			// guild.
			Assert.Equal(new[] { player, accepted }, guild.Members);
			Assert.Null(declined.GuildId);
		}
	}

	public static void Members()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			GuildState guild = GuildServices.CreateGuild(state, player, "Dust Devils", true);
			UserState ann = Named(state, "Ann"), bob = Named(state, "Bob"), cid = Named(state, "Cid");
			foreach (UserState member in new[] { ann, bob, cid })
			{
				GuildServices.AddMember(state, guild, member, GuildServices.ROLE_BASIC);
			}
			Start(session, player);
			GuildMainPanel main = OpenPanel<GuildMainPanel>(session);
			// Roles reads each row's rank icon sprite name, so this checks both the order and the
			// ranks shown.
			Assert.Equal(new[] { "Player:owner", "Ann:basic", "Bob:basic", "Cid:basic" }, Roles(main.view));

			// Each option waits for its row to show the effect before the next one, since
			// ChooseForMember needs the main pane usable again.
			ChooseForMember(session, main, "Ann", "promote");
			session.RunUntil(() => Roles(main.view).Contains("Ann:elite"));
			ChooseForMember(session, main, "Ann", "demote");
			session.RunUntil(() => Roles(main.view).Contains("Ann:basic"));
			ChooseForMember(session, main, "Bob", "boot");
			session.RunUntil(() => Roles(main.view).Length == 3);
			// Transferring ownership makes the player basic and makes the edit button no longer
			// interactable.
			ChooseForMember(session, main, "Cid", "transfer");
			session.RunUntil(() => Roles(main.view).Contains("Cid:owner"));
			Assert.Equal(new[] { "Player:basic", "Ann:basic", "Cid:owner" }, Roles(main.view));
			Assert.False(Field<Button>(main.view, "editButton").interactable);
			// The booted member has no guild on the server.
			Assert.Null(bob.GuildId);

			// Leaving returns to the explorer, and the guild keeps Ann and Cid.
			main.OnLeaveButtonClick();
			Shown<GuildExplorerPanel>(session);
			Assert.False(AppModel.Instance._User.HasGuild);
			Assert.Equal(new[] { ann, cid }, guild.Members);
		}
	}

	public static void Booted()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			GuildState guild = GuildServices.CreateGuild(state, state.CreateUser(), "Iron Riders", true);
			GuildServices.AddMember(state, guild, player, GuildServices.ROLE_BASIC);
			Start(session, player);
			Assert.True(AppModel.Instance._User.HasGuild);

			// Removed on the server after the game loaded its guild, under a lock on the server
			// state.
			lock (state)
			{
				guild.Members.Remove(player);
				player.GuildId = null;
			}
			// Opening the guild panel now shows the explorer, and the game's user loses its guild.
			OpenPanel<GuildExplorerPanel>(session);
			Assert.False(AppModel.Instance._User.HasGuild);
		}
	}

	public static void Donate()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			// 1500 tokens, enough for both donations.
			player.GuildTokens = 1500;
			GuildState guild = GuildServices.CreateGuild(state, player, "Dust Devils", true);
			Start(session, player);
			OpenPanel<GuildMainPanel>(session);
			Tab(session, "bonus");
			GuildBonusPanel bonus = Shown<GuildBonusPanel>(session);

			// 600 tokens leave the guild at level 1, and the text shows 600 of 1K.
			DonateTokens(session, bonus, 600);
			Assert.Equal(new[] { 1, 600 }, new[] { guild.Level, guild.Tokens });
			Assert.Equal("600/1K", Field<Text>(bonus.view, "textGuildTokens").text);

			// 500 more makes 1100: level 2 takes 1000 and 100 carry over, leaving the user 1500
			// minus 1100, that is 400.
			DonateTokens(session, bonus, 500);
			Assert.Equal(new[] { 2, 100 }, new[] { guild.Level, guild.Tokens });
			Assert.Equal("2", Field<Text>(bonus.view, "guildLevelText").text);
			Assert.Equal(400, AppModel.Instance._User.GuildTokens);
		}
	}

	public static void GiftsAndLeaderboard()
	{
		// The server's clock is fixed, so the war below can end when the clock is moved.
		using (GameSession session = new GameSession(serverOptions: "--clock 2030-01-01T12:00:00"))
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			GuildState wolves = GuildServices.CreateGuild(state, player, "Wolves", true);
			// A war between the player's guild and Cid's, started at the fixed time.
			WarServices.StartWarfare(state, "war_1", new[] { wolves, GuildServices.CreateGuild(state, Named(state, "Cid"), "Ravens", true) });
			// Levels for the ranking: Ann 5, the player 3, Bob 1.
			Named(state, "Ann").Level = 5;
			Named(state, "Bob").Level = 1;
			// A day later the war is over: the first guild's members get the reward's first participant gift (100 oil).
			session.Server.ApplyOptions("--clock 2030-01-02T12:00:01");
			Start(session, player);
			int oil = player.Oil;
			OpenPanel<GuildMainPanel>(session);

			// The gifts tab sits under the leaderboard tabs, so the two are pressed in that order.
			Tab(session, "leaderboard_tabs");
			Tab(session, "gifts");
			GuildGiftPanel gifts = Shown<GuildGiftPanel>(session);
			// The one war gift is opened and its prompt accepted; the oil reaches the game's user,
			// and the gift leaves the list.
			Under<GuildGiftView>(gifts.view).Single().OnClick();
			Object.FindObjectOfType<PromptPopUpView>().OnAcceptButtonClick();
			session.RunUntil(() => AppModel.Instance._User.Oil == oil + 100);
			Assert.Empty(Under<GuildGiftView>(gifts.view));

			Tab(session, "leaderboard");
			Shown<GuildLeaderboardMenuPanel>(session).OnPlayerRankClicked();
			GuildLeaderboardPlayerRankPanel rank = Shown<GuildLeaderboardPlayerRankPanel>(session);
			GuildLeaderboardPlayerRankView view = rank.GetComponentInChildren<GuildLeaderboardPlayerRankView>();
			// Ann is first and the player second, so the player's own position reads 2.
			Assert.Equal(new[] { "Ann", "Player", "Bob", "Cid" }, Under<GuildLeaderboardPlayerRankListItem>(view).Select(item => Field<Text>(item, "userNameText").text));
			Assert.Equal("2", Field<Text>(view, "positionText").text);
		}
	}

	public static void Bonus()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			GuildState guild = GuildServices.CreateGuild(state, state.CreateUser(), "Iron Riders", true);
			GuildServices.AddMember(state, guild, player, GuildServices.ROLE_BASIC);
			// Guild level 2, with water in the level-1 element slot.
			guild.Level = 2;
			guild.Elements[1] = "element_water";
			Start(session, player);
			GuildBonusPanel bonus = OpenPanelOn<GuildBonusPanel>(session, "bonus");

			// Each bonus item as its level, its description and a reached mark, sorted by level
			// and then by object name.
			string[] shown = Under<GuildBonusItemViewBase>(bonus.view).OrderBy(item => item.Level).ThenBy(item => item.name)
				.Select(item => item.Level + " " + Field<Text>(item, "textDescription").text + (item.IsReached ? " reached" : "")).ToArray();
			// Levels 1 and 2 are reached at guild level 2; level 3 is not.
			Assert.Equal(new[] {
				"1 1 element slots reached", "1 2 elite members reached", "1 10 members reached",
				"2 2 element slots reached", "2 4 elite members reached", "2 20 members reached",
				"3 3 element slots", "3 6 elite members", "3 30 members" }, shown);
			// The level-1 element item shows water's image, since Elements[1] is set.
			GuildBonusElementItemView water = Under<GuildBonusElementItemView>(bonus.view).Single(item => item.Level == 1);
			Assert.True(Field<Image>(water, "elementImage").gameObject.activeSelf);
		}
	}

	public static void Chat()
	{
		using (GameSession session = new GameSession())
		{
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			GuildState guild = GuildServices.CreateGuild(state, player, "Dust Devils", true);
			UserState ann = Named(state, "Ann");
			GuildServices.AddMember(state, guild, ann, GuildServices.ROLE_BASIC);
			// A message posted before the game starts shows once the chat loads.
			GuildServices.PostChatMessage(state, guild, ann, "Morning");
			Start(session, player);
			GuildChatPanel chat = OpenPanelOn<GuildChatPanel>(session, "chat");
			session.RunUntil(() => Messages(chat).Contains("Ann: Morning"));

			Field<InputField>(chat.view, "chatInputField").text = "Howdy";
			chat.OnSendMessageButtonClick();
			// The sent message shows at once as still sending; the wait then needs it stored on
			// the server beside Ann's and no longer marked as sending.
			Assert.Equal(new[] { "Player: Howdy" }, Messages(chat, true));
			session.RunUntil(() => guild.Chat.Count == 2 && Messages(chat, true).Length == 0);

			// A message posted on the server while the chat is open reaches it without any press.
			GuildServices.PostChatMessage(state, guild, ann, "Ride on");
			session.RunUntil(() => Messages(chat).Contains("Ann: Ride on"));

			// The topic is saved, shown on the chat and stored on the guild.
			chat.OnEditChatTopicButtonClick();
			Field<InputField>(chat.view, "chatTopicInputField").text = "Ride at dawn";
			chat.OnSaveChatTopicButtonClick();
			session.RunUntil(() => Field<Text>(chat.view, "textChatTopic").text == "Ride at dawn");
			Assert.Equal("Ride at dawn", guild.ChatTopic);
		}
	}

	public static void ChatPolling()
	{
		using (GameSession session = new GameSession())
		{
			// Points the chat socket URL where the test expects no connection, so messages have to
			// come by polling.
			AppModel.Instance.AdminModel.chatURL = "ws://127.0.0.1:1/chat";
			ServerState state = session.Server.State;
			UserState player = Player(session, 3);
			GuildState guild = GuildServices.CreateGuild(state, player, "Dust Devils", true);
			UserState ann = Named(state, "Ann");
			GuildServices.AddMember(state, guild, ann, GuildServices.ROLE_BASIC);
			Start(session, player);
			OpenPanel<GuildMainPanel>(session);
			Tab(session, "chat");
			GuildChatPanel chat = Shown<GuildChatPanel>(session);

			Field<InputField>(chat.view, "chatInputField").text = "Howdy";
			chat.OnSendMessageButtonClick();
			// The guild had no messages, so a count of one means the player's message arrived.
			session.RunUntil(() => guild.Chat.Count == 1);
			GuildServices.PostChatMessage(state, guild, ann, "Ride on");
			session.RunUntil(() => Messages(chat).Contains("Ann: Ride on"));
			// Both messages are shown in the order they were posted.
			Assert.Equal(new[] { "Player: Howdy", "Ann: Ride on" }, Messages(chat));
		}
	}

	////////////////////
	// HELPERS
	////////////////////

	// The user the game logs in as: tutorial done, at the level.
	private static UserState Player(GameSession session, int level)
	{
		UserState user = session.Server.State.CreateUser();
		user.TutorialComplete = true;
		user.Level = level;
		// Every scenario calls this before Start, since the stored privateId is what the game logs
		// in with.
		PlayerPrefs.SetString("privateId", user.PrivateId);
		return user;
	}

	private static UserState Named(ServerState state, string name)
	{
		// A user for lists and rankings only, with a name for its rows.
		UserState user = state.CreateUser();
		user.Name = name;
		return user;
	}

	// Starts the game and waits for the AREA scene.
	private static void Start(GameSession session, UserState player)
	{
		session.Start();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
		// Half a second more after the area loads, before the scenario goes on.
		session.Run(0.5f);
	}

	// Opens the guild panel on the pane, as a pop-up's button asks for it.
	private static T OpenPanelOn<T>(GameSession session, string paneId) where T : Pellabex.UI.Pane
	{
		// The same event a pop-up's button sends; panelId names the pane to open on, such as
		// "chat" or "bonus".
		EventManager.DispatchEvent(null, "AppEvent.LOAD_GUILD_PANEL_REQUEST", new Dictionary<string, object> { { "panelId", paneId } });
		return Shown<T>(session);
	}

	// Presses the guild button and waits for the pane the panel opens on.
	private static T OpenPanel<T>(GameSession session) where T : Pellabex.UI.Pane
	{
		GuildButton.Instance.OnGuildButtonClick();
		return Shown<T>(session);
	}

	// Waits until the pane is shown and populated.
	private static T Shown<T>(GameSession session) where T : Pellabex.UI.Pane
	{
		// Found before waiting: Find also sees inactive panes, so it returns the pane before it
		// opens.
		T pane = Find<T>();
		session.RunUntil(() => pane.gameObject.activeInHierarchy && pane.GetComponent<CanvasGroup>().interactable);
		return pane;
	}

	private static T Find<T>() where T : Component
	{
		// The first T under the guild view, inactive ones included; with no such pane, [0] throws.
		return Object.FindObjectOfType<GuildView>().GetComponentsInChildren<T>(true)[0];
	}

	// Presses the button of the tab with the pane id.
	private static void Tab(GameSession session, string paneId)
	{
		// Pane id "chat" presses "chatTabButton".
		session.Press(paneId + "TabButton");
	}

	// A component of a view's serialized field, found by the field's name.
	private static T Field<T>(Component owner, string name) where T : Component
	{
		// Transform.Find with a plain name looks at direct children only; a missing child throws
		// at GetComponent.
		return owner.transform.Find(name).GetComponent<T>();
	}

	private static string[] GuildNames(GuildExplorerPanel explorer)
	{
		// Each listed guild's name text, in the list's order.
		return Under<GuildExplorerGuildListItem>(explorer.view).Select(item => Field<Text>(item, "textName").text).ToArray();
	}

	private static GuildInfoPanel ShowGuildInfo(GameSession session, GuildExplorerPanel explorer, string name)
	{
		// The guild's row is found by its name text and pressed by its object name; Single fails
		// if two rows share the name.
		session.Press(Under<GuildExplorerGuildListItem>(explorer.view).Single(item => Field<Text>(item, "textName").text == name).name);
		return Shown<GuildInfoPanel>(session);
	}

	private static List<GuildUserListItem> Rows(GuildInfoPanelViewBase view)
	{
		// Rows are the member items whose direct parent is the view's user container, so items
		// elsewhere do not count.
		Transform container = Field<Transform>(view, "userPanelContainer");
		return Object.FindObjectsOfType<GuildUserListItem>().Where(row => row.transform.parent == container).ToList();
	}

	// The shown components of the type below the owner (a placeholder's GetComponentsInChildren would add one when there is none).
	private static T[] Under<T>(Component owner) where T : Component
	{
		// Unity's FindObjectsOfType returns only active objects, and IsChildOf is also true for
		// the owner itself.
		return Object.FindObjectsOfType<T>().Where(component => component.transform.IsChildOf(owner.transform)).ToArray();
	}

	// Each member row as "name:role", the role read from its rank icon.
	private static string[] Roles(GuildInfoPanelViewBase view)
	{
		// Such as "Ann:elite".
		return Rows(view).Select(row => Field<Text>(row, "textUserName").text + ":" + Field<Image>(Field<GuildUserRankIconView>(row, "rankIconView"), "rankIcon").sprite.name).ToArray();
	}

	// Presses the member's row and the option of the menu it opens.
	private static void ChooseForMember(GameSession session, GuildMainPanel main, string name, string optionId)
	{
		// Waits for the main pane to be usable, since the last member action may still be running.
		Shown<GuildMainPanel>(session);
		session.Press(Rows(main.view).Single(row => Field<Text>(row, "textUserName").text == name).name);
		// The option is pressed by its object name, such as "promote" or "boot".
		session.Press(optionId);
	}

	// Opens the element pop-up of the level's element item, shows the next element and accepts it.
	private static void ChooseElement(GameSession session, GuildBonusPanel bonus, int level)
	{
		// Waits for the bonus pane before touching its item, and again after accepting until the
		// pane is usable.
		Shown<GuildBonusPanel>(session);
		Under<GuildBonusElementItemView>(bonus.view).Single(item => item.Level == level).OnEditButtonClick();
		GuildElementPopUpView popUp = Object.FindObjectOfType<GuildElementPopUpView>();
		popUp.OnNextElementButtonClick();
		popUp.OnAcceptButtonClick();
		session.RunUntil(() => Shown(bonus));
	}

	private static bool Shown(Pellabex.UI.Pane pane)
	{
		// The same test as Shown<T>, for a pane already in hand.
		return pane.gameObject.activeInHierarchy && pane.GetComponent<CanvasGroup>().interactable;
	}

	private static void DonateTokens(GameSession session, GuildBonusPanel bonus, int tokens)
	{
		// The expected tokens after the donation, computed before it is made.
		int left = AppModel.Instance._User.GuildTokens - tokens;
		bonus.view.OnOpenDonatePopupClick();
		GuildDonationPopUpView popUp = Object.FindObjectOfType<GuildDonationPopUpView>();
		// The slider's value sets the amount donated.
		Field<Slider>(popUp, "donateSlider").value = tokens;
		popUp.OnDonateButtonClick();
		session.RunUntil(() => AppModel.Instance._User.GuildTokens == left && Shown(bonus));
		// Extra time for the level-up to play out, so the level texts are read after it.
		session.Run(GuildBonusPanelView.TotalUpgradeDuration + 0.5f);
	}

	// The chat's entries as "name: message"; when sending, only those still being sent.
	private static string[] Messages(GuildChatPanel chat, bool sending = false)
	{
		// Sending entries are those whose date text is the localised sending label.
		return Under<GuildChatListItem>(chat.view).Where(item => (!sending || Field<Text>(item, "textDate").text == LocalisationManager.Get("guild_chat_sending")))
			.Select(item => Field<Text>(item, "textUserName").text + ": " + Field<Text>(item, "textMessage").text).ToArray();
	}
}
