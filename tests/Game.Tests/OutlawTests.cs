/*
 * Drives the game end to end through a GameSession. Each fact hands its private scenario to
 * Isolated.Run by type and method name. The scenario seeds the server in a StartInArea callback,
 * moves between scenes by pressing named objects or calling scene-root handlers, and advances time
 * with Run and RunUntil. Assertions read both the client model (AppModel.Instance._User) and the
 * server-side UserState captured in the callback, so each change must reach both. Award, Cards and
 * SortKey are shared by every scenario.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Outlaws: the OUTLAW scene's list, sorting, info panel, selling, slots and forge; the SQUAD and EVOLUTION scenes.
public class OutlawTests
{
	/// <summary>
	/// Isolated.Run finds the scenario by its class and name, so the scenario must stay a static
	/// method called exactly that.
	/// </summary>
	[Fact] public void OutlawsAreListedSortedByEachOptionAndHeldCardShowsInfo() { Isolated.Run(typeof(OutlawTests), nameof(ListSortAndHold)); }

	private static void ListSortAndHold()
	{
		// The five outlaws have distinct levels, and two of them are squad members, so both the
		// Rank order and the default squad-first order are actually tested.
		using (GameSession session = StartInArea((server, user) =>
		{
			Award(server, user, "outlaw_blaze", true).Level = 5;
			Award(server, user, "outlaw_cinder").Level = 2;
			Award(server, user, "outlaw_surge").Level = 1;
			Award(server, user, "outlaw_tide").Level = 8;
			Award(server, user, "outlaw_thorn", true).Level = 3;
		}))
		{
			OutlawSceneRoot root = GoToOutlaws(session);
			Assert.Equal(5, Cards(root).Count);

			// Each pass sets the option as the current one, so the next pass's toggle check sees
			// the previous option still selected.
			foreach (OutlawSortingOption option in Enum.GetValues(typeof(OutlawSortingOption)))
			{
				session.Press("OutlawSceneRoot", "OnSortingPressed");
				session.Run(0.1f);
				// The sorting panel lists a toggle for each option, the current one on; the user presses the option's and closes.
				Toggle[] toggles = UnityEngine.Object.FindObjectOfType<OutlawSortingPopUpView>().GetComponentsInChildren<Toggle>();
				Assert.Equal(Enum.GetValues(typeof(OutlawSortingOption)).Length, toggles.Length);
				// Exactly one toggle may be on. Its name must be "SortBy" plus the option
				// currently stored in OutlawOptionsManager.
				Assert.Equal(new[] { "SortBy" + OutlawOptionsManager.CurrentSortingOption }, toggles.Where(t => t.isOn).Select(t => t.name));
				session.Press("SortBy" + option);
				session.Press("OutlawSortingPanel", "OnToggleSelected", "true");
				session.Press("OutlawSortingPanel", "OnClosePressed");
				session.Run(0.1f);

				List<UserOutlaw> order = Cards(root).Select(card => card.CustomData as UserOutlaw).ToList();
				for (int i = 1; i < order.Count; i++)
				{
					// Only neighbouring pairs are compared, and ties pass with <= 0, so outlaws
					// with equal keys may appear in either order.
					Assert.True(SortKey(option, order[i - 1]).CompareTo(SortKey(option, order[i])) <= 0, option + " order");
				}
			}

			OutlawCardView held = Cards(root).First(card => (card.CustomData as UserOutlaw).Outlaw.Id == "outlaw_tide");
			// The card gets a pointer down and no release. Running 0.6 s counts as the hold that
			// opens the info panel.
			session.Press(held.name, "OnPointerDown");
			session.Run(0.6f);
			OutlawInfoPanel panel = UnityEngine.Object.FindObjectOfType<OutlawInfoPanel>();
			Assert.Equal("Tide", panel.nameText.text);
			Assert.Equal("Lv 8", panel.levelText.text);

			bool closed = false;
			// The listener is added before the close, and the flag is checked with no Run in
			// between. So OnCloseButtonClick must raise the event at once.
			EventManager.AddListener(AppViewEvent.OUTLAW_INFO_PANEL_CLOSE, (source, data) => closed = true);
			panel.OnCloseButtonClick();
			Assert.True(closed);
		}
	}

	[Fact] public void SellingGivesOilAndFreesSpaceButSquadOutlawsAreNotForSale() { Isolated.Run(typeof(OutlawTests), nameof(Sell)); }

	private static void Sell()
	{
		// This captures the server's own UserState, so the test can check what the server stored
		// and not only the client copy.
		UserState stored = null;
		using (GameSession session = StartInArea((server, user) =>
		{
			stored = user;
			Award(server, user, "outlaw_blaze", true);
			Award(server, user, "outlaw_cinder").Level = 3;
		}))
		{
			OutlawSceneRoot root = GoToOutlaws(session);
			User user = AppModel.Instance._User;

			// Blaze is in the squad, so its toolbox offers forging but no selling. A blackout
			// click dismisses the toolbox before the next card is tapped.
			Tap(session, Cards(root).First(card => (card.CustomData as UserOutlaw).Outlaw.Id == "outlaw_blaze"));
			Assert.NotNull(GameObject.Find("OUTLAW_OPTION_FORGE"));
			Assert.Null(GameObject.Find("OUTLAW_OPTION_SELL"));
			UnityEngine.Object.FindObjectOfType<ToolboxPopUpView>().OnBlackoutClick();
			session.Run(1f);

			Tap(session, Cards(root).First(card => (card.CustomData as UserOutlaw).Outlaw.Id == "outlaw_cinder"));
			session.Press("OUTLAW_OPTION_SELL");
			UnityEngine.Object.FindObjectOfType<PromptPopUpView>().OnAcceptButtonClick();
			// The wait lasts until the client model drops to one outlaw. The extra 0.2 s lets the
			// list redraw before its cards are read.
			session.RunUntil(() => user.Outlaws.Count == 1);
			session.Run(0.2f);

			// Starting oil 500 plus 250 per level of cinder: 500 + 250 × 3 = 1250, on both client
			// and server.
			Assert.Equal(500 + 250 * 3, user.Oil);
			Assert.Equal(500 + 250 * 3, stored.Oil);
			Assert.Equal("outlaw_blaze", (Cards(root).Single().CustomData as UserOutlaw).Outlaw.Id);
			// One outlaw is left, out of the new user's 25 slots.
			Assert.Equal("1/25", root.outlawView.textSlot.text);
		}
	}

	[Fact] public void ANewUserBuysSlotAfterSlotUntilItCannotAffordTheNext() { Isolated.Run(typeof(OutlawTests), nameof(BuySlot)); }

	private static void BuySlot()
	{
		UserState stored = null;
		using (GameSession session = StartInArea((server, user) =>
		{
			stored = user;
			Award(server, user, "outlaw_blaze", true);
		}))
		{
			User user = AppModel.Instance._User;
			Opencoding.Console.DebugConsole.RunCommand("AddUserOil 2500");
			// 500 starting oil plus the 2500 added gives 3000. Waiting on the server's value makes
			// sure the oil is there before any purchase.
			session.RunUntil(() => stored.Oil == 3000);
			OutlawSceneRoot root = GoToOutlaws(session);

			// 30 and 35 slots for 1000 and 2000 oil, 40 for 10 cobalt; the 20 cobalt of 45 are more than the user has left.
			while (root.outlawView.buySlotButton.interactable)
			{
				// The slot count is read before each purchase, and the wait expects exactly five
				// more. A purchase that adds any other amount would leave RunUntil waiting.
				int slots = user.Slots;
				root.OnBuySlotButtonClick();
				UnityEngine.Object.FindObjectOfType<PromptPopUpView>().OnAcceptButtonClick();
				session.RunUntil(() => user.Slots == slots + 5);
			}
			// 25 + 5 × 3 = 40 slots. Oil: 3000 − 1000 − 2000 = 0. Cobalt: 10 are left after the 10
			// spent on the third purchase.
			Assert.Equal(40, stored.Slots);
			Assert.Equal(0, stored.Oil);
			Assert.Equal(10, stored.Cobalt);
			Assert.Equal("1/40", root.outlawView.textSlot.text);
		}
	}

	[Fact] public void SettingTheSquadKeepsLeaderAndMembersAndWarnsOverTheCostLimit() { Isolated.Run(typeof(OutlawTests), nameof(SetSquad)); }

	private static void SetSquad()
	{
		UserState stored = null;
		Dictionary<string, string> ids = new Dictionary<string, string>();
		using (GameSession session = StartInArea((server, user) =>
		{
			stored = user;
			// Only blaze and surge go into the squad, with blaze added first as leader. The ids
			// map keeps each user outlaw id, because the squad view looks up its cards by that id.
			foreach (string outlaw in new string[] { "outlaw_blaze", "outlaw_surge", "outlaw_shade", "outlaw_cinder", "outlaw_riptide", "outlaw_tide" })
			{
				ids[outlaw] = Award(server, user, outlaw, outlaw == "outlaw_blaze" || outlaw == "outlaw_surge").Id;
			}
		}))
		{
			GoToManagement(session);
			bool ready = false;
			EventManager.AddListener(AppEvent.SQUAD_SCENE_READY, (source, data) => ready = true);
			UnityEngine.Object.FindObjectOfType<ManagementSceneRoot>().OnSquadButtonClick();
			session.RunUntil(() => ready);
			SquadSceneRoot root = UnityEngine.Object.FindObjectOfType<SquadSceneRoot>();
			SquadView view = root.squadView;

			// The leader leaves, surge (cost 7) leads; then shade 8, cinder 5 and riptide 5 fill the 25 of level 1.
			session.Press(view.GetSquadOutlawCardView(ids["outlaw_blaze"]).name);
			foreach (string outlaw in new string[] { "outlaw_shade", "outlaw_cinder", "outlaw_riptide" })
			{
				session.Press(view.GetOutlawCardView(ids[outlaw]).name);
			}
			// 7 + 8 + 5 + 5 = 25 fits the level-1 limit, so no warning yet. Adding tide goes over,
			// which raises the warning and keeps tide out of the squad.
			Assert.False(view.squadCostWarningPopUpView.gameObject.activeSelf);
			session.Press(view.GetOutlawCardView(ids["outlaw_tide"]).name);
			Assert.True(view.squadCostWarningPopUpView.gameObject.activeSelf);

			// The squad is checked only after returning to MANAGEMENT, on the server and on the
			// client alike, in order.
			root.OnBackButtonClick();
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.MANAGEMENT);

			string[] squad = { ids["outlaw_surge"], ids["outlaw_shade"], ids["outlaw_cinder"], ids["outlaw_riptide"] };
			Assert.Equal(squad, stored.Squad);
			Assert.Equal(squad, AppModel.Instance._User.Squad.Select(member => member.Id));
			Assert.True(stored.FirstSquadSet);
		}
	}

	[Fact] public void EvolvingWithTheRequiredOutlawsReplacesThemByTheProduct() { Isolated.Run(typeof(OutlawTests), nameof(Evolve)); }

	private static void Evolve()
	{
		UserState stored = null;
		string evolvedId = null;
		using (GameSession session = StartInArea((server, user) =>
		{
			stored = user;
			// The squad blaze is the one evolved. The two spare blazes are the required outlaws,
			// and tide is not used.
			evolvedId = Award(server, user, "outlaw_blaze", true).Id;
			Award(server, user, "outlaw_blaze");
			Award(server, user, "outlaw_blaze");
			Award(server, user, "outlaw_tide");
		}))
		{
			GoToEvolution(session, evolvedId);

			UnityEngine.Object.FindObjectOfType<EvolutionSceneRoot>().OnEvolveButtonClick();
			session.RunUntil(() => UnityEngine.Object.FindObjectOfType<OutlawInfoPanel>() != null);

			OutlawInfoPanel panel = UnityEngine.Object.FindObjectOfType<OutlawInfoPanel>();
			Assert.Equal("Inferno", panel.nameText.text);
			Assert.True(panel.newOutlawIndicator.activeSelf);
			// The evolved outlaw keeps its user outlaw id and its squad place, with inferno as its
			// definition. The two spent blazes are gone.
			Assert.Equal(new string[] { "outlaw_inferno", "outlaw_tide" }, stored.Outlaws.Select(outlaw => outlaw.OutlawId));
			Assert.Equal(new string[] { evolvedId }, stored.Squad);
			Assert.Equal("outlaw_inferno", AppModel.Instance._User.Squad[0].Outlaw.Id);
		}
	}

	[Fact] public void RequiredOutlawsInTheSquadAreNotSpentOnAnEvolution() { Isolated.Run(typeof(OutlawTests), nameof(EvolveWithSquadOnly)); }

	private static void EvolveWithSquadOnly()
	{
		UserState stored = null;
		string evolvedId = null;
		using (GameSession session = StartInArea((server, user) =>
		{
			stored = user;
			// Two of the three blazes are squad members, so only one blaze can be spent, and the
			// evolve button stays disabled.
			evolvedId = Award(server, user, "outlaw_blaze", true).Id;
			Award(server, user, "outlaw_blaze", true);
			Award(server, user, "outlaw_blaze");
		}))
		{
			GoToEvolution(session, evolvedId);
			EvolutionSceneRoot root = UnityEngine.Object.FindObjectOfType<EvolutionSceneRoot>();
			Assert.False(root.evolutionView.evolveButton.interactable);

			// Clicking the handler directly, past the disabled button, must still leave all three
			// blazes in place.
			root.OnEvolveButtonClick();
			session.Run(1f);
			Assert.Equal(3, stored.Outlaws.Count(outlaw => outlaw.OutlawId == "outlaw_blaze"));
		}
	}

	[Fact] public void ForgingAnOutlawFromSpentOutlawsBuildsItUp() { Isolated.Run(typeof(OutlawTests), nameof(Forge)); }

	private static void Forge()
	{
		UserState stored = null;
		string builtId = null;
		using (GameSession session = StartInArea((server, user) =>
		{
			stored = user;
			builtId = Award(server, user, "outlaw_blaze", true).Id;
			Award(server, user, "outlaw_tide");
			// At level 6 thorn costs more to forge than the 500 oil the user has.
			Award(server, user, "outlaw_thorn").Level = 6;
		}))
		{
			OutlawSceneRoot root = GoToOutlaws(session);
			User user = AppModel.Instance._User;

			// Forging thorn at level 6 costs more oil than the user has: the option warns, and the next tap opens the toolbox again.
			OutlawCardView thorn = Cards(root).First(card => (card.CustomData as UserOutlaw).Outlaw.Id == "outlaw_thorn");
			Tap(session, thorn);
			session.Press("OUTLAW_OPTION_FORGE");
			session.Run(1f);
			// Accepting the warning prompt must leave the card tappable. Tapping it again reopens
			// the toolbox with the forge option.
			session.Press("AppPromptPopUp", "OnAcceptButtonClick");
			session.Run(1f);
			Tap(session, thorn);
			Assert.NotNull(GameObject.Find("OUTLAW_OPTION_FORGE"));
			UnityEngine.Object.FindObjectOfType<ToolboxPopUpView>().OnBlackoutClick();
			session.Run(1f);

			Tap(session, Cards(root).First(card => (card.CustomData as UserOutlaw).Id == builtId));
			session.Press("OUTLAW_OPTION_FORGE");
			session.Run(1f);
			// With blaze opened for forging, tapping tide picks it as the outlaw to spend.
			Tap(session, Cards(root).First(card => (card.CustomData as UserOutlaw).Outlaw.Id == "outlaw_tide"));

			// The oil was spent on another device: the build fails with an error, the scene takes taps again, and the next build completes once.
			int built = 0;
			EventManager.AddListener("ForgeEvent.OUTLAW_BUILT", (source, data) => built++);
			// The cut is made on the server only: 500 − 450 = 50, below the 100 the build costs.
			// The client still believes it can pay, and the server rejects the build.
			stored.Oil -= 450;
			root.OnForgeButtonClick();
			session.RunUntil(() => GameObject.Find("ErrorPopUp") != null);
			session.Press("ErrorPopUp", "OnAcceptButtonClick");
			session.Run(1f);
			// After the error, the user bar must no longer be disabled, or the scene would stay
			// blocked.
			Assert.False(UserBarView.Instance.Disabled);
			// 50 + 450 brings the server back to 500, enough for the retry.
			Opencoding.Console.DebugConsole.RunCommand("AddUserOil 450");
			session.Run(1f);
			root.OnForgeButtonClick();
			session.RunUntil(() => built > 0);
			// The 3 s after the first event give a duplicate build time to show up before the
			// count is checked.
			session.Run(3f);
			Assert.Equal(1, built);

			// Tide's 40 XP (xPWorthBase 40 at level 1) take blaze from level 1 to 5, for 100 oil.
			Assert.Equal(5, user.Outlaws[builtId].Level);
			Assert.Equal(5, stored.Outlaws.Single(outlaw => outlaw.Id == builtId).Level);
			// 500 − 100 = 400 after the successful build.
			Assert.Equal(400, stored.Oil);
			// Ids are sorted because the card order follows whatever sorting option the earlier
			// tests left. Tide, spent on the build, is gone.
			Assert.Equal(new string[] { "outlaw_blaze", "outlaw_thorn" }, Cards(root).Select(card => (card.CustomData as UserOutlaw).Outlaw.Id).OrderBy(id => id));
		}
	}

	/// The key each sorting option orders by, ascending: stats, level, rarity and space cost from the highest,
	/// element by id, and with no option the squad first, then element.
	private static string SortKey(OutlawSortingOption option, UserOutlaw userOutlaw)
	{
		// The stats are computed from the definition at the user outlaw's level and ability level,
		// so the key matches what the sort sees.
		Outlaw outlaw = new Outlaw(userOutlaw.Outlaw, userOutlaw.Level, userOutlaw.AbilityLevel);
		switch (option)
		{
			case OutlawSortingOption.Rank: return Descending(userOutlaw.Level);
			case OutlawSortingOption.Attack: return Descending(outlaw.Attack);
			case OutlawSortingOption.Defence: return Descending(outlaw.Defense);
			case OutlawSortingOption.Health: return Descending(outlaw.HP);
			case OutlawSortingOption.Recovery: return Descending(outlaw.Recovery);
			case OutlawSortingOption.Rarity: return Descending(userOutlaw.Outlaw.rarity);
			case OutlawSortingOption.SpaceCost: return Descending(userOutlaw.Outlaw.spaceCost);
			case OutlawSortingOption.Element: return userOutlaw.Outlaw._element.Id;
			// Squad members get "0" and the rest "1", so the squad comes first, then the element
			// id.
			default: return (AppModel.Instance._User.IsUserOutlawSquad(userOutlaw) ? "0" : "1") + userOutlaw.Outlaw._element.Id;
		}
	}

	private static string Descending(int value)
	{
		// For example, level 8 gives "099992" and level 5 gives "099995", so the higher value
		// sorts first by string comparison. This holds for values from 0 to 100000.
		return (100000 - value).ToString("D6");
	}

	////////////////////
	// HELPERS
	////////////////////

	/// A user with the tutorial done, set up on the server, logged in and landed on the AREA.
	private static GameSession StartInArea(Action<ServerState, UserState> setUp)
	{
		// The caller owns the session and disposes of it through a using block.
		GameSession session = new GameSession();
		session.StartInArea(setUp);
		return session;
	}

	/// From the AREA through the user bar's management button.
	private static void GoToManagement(GameSession session)
	{
		UserBarView.Instance.OnManagementButtonClick();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.MANAGEMENT);
		// The 0.2 s after loading lets the scene's objects settle before they are looked up.
		session.Run(0.2f);
	}

	/// From the AREA through the MANAGEMENT scene's outlaw button.
	private static OutlawSceneRoot GoToOutlaws(GameSession session)
	{
		GoToManagement(session);
		UnityEngine.Object.FindObjectOfType<ManagementSceneRoot>().OnOutlawButtonClick();
		// The listener can be added after the click, because the scene only becomes ready while
		// RunUntil advances the session.
		bool ready = false;
		EventManager.AddListener("AppEvent.OUTLAW_SCENE_READY", (source, data) => ready = true);
		session.RunUntil(() => ready);
		return UnityEngine.Object.FindObjectOfType<OutlawSceneRoot>();
	}

	/// The outlaw cards of the OUTLAW scene's list, in their order.
	private static List<OutlawCardView> Cards(OutlawSceneRoot root)
	{
		List<OutlawCardView> cards = new List<OutlawCardView>();
		foreach (Transform child in root.outlawView.outlawCardContainer)
		{
			// Only children named with the "OutlawCard_" prefix count, so other objects in the
			// container are skipped. Sibling order gives the display order.
			if (child.name.StartsWith("OutlawCard_"))
			{
				cards.Add(child.GetComponent<OutlawCardView>());
			}
		}
		return cards;
	}

	/// From the OUTLAW scene through the evolve button of the outlaw's toolbox.
	private static void GoToEvolution(GameSession session, string userOutlawId)
	{
		OutlawSceneRoot root = GoToOutlaws(session);
		Tap(session, Cards(root).First(card => (card.CustomData as UserOutlaw).Id == userOutlawId));
		bool ready = false;
		// The listener is added before the press, so the ready event is caught during the wait.
		EventManager.AddListener(AppEvent.EVOLUTION_SCENE_READY, (source, data) => ready = true);
		session.Press("OUTLAW_OPTION_EVOLVE");
		session.RunUntil(() => ready);
	}

	private static void Tap(GameSession session, OutlawCardView card)
	{
		// One second after pressing the card gives its toolbox time to open before its options are
		// looked up.
		session.Press(card.name);
		session.Run(1f);
	}

	private static UserOutlawState Award(ServerState server, UserState user, string outlawId, bool inSquad = false)
	{
		// The outlaw goes straight into the server state. Squad ids are appended in call order, so
		// the first squad award becomes the leader. The returned state lets callers set its Level
		// before login.
		UserOutlawState outlaw = server.AwardOutlaw(user, outlawId);
		if (inSquad)
		{
			user.Squad.Add(outlaw.Id);
		}
		return outlaw;
	}
}
