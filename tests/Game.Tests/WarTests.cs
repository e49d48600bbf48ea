/*
 * Each Fact hands one public static scenario to Isolated.Run, so every scenario starts with fresh
 * game statics in its own load context. A scenario first builds server state through GuildServices
 * and WarServices, and registers any event listeners and the polling frequency. Only then does
 * StartAs sign the game in as a chosen user, so the first load already sees that state. The
 * scenario then drives the game with session.RunUntil waits, button presses and console commands,
 * and asserts on both the canvas text and the server's GuildState, WarfareState and UserState. The
 * helpers keep no state of their own: apart from the MissionsDone list, they read the live
 * App.RootCanvas or the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using Opencoding.Console;
using Pellabex.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Guild wars and tournaments: declaring war, the war home and rules, the war on the area map and its information,
/// the war pop-ups, registering for a tournament and the tournament home.
public class WarTests
{
	/// <summary>
	/// Each scenario is named with nameof, and Isolated.Run looks it up with static binding flags,
	/// so a scenario must stay public static and keep its name in step with its Fact.
	/// </summary>
	[Fact] public void OwnerDeclaresWarAndSeesTheWarHomeAndRules() { Isolated.Run(typeof(WarTests), nameof(DeclareWar)); }
	[Fact] public void DuringAWarTheAreaShowsItsOutlawsAndMarkers() { Isolated.Run(typeof(WarTests), nameof(WarInformation)); }
	[Fact] public void AMemberWhoCapturesAWarOutlawIsItsGuildsMVPWhenTheWarEnds() { Isolated.Run(typeof(WarTests), nameof(WarCapture)); }
	[Fact] public void ARegisteredMembersWinsRaiseTheTournamentScoreToItsFirstTier() { Isolated.Run(typeof(WarTests), nameof(TournamentCaptures)); }
	[Fact] public void AWarStartingAndEndingShowsEachPopUpOnce() { Isolated.Run(typeof(WarTests), nameof(WarPopUps)); }
	[Fact] public void OwnerRegistersForATournamentAndSeesItsTiers() { Isolated.Run(typeof(WarTests), nameof(RegisterTournament)); }
	[Fact] public void DeclaringWithNoGuildWaitingLooksForOpponents() { Isolated.Run(typeof(WarTests), nameof(DeclareAlone)); }
	[Fact] public void ABasicMemberCannotDeclareWar() { Isolated.Run(typeof(WarTests), nameof(DeclareAsBasicMember)); }
	[Fact] public void DeclaringForAGuildGoneMeanwhileRefreshesTheGuild() { Isolated.Run(typeof(WarTests), nameof(DeclareForGuildGone)); }
	[Fact] public void AMemberWhoJoinedDuringTheWarSeesOnlyTheLatecomerPopUp() { Isolated.Run(typeof(WarTests), nameof(LatecomerPopUp)); }
	[Fact] public void AnOwnerAwayWhileTheWarRanAndEndedSeesItsEndAtTheNextStart() { Isolated.Run(typeof(WarTests), nameof(AwayOwner)); }

	/// <summary>
	/// AddRange in CreateGuild copies these ids into each owner's own Missions list, so owners
	/// never share this list object.
	/// </summary>
	private static readonly List<string> MissionsDone = new List<string> { "m_tutorial_1", "m_1_1", "m_1_2", "m_1_3", "m_1_4", "m_2_1" };

	// A user with the tutorial done, a starter and area 1 cleared, owner of a guild for a week.
	private static GuildState CreateGuild(GameSession session, string name)
	{
		ServerState state = session.Server.State;
		UserState owner = BattleStart.NewUser(session, "outlaw_blaze");
		owner.Missions.AddRange(MissionsDone);
		GuildState guild = GuildServices.CreateGuild(state, owner, name, true);
		// Back-dated from the server's clock (state.Now), not the device's, so ownership starts a
		// week before that clock's present.
		owner.GuildDate = state.Now.AddDays(-7);
		return guild;
	}

	/// <summary>
	/// Creates a bare user who has finished the tutorial, adds them with the given role and stamps
	/// the join date. LatecomerPopUp, for example, passes a date one minute after the war's
	/// creation.
	/// </summary>
	private static UserState JoinGuild(GameSession session, GuildState guild, int role, DateTime date)
	{
		UserState member = session.Server.State.CreateUser();
		member.TutorialComplete = true;
		GuildServices.AddMember(session.Server.State, guild, member, role);
		member.GuildDate = date;
		return member;
	}

	// Starts the game as the user and waits for the area.
	private static void StartAs(GameSession session, string userId)
	{
		// The game signs in as whoever owns this private id; First throws if no user has userId,
		// so the user must already exist in the server state.
		PlayerPrefs.SetString("privateId", session.Server.State.Users.Values.First(user => user.Id == userId).PrivateId);
		session.Start();
		// Every later canvas lookup in a scenario assumes the area scene is loaded.
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
	}

	private static void StartAsOwner(GameSession session, GuildState guild)
	{
		StartAs(session, guild.CreatorId);
	}

	// Plays the mission as the area map asks for it, wins it with the console's CompleteMission, presses OK on the
	// victory screen and, back on the area, closes the victory panel as the user does. Answers the mission played.
	private static Mission WinMission(GameSession session, string missionId)
	{
		Battle battle = BattleStart.StartMission(session, missionId);
		// The console's CompleteMission is run only once the battle has reached
		// WAITING_FOR_ACTION.
		session.RunUntil(() => battle.State == BattleState.WAITING_FOR_ACTION);
		// The mission is read while the battle object is live; callers use it afterwards to
		// inspect its drop pool outlaws.
		Mission mission = battle.Mission;
		DebugConsole.RunCommand("CompleteMission");
		session.RunUntil(() => GameObject.Find("BattleVictory") != null);
		session.Press("BattleVictory", "OnOkClick");
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA && GameObject.Find("AreaVictoryPanel") != null);
		session.Press("AreaVictoryPanel", "OnGetAllButtonClick");
		// Two seconds of game time pass between collecting everything and pressing OK.
		session.Run(2f);
		session.Press("AreaVictoryPanel", "OnOkButtonClick");
		session.RunUntil(() => GameObject.Find("AreaVictoryPanel") == null);
		return mission;
	}

	// No fault in the war and tournament code (faults of other screens are theirs).
	private static void AssertNoWarFault()
	{
		// Matches by substring of the stack trace, so a fault anywhere in a frame whose name
		// contains War, Tournament or Participation fails the test; a fault in other screens
		// passes.
		Assert.DoesNotContain(Engine.Exceptions, e => new[] { "War", "Tournament", "Participation" }.Any(name => e.StackTrace.Contains(name)));
	}

	// The guild window's war tab, with the war home, declaration, rules and tournament home panes in its inner pane.
	private static WarPanel GuildWarPanel()
	{
		// Inactive children are included so the tab is found before it is shown; index 0 throws if
		// the canvas holds no WarPanel.
		return App.RootCanvas.middleground.GetComponentsInChildren<WarPanel>(true)[0];
	}

	// Opens the war tab, which shows the declaration pane to a guild neither at war nor in a tournament.
	private static WarDeclarationPanel OpenWarDeclaration()
	{
		WarPanel warPanel = GuildWarPanel();
		PaneNavigator.Instance.RequestPane(new PaneRequest("war_panel", null));
		// Only the declaration pane is returned, whichever pane the request actually shows.
		return Pane<WarDeclarationPanel>(warPanel);
	}

	private static T Pane<T>(WarPanel warPanel) where T : Pane
	{
		// Includes inactive panes so a pane can be fetched before navigation activates it, as
		// DeclareWar does with WarHomePanel.
		return warPanel.GetComponentsInChildren<T>(true)[0];
	}

	private static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		// Null both when no object has the name and when it lacks the component, so callers can
		// poll for it.
		return go != null ? go.GetComponent<T>() : null;
	}

	private static void AcceptPrompt(GameSession session, string id)
	{
		// Waits for the prompt to appear, then calls its accept handler directly rather than
		// through session.Press.
		session.RunUntil(() => Find<PromptPopUpView>(id) != null);
		Find<PromptPopUpView>(id).OnAcceptButtonClick();
	}

	public static void DeclareWar()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			// Ravens is already waiting for a match, so declaring pairs Wolves with it at once;
			// DeclareAlone covers the case with no one waiting.
			CreateGuild(session, "Ravens").Match = true;
			StartAsOwner(session, guild);

			WarPanel warPanel = GuildWarPanel();
			PaneNavigator.Instance.RequestPane(new PaneRequest("war_panel", null));
			WarDeclarationPanel declaration = Pane<WarDeclarationPanel>(warPanel);
			Assert.Equal("Declare war", declaration.view.textAction.text);
			declaration.OnActionButtonClick();
			AcceptPrompt(session, "WarDeclarationPanelConfirmationPromptPopUp");

			WarHomePanelView home = Pane<WarHomePanel>(warPanel).view;
			// All three conditions are waited for together: the home pane is active, its timer has
			// text, and the war-started pop-up is up.
			session.RunUntil(() => home.gameObject.activeInHierarchy && home.textTimeLeft.text != string.Empty && Find<WarStartedPopUpView>("WarStartedPopUp") != null);
			Assert.NotNull(guild.Warfare);
			WarGuildView[] guilds = home.guildContainer.GetComponentsInChildren<WarGuildView>();
			// Names are compared sorted, because the order of the two guild views is not what is
			// checked here.
			Assert.Equal(new[] { "Wolves", "Ravens" }.OrderBy(name => name), guilds.Select(view => view.textName.text).OrderBy(name => name));
			// Positions and currency amounts, by contrast, are checked in the views' own order.
			Assert.Equal(new[] { "1.", "2." }, guilds.Select(view => view.textPosition.text));
			Assert.Equal(new[] { "100", "10" }, guilds.Select(view => view.textCurrencyAmount.text));
			// A freshly started 24-hour war shows under a day left, for example 23:59:57 after
			// three seconds.
			Assert.StartsWith("23:59:", home.textTimeLeft.text);

			PaneNavigator.Instance.RequestPane(new PaneRequest("war_rules_panel", null));
			Assert.StartsWith("Range War: a war lasts 24 hours between 2 guilds.", Pane<WarRulesPanel>(warPanel).GetComponentInChildren<Text>().text);
			AssertNoWarFault();
		}
	}

	public static void WarInformation()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			// The war exists on the server before the game starts, so the area loads already at
			// war.
			WarServices.StartWarfare(session.Server.State, "war_1", new[] { guild, CreateGuild(session, "Ravens") });
			StartAsOwner(session, guild);

			WarOutlawsToCapture outlawsToCapture = App.RootCanvas.middleground.GetComponentsInChildren<WarOutlawsToCapture>(true)[0];
			WantedOutlawsView wanted = outlawsToCapture.scrollingcards;
			Text timeLeft = App.RootCanvas.middleground.GetComponentsInChildren<WarTimeRemaining>(true)[0].GetComponentsInChildren<Text>(true)[0];
			// Waits for two outlaw cards, a non-empty timer and at least one mission region on the
			// map.
			session.RunUntil(() => wanted.outlawCardContainer.childCount == 2 && timeLeft.text != string.Empty && UnityEngine.Object.FindObjectsOfType<MapMissionRegion>().Length > 0);
			Assert.True(outlawsToCapture.gameObject.activeSelf);
			Assert.StartsWith("23:59:", timeLeft.text);
			OutlawCardView[] cards = wanted.outlawCardContainer.GetComponentsInChildren<OutlawCardView>();
			// Card ids are sorted before comparing, so the cards' display order does not matter.
			Assert.Equal(new[] { "dp_war_1_1", "dp_war_1_2" }, cards.Select(card => ((SMDropPoolOutlaw)card.CustomData).Id).OrderBy(id => id));
			// The kills-remaining counter matches the two outlaws still free.
			Assert.Equal("2", UserBarView.Instance.warKillsRemainingRooster.textCount.text);

			MapMissionRegion area1 = UnityEngine.Object.FindObjectsOfType<MapMissionRegion>().First(region => region.MissionRegionData.MissionArea.Id == "area_1");
			Assert.True(area1.MissionRegionData.ShowWarOutlawIcon);

			// These console commands write to session.Log; the assertions that follow read their
			// lines.
			DebugConsole.RunCommand("WarfarePrintOutlawsToCapture");
			DebugConsole.RunCommand("WarfarePrintDistribution");
			Assert.Contains("Outlaw still free: dp_war_1_2 outlaw_surge m_1_4_enc_1", session.Log);
			Assert.Contains("Outlaw still free: dp_war_1_1 outlaw_cinder m_2_1_enc_1", session.Log);
			Assert.Contains("Outlaw outlaw_cinder in m_2_1_enc_1", session.Log);
			AssertNoWarFault();
		}
	}

	public static void WarCapture()
	{
		// The server's clock runs two hours ahead of the device's; the game reckons the war's dates by the offset.
		using (GameSession session = new GameSession(serverOptions: "--clock " + DateTime.UtcNow.AddHours(2).ToString("s")))
		{
			GuildState guild = CreateGuild(session, "Wolves");
			WarServices.StartWarfare(session.Server.State, "war_1", new[] { guild, CreateGuild(session, "Ravens") });
			// Set before StartAsOwner, so the game that starts uses it from the outset.
			AppModel.Instance.AdminModel.updatePollingFrequency = 0.5f;
			StartAsOwner(session, guild);
			session.RunUntil(() => UserBarView.Instance.warKillsRemainingRooster.textCount.text == "2");

			// The war's boss outlaw, distributed to m_1_4's first wave, stands among its enemies; winning captures it.
			Mission mission = WinMission(session, "m_1_4");
			// Last() is the war boss outlaw in the first wave of m_1_4.
			Assert.Equal("dp_war_1_2", mission.GetDropPoolOutlaws("m_1_4_enc_1").Last().Id);
			// The capture brings the counter from 2 down to 1.
			session.RunUntil(() => UserBarView.Instance.warKillsRemainingRooster.textCount.text == "1");
			Assert.Equal(50, AppModel.Instance._User.Infamy);
			DebugConsole.RunCommand("WarfarePrintOutlawsToCapture");
			Assert.Contains("Outlaw caught: dp_war_1_2 outlaw_surge m_1_4_enc_1", session.Log);

			// A day on, the war is over: the owner is the winning guild's MVP and finds its gift beside the participant's.
			session.Server.ApplyOptions("--clock " + session.Server.State.Now.AddDays(1).ToString("s"));
			// Waits until the MVP prompt and exactly one WarEndedPopUp are up together.
			session.RunUntil(() => Find<PromptPopUpView>("AppPromptPopUp") != null && PopUps("WarEndedPopUp") == 1);
			Assert.Equal(LocalisationManager.Get("war_ended_pop_up_mvp_message"), Find<PromptPopUpView>("AppPromptPopUp").textContent.text);
			// The MVP prompt is accepted before the war-ended pop-up.
			session.Press("AppPromptPopUp", "OnAcceptButtonClick");
			session.Press("WarEndedPopUp", "OnAcceptButtonClick");
			GuildGiftPanel gifts = App.RootCanvas.middleground.GetComponentsInChildren<GuildGiftPanel>(true)[0];
			// A function, so that each poll re-reads the gift views as they appear; only views
			// named GuildGift_ count.
			Func<string[]> giftNames = () => gifts.GetComponentsInChildren<GuildGiftView>().Where(gift => gift.name.StartsWith("GuildGift_")).Select(gift => gift.textName.text).OrderBy(name => name).ToArray();
			session.RunUntil(() => gifts.gameObject.activeInHierarchy && giftNames().Length == 2);
			// Localised names are sorted, matching the order giftNames returns.
			Assert.Equal(new[] { "gift_oil_large_name", "gift_oil_small_name" }.Select(LocalisationManager.Get).OrderBy(name => name), giftNames());
			AssertNoWarFault();
		}
	}

	public static void WarPopUps()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			WarfareState warfare = WarServices.StartWarfare(session.Server.State, "war_1", new[] { guild, CreateGuild(session, "Ravens") });
			int started = 0;
			int finished = 0;
			// Listeners are registered before the game starts, so no war event is missed.
			EventManager.AddListener("AppEvent.WAR_STARTED", (source, data) => started++);
			EventManager.AddListener("AppEvent.WAR_FINISHED", (source, data) => finished++);
			AppModel.Instance.AdminModel.updatePollingFrequency = 0.5f;
			StartAsOwner(session, guild);

			session.RunUntil(() => PopUps("WarStartedPopUp") == 1);
			// Three more seconds of polling must not raise a second event or pop-up.
			session.Run(3f);
			Assert.Equal(1, started);
			Assert.Equal(1, PopUps("WarStartedPopUp"));

			// Changes made to the state after the game has started take this lock, as
			// DeclareForGuildGone does too.
			lock (session.Server.State)
			{
				// Shifting creation back one day makes the war's 24 hours already elapsed.
				warfare.CreationDate = warfare.CreationDate.AddDays(-1);
			}
			session.RunUntil(() => PopUps("WarEndedPopUp") == 1);
			session.Run(3f);
			Assert.Equal(1, finished);
			Assert.Equal(1, PopUps("WarEndedPopUp"));
			Assert.True(warfare.Resolved);
			AssertNoWarFault();
		}
	}

	private static int PopUps(string name)
	{
		// Counts rather than finds, so a duplicate pop-up with the same name shows up as 2;
		// inactive ones count too.
		return App.RootCanvas.foreground.GetComponentsInChildren<Transform>(true).Count(popUp => popUp.name == name);
	}

	public static void RegisterTournament()
	{
		// Midday of the day the tournament's registration is open, on the server's clock and the game's.
		using (GameSession session = new GameSession(serverOptions: "--clock 2030-01-01T12:00:00"))
		{
			GuildState guild = CreateGuild(session, "Wolves");
			StartAsOwner(session, guild);
			// The game's ServerTime reading 2030 shows it has taken the server's clock.
			session.RunUntil(() => AppModel.Instance.ServerTime.Year == 2030);

			WarPanel warPanel = GuildWarPanel();
			PaneNavigator.Instance.RequestPane(new PaneRequest("war_panel", null));
			WarDeclarationPanel declaration = Pane<WarDeclarationPanel>(warPanel);
			// The title shows that the declaration pane offers the tournament rather than a war.
			Assert.Equal("Bounty Hunt", declaration.view.textTitle.text);
			declaration.OnActionButtonClick();
			AcceptPrompt(session, "WarDeclarationPanelConfirmationPromptPopUp");

			TournamentHomePanelView home = Pane<TournamentHomePanel>(warPanel).view;
			session.RunUntil(() => home.gameObject.activeInHierarchy && home.textTimeLeft.text != string.Empty);
			Assert.Equal("tournament_1", guild.Participation.TournamentId);
			Assert.Equal("0", home.textScore.text);
			// A week-long registration shows either exactly 168h:00m or 167h with some minutes
			// left.
			Assert.Matches("^(167h:|168h:00m)", home.textTimeLeft.text);
			TournamentRewardView[] tiers = home.rewardContainer.GetComponentsInChildren<TournamentRewardView>();
			// Tiers are checked in the order the reward views are laid out.
			Assert.Equal(new[] { "600", "300", "100" }, tiers.Select(tier => tier.textScore.text));
			Assert.Equal("10 Cobalt\n500 Oil", tiers[1].textContent.text);
			Assert.Equal(new[] { true, false, false }, tiers.Select(tier => tier.goldenBackground.activeSelf));
			AssertNoWarFault();
		}
	}

	public static void TournamentCaptures()
	{
		// The guild registered in tournament_1 at midday of its first day.
		using (GameSession session = new GameSession(serverOptions: "--clock 2030-01-01T12:00:00"))
		{
			GuildState guild = CreateGuild(session, "Wolves");
			UserState member = JoinGuild(session, guild, GuildServices.ROLE_BASIC, session.Server.State.Now.AddDays(-1));
			// The participation is set directly on the server with the current server time, so no
			// registration happens through the UI.
			guild.Participation = new ParticipationState { Id = ServerState.NewId(), TournamentId = "tournament_1", CreationDate = session.Server.State.Now };
			StartAsOwner(session, guild);

			// Each win captures the tournament outlaw of m_1_1's last wave, 10 or 25 points, until the score reaches the first tier's 100.
			int score = 0;
			// The loop stops at the first total of 100 or more. For example, four 25-point wins
			// give exactly 100, while 25, 25, 25, 10, 25 gives 110.
			while (score < 100)
			{
				SMDropPoolOutlaw outlaw = WinMission(session, "m_1_1").GetDropPoolOutlaws("m_1_1_enc_2").Last();
				Assert.NotNull(outlaw._tournamentOutlaw);
				score += outlaw._tournamentOutlaw.rewardedCurrency;
			}
			PaneNavigator.Instance.RequestPane(new PaneRequest("war_panel", null));
			TournamentHomePanelView home = Pane<TournamentHomePanel>(GuildWarPanel()).view;
			session.RunUntil(() => home.gameObject.activeInHierarchy);
			// The home pane must show the exact sum of the captured outlaws' points, not just 100.
			Assert.Equal(score.ToString(), home.textScore.text);
			// Crossing 100 marks only the first tier as rewarded.
			Assert.Equal(1, AppModel.Instance._User.Guild.Participation.LastRewardedTier);
			// The basic member, not only the signed-in owner, receives the first tier's gift.
			Assert.Equal(new[] { "gift_oil_small" }, member.Gifts.Select(gift => gift.GiftItemId));
			AssertNoWarFault();
		}
	}

	public static void DeclareAlone()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			StartAsOwner(session, guild);

			WarDeclarationPanel declaration = OpenWarDeclaration();
			declaration.OnActionButtonClick();
			AcceptPrompt(session, "WarDeclarationPanelConfirmationPromptPopUp");
			// With no guild marked Match, the declaration leaves this guild waiting instead of
			// starting a war.
			session.RunUntil(() => declaration.view.textMessage.text == "Looking for opponents...");
			Assert.True(guild.Match);
			Assert.Null(guild.Warfare);
			Assert.False(declaration.view.actionButton.interactable);
		}
	}

	public static void DeclareAsBasicMember()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			UserState member = JoinGuild(session, guild, GuildServices.ROLE_BASIC, session.Server.State.Now.AddDays(-1));
			StartAs(session, member.Id);

			// Asserted without waiting: the error pop-up is already up right after the click, and
			// no confirmation prompt follows.
			OpenWarDeclaration().OnActionButtonClick();
			Assert.Equal("Only the guild leader can declare war.", Find<PromptPopUpView>("ErrorPopUp").textContent.text);
			Assert.Null(Find<PromptPopUpView>("WarDeclarationPanelConfirmationPromptPopUp"));
		}
	}

	public static void DeclareForGuildGone()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			bool refreshed = false;
			// Registered before the start so that the refresh that follows the failed declaration
			// is seen.
			EventManager.AddListener(GuildEvent.GUILD_REFRESH, (source, data) => refreshed = true);
			StartAsOwner(session, guild);

			WarDeclarationPanel declaration = OpenWarDeclaration();
			lock (session.Server.State)
			{
				// Removed after the pane is open, so the game still shows the guild while the
				// server no longer has it.
				session.Server.State.Guilds.Remove(guild.Id);
			}
			declaration.OnActionButtonClick();
			AcceptPrompt(session, "WarDeclarationPanelConfirmationPromptPopUp");
			// The declaration fails, the game refreshes the guild, and an error pop-up remains.
			session.RunUntil(() => refreshed);
			Assert.NotNull(Find<PromptPopUpView>("ErrorPopUp"));
		}
	}

	public static void LatecomerPopUp()
	{
		using (GameSession session = new GameSession())
		{
			GuildState guild = CreateGuild(session, "Wolves");
			WarfareState warfare = WarServices.StartWarfare(session.Server.State, "war_1", new[] { guild, CreateGuild(session, "Ravens") });
			// The day's war ends in two seconds; the member joined in its first minute.
			warfare.CreationDate = warfare.CreationDate.AddDays(-1).AddSeconds(2);
			// One minute after the war's creation, so the member joined while the war was running.
			UserState member = JoinGuild(session, guild, GuildServices.ROLE_BASIC, warfare.CreationDate.AddMinutes(1));
			AppModel.Instance.AdminModel.updatePollingFrequency = 0.5f;
			StartAs(session, member.Id);

			session.RunUntil(() => PopUps("WarEndedLatecomerPopUp") == 1);
			// The latecomer sees neither the started nor the ended pop-up.
			Assert.Equal(0, PopUps("WarStartedPopUp") + PopUps("WarEndedPopUp"));
		}
	}

	public static void AwayOwner()
	{
		using (GameSession session = new GameSession())
		{
			// The first owner declares and goes away; the second declares and their war starts; ten days on, on the server's
			// clock, it is over (the owner's guild is a week old).
			GuildState guild = CreateGuild(session, "Wolves");
			// Ravens is listed first here, unlike the other scenarios, so Wolves is not the first
			// guild passed.
			WarServices.StartWarfare(session.Server.State, "war_1", new[] { CreateGuild(session, "Ravens"), guild });
			// Ten days on the server's clock carry the war well past its 24 hours before the owner
			// starts the game.
			session.Server.ApplyOptions("--clock " + session.Server.State.Now.AddDays(10).ToString("s"));
			AppModel.Instance.AdminModel.updatePollingFrequency = 0.5f;
			StartAsOwner(session, guild);

			// The ended pop-up appears once at this start, although the owner never saw the war
			// begin.
			session.RunUntil(() => PopUps("WarEndedPopUp") == 1);
		}
	}
}
