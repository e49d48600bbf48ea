/*
 * Plays battles through GameSession as a player would. Each scenario makes a server user with
 * BattleStart.NewUser, StartBattle takes it through the area into a mission and waits for the
 * first turn, and Act drags a path from BattleStart.FindDrag and waits until the battle waits
 * again or has ended. The asserts then compare several things that should agree after each server
 * call: the battle's grid and views, the pop-ups found by name under the battle view or
 * App.RootCanvas, the server's GameServerStub.UserState and AppModel.Instance._User. Act and
 * WaitForTurn only make sense once StartBattle, or LoadMission and a WaitForTurn, has reached
 * WAITING_FOR_ACTION.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// The BATTLE scene: matches, abilities, enemy turns, defeat and continue, victory, leaving.
public class BattleTests
{
	// The elements of the squad outlaw_blaze, outlaw_tide, outlaw_thorn.
	private static readonly string[] SquadElements = { "element_fire", "element_water", "element_plant" };

	/// <summary>
	/// Each fact only passes this type and the scenario's nameof to Isolated.Run, so the scenarios
	/// are public static methods, and renaming one keeps its fact pointing at it.
	/// </summary>
	[Fact] public void AMatchRemovesItemsRefillsAndMakesTheSquadAttack() { Isolated.Run(typeof(BattleTests), nameof(Match)); }
	[Fact] public void AChargedActiveAbilityConvertsItems() { Isolated.Run(typeof(BattleTests), nameof(ActiveAbility)); }
	[Fact] public void EnemiesAttackOnTheirTurnsAndAContinueAfterDefeatCostsCobalt() { Isolated.Run(typeof(BattleTests), nameof(DefeatAndContinue)); }
	[Fact] public void WithTooLittleCobaltTheDefeatOffersTheShop() { Isolated.Run(typeof(BattleTests), nameof(DefeatWithoutCobalt)); }
	[Fact] public void KillingEveryEnemyCompletesTheMissionWithItsRewards() { Isolated.Run(typeof(BattleTests), nameof(Victory)); }
	[Fact] public void LeavingThroughTheExitPopUpEndsTheMissionAndReturnsToTheArea() { Isolated.Run(typeof(BattleTests), nameof(Leave)); }
	[Fact] public void GivingUpAWaveLostOnTimeKeepsTheFinishedWavesDropsAndTheMapShowsTheLoss() { Isolated.Run(typeof(BattleTests), nameof(GiveUp)); }
	[Fact] public void AContinueTheServerRefusesEndsTheMissionWithAnError() { Isolated.Run(typeof(BattleTests), nameof(ContinueRefused)); }

	/// <summary>
	/// Reaches the area first, then starts the mission and runs the session until the first turn
	/// waits for input, so callers can drag at once.
	/// </summary>
	private static Battle StartBattle(GameSession session, GameServerStub.UserState user, string missionId)
	{
		BattleStart.StartToArea(session, user);
		Battle battle = BattleStart.StartMission(session, missionId);
		session.RunUntil(() => battle.State == BattleState.WAITING_FOR_ACTION);
		return battle;
	}

	private static void Act(GameSession session, Battle battle, List<int> path)
	{
		BattleStart.Drag(session, battle.gridView, path);
		// Checks that the drag was taken as a move; without it a drag that did nothing would pass
		// WaitForTurn at once, since WAITING_FOR_ACTION would still hold.
		Assert.Equal(BattleState.PERFORMING_ACTION, battle.State);
		WaitForTurn(session, battle);
	}

	private static void WaitForTurn(GameSession session, Battle battle)
	{
		// Also stops on DEFEAT and VICTORY, so a move that ends the battle does not wait for a
		// turn that never comes; the loops in Defeat and Victory rely on this.
		session.RunUntil(() => battle.State == BattleState.WAITING_FOR_ACTION || battle.State == BattleState.DEFEAT || battle.State == BattleState.VICTORY);
	}

	/// The view on the child of that name, or null when there is none.
	private static T Child<T>(Component parent, string name) where T : Component
	{
		// Only direct children are searched and the first with the name wins; a match without a T
		// also gives null.
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
			{
				return child.GetComponent<T>();
			}
		}
		return null;
	}

	public static void Match()
	{
		using (GameSession session = new GameSession())
		{
			// Three squad outlaws on m_1_1, whose first wave the next assert fixes as outlaw_thorn
			// then outlaw_spark.
			Battle battle = StartBattle(session, BattleStart.NewUser(session, "outlaw_blaze", "outlaw_tide", "outlaw_thorn"), "m_1_1");
			Assert.Equal(3, battle.OutlawGroup.Outlaws.Count);
			Assert.Equal(new[] { "outlaw_thorn", "outlaw_spark" }, battle.EnemyOutlawGroup.Outlaws.Select(enemy => enemy._Outlaw._Outlaw.Id));
			BattleEnemyOutlaw[] enemies = battle.EnemyOutlawGroup.Outlaws;
			// Enemy HP is summed before the drag, to show that the squad's attack lowered it.
			int enemyHP = enemies.Sum(enemy => enemy.HP);
			// A pointer press where nothing is hit only logs that; the pointer is released again
			// before the drag.
			GameHost.RunLine("@down 620 900");
			Assert.Contains("Pointer down at (620.0, 900.0, 0.0): nothing", session.Log);
			GameHost.RunLine("@up");

			// The asserts below expect this drag to clear at least six cells and to count a combo
			// of at least 2.
			BattleStart.Drag(session, battle.gridView, BattleStart.FindDrag(battle.grid, 2, SquadElements));
			// Counted right after the drag and before the turn ends, while cleared cells are still
			// empty; a cell counts only when both the model and the view hold nothing.
			int removed = 0;
			for (int column = 0; column < Grid.COLUMNS; column++)
			{
				for (int row = 0; row < Grid.ROWS; row++)
				{
					removed += battle.grid.GetItem(column, row) == GridItem.EMPTY && battle.gridView.GetItem(column, row) == null ? 1 : 0;
				}
			}
			WaitForTurn(session, battle);

			Assert.True(removed >= 6);
			Assert.True(enemies.Sum(enemy => enemy.HP) < enemyHP);
			// After the turn every cell is refilled, and each view shows the very model item at
			// its cell.
			for (int column = 0; column < Grid.COLUMNS; column++)
			{
				for (int row = 0; row < Grid.ROWS; row++)
				{
					Assert.NotEqual(GridItemType.EMPTY, battle.grid.GetItem(column, row)._Type);
					Assert.Same(battle.grid.GetItem(column, row), battle.gridView.GetItem(column, row).item);
				}
			}
			// The combo counter reads like "2x"; TrimEnd drops the trailing x, so "2x" parses to
			// 2.
			Assert.True(int.Parse(Child<Text>(battle.battleView.battleComboCounterView, "counterText").text.TrimEnd('x')) >= 2);
		}
	}

	private static int Count(Grid grid, string elementId)
	{
		int count = 0;
		for (int column = 0; column < Grid.COLUMNS; column++)
		{
			for (int row = 0; row < Grid.ROWS; row++)
			{
				// Only element items count; any other item, EMPTY ones included, fails the as-cast
				// and adds nothing.
				GridElementItem item = grid.GetItem(column, row) as GridElementItem;
				count += item != null && item.Element.Id == elementId ? 1 : 0;
			}
		}
		return count;
	}

	private static BattleActiveAbilityPopUpView TapOutlaw(GameSession session, Battle battle, int index)
	{
		// Presses down and up on the card by its object name and runs one frame for the pop-up to
		// open; the result is null when it did not open.
		BattleOutlawCardView card = battle.battleView.GetOutlawCardView(index);
		session.Press(card.name, "OnPointerDown");
		session.Press(card.name, "OnPointerUp");
		session.Run(GameSession.Frame);
		return Child<BattleActiveAbilityPopUpView>(battle.battleView, "BattleActiveAbilityPopUp");
	}

	// outlaw_thorn's aa_plant_growth turns volt and water items into plant ones; at ability level 3 it charges in 3 turns.
	public static void ActiveAbility()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_thorn");
			// Set on the server user before the battle starts, so the mission is loaded with it.
			user.Outlaws[0].AbilityLevel = 3;
			Battle battle = StartBattle(session, user, "m_1_1");
			BattleActiveAbilityPopUpView popUp = TapOutlaw(session, battle, 0);
			// Not yet charged: the active panel is hidden, and the pop-up shows the 3 turns left
			// as "x3".
			Assert.False(popUp.activePanel.activeSelf);
			Assert.Equal("x3", popUp.textTurnLeft.text);
			// Closed before dragging; then three moves charge the ability.
			popUp.OnCloseButtonClick();
			for (int turn = 0; turn < 3; turn++)
			{
				Act(session, battle, BattleStart.FindDrag(battle.grid, 1));
			}
			// Every volt, water and plant item is counted before the ability runs; afterwards all
			// of them should be plant, so the plant count must equal this sum.
			int plants = Count(battle.grid, "element_plant") + Count(battle.grid, "element_volt") + Count(battle.grid, "element_water");

			popUp = TapOutlaw(session, battle, 0);
			Assert.True(popUp.activePanel.activeSelf);
			popUp.OnRunButtonClick();
			// Waits until the battle waits for a move again, by which time the asserts expect the
			// grid converted.
			session.RunUntil(() => battle.State == BattleState.WAITING_FOR_ACTION);

			Assert.Equal(0, Count(battle.grid, "element_volt") + Count(battle.grid, "element_water"));
			Assert.Equal(plants, Count(battle.grid, "element_plant"));
			for (int column = 0; column < Grid.COLUMNS; column++)
			{
				for (int row = 0; row < Grid.ROWS; row++)
				{
					Assert.Same(battle.grid.GetItem(column, row), battle.gridView.GetItem(column, row).item);
				}
			}
			// Using the ability spends its charge.
			Assert.False(battle.OutlawGroup.GetOutlaw(0).IsActiveAbilityCharged);
		}
	}

	private static PromptPopUpView Prompt(string id)
	{
		// Prompt pop-ups sit under the root canvas's foreground, named by their id; null means the
		// prompt was not shown.
		return Child<PromptPopUpView>(App.RootCanvas.foreground, id);
	}

	// One outlaw_spark (280 HP) against m_2_3's first wave, two enemies attacking every second turn.
	private static Battle Defeat(GameSession session, Battle battle)
	{
		// Drags the path FindDrag finds with 0 every turn until the squad falls; Act's wait stops
		// on DEFEAT as well.
		while (battle.State != BattleState.DEFEAT)
		{
			Act(session, battle, BattleStart.FindDrag(battle.grid, 0));
		}
		// One frame for the defeat panel to appear before callers look it up; the battle is
		// returned so that calls can be chained.
		session.Run(GameSession.Frame);
		return battle;
	}

	public static void DefeatAndContinue()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_spark");
			Battle battle = StartBattle(session, user, "m_2_3");
			int hp = battle.OutlawGroup.TotalHP;
			// The enemies attack on every second turn, so the first move leaves the squad's HP
			// whole and the second lowers it.
			Act(session, battle, BattleStart.FindDrag(battle.grid, 0));
			Assert.Equal(hp, battle.OutlawGroup.TotalHP);
			Act(session, battle, BattleStart.FindDrag(battle.grid, 0));
			Assert.True(battle.OutlawGroup.TotalHP < hp);

			Defeat(session, battle);
			Assert.Equal(0, battle.OutlawGroup.TotalHP);
			// Read after the defeat and before the continue, so only the continue's cost is
			// measured.
			int cobalt = user.Cobalt;
			// Accepting on the defeat panel opens the confirmation prompt one frame later;
			// accepting that prompt asks the server and resumes the turn.
			Child<BattleDefeatPanelView>(battle.battleView, "BattleDefeatPanel").OnAcceptButtonClick();
			session.Run(GameSession.Frame);
			Prompt("ContinueForCobaltConfirmationPromptPopUpId").OnAcceptButtonClick();
			session.RunUntil(() => battle.State == BattleState.WAITING_FOR_ACTION);

			// The server user paid the admin model's continue cost, the game's user shows the same
			// cobalt, and the squad is back at full HP.
			int cost = AppModel.Instance.AdminModel.battleContinueCobaltCost;
			Assert.Equal(cobalt - cost, user.Cobalt);
			Assert.Equal(user.Cobalt, AppModel.Instance._User.Cobalt);
			Assert.Equal(hp, battle.OutlawGroup.TotalHP);
		}
	}

	public static void DefeatWithoutCobalt()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_spark");
			// One cobalt short of the continue cost, so no continue is offered.
			user.Cobalt = AppModel.Instance.AdminModel.battleContinueCobaltCost - 1;
			Battle battle = Defeat(session, StartBattle(session, user, "m_2_3"));
			Child<BattleDefeatPanelView>(battle.battleView, "BattleDefeatPanel").OnAcceptButtonClick();
			session.Run(GameSession.Frame);
			// Without the cobalt the confirmation never shows; the shop prompt does, and accepting
			// it opens the shop while the battle stays in DEFEAT.
			Assert.Null(Prompt("ContinueForCobaltConfirmationPromptPopUpId"));
			Prompt("GoToShopPromptPopUp").OnAcceptButtonClick();
			session.Run(GameSession.Frame);
			Assert.NotNull(Child<ShopPanel>(App.RootCanvas.background, "ShopPanel"));
			Assert.Equal(BattleState.DEFEAT, battle.State);
		}
	}

	// m_1_1 gives 20 XP; the drops are those the start service picked.
	public static void Victory()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_blaze", "outlaw_tide", "outlaw_thorn");
			// Every outlaw is raised to level 20 before the battle loads them.
			user.Outlaws.ForEach(outlaw => outlaw.Level = 20);
			// Oil and cobalt are read before the mission starts, so the asserts measure the
			// mission's rewards alone.
			int oil = user.Oil;
			int cobalt = user.Cobalt;
			Battle battle = StartBattle(session, user, "m_1_1");
			Mission mission = battle.Mission;
			while (battle.State != BattleState.VICTORY)
			{
				// Prefers the FindDrag calls on the left; each returns null when it finds no path,
				// and ?? then tries the next.
				Act(session, battle, BattleStart.FindDrag(battle.grid, 2, SquadElements) ?? BattleStart.FindDrag(battle.grid, 1, SquadElements) ?? BattleStart.FindDrag(battle.grid, 1) ?? BattleStart.FindDrag(battle.grid, 0));
			}
			// The victory object appears some time after the state changes, so the test waits for
			// it by name.
			session.RunUntil(() => GameObject.Find("BattleVictory") != null);

			// Each encounter's drop indexes pick outlaws from that encounter's drop pool; the ids
			// are listed in encounter order.
			List<string> drops = mission.Encounters.SelectMany(encounter => mission.GetOutlawDropIndexes(encounter.Id).Select(index => mission.GetDropPoolOutlaws(encounter.Id)[index]._dropOutlaw.Id)).ToList();
			Assert.Equal(drops.Count, mission.DropCount);
			Assert.Equal(20, user.Xp);
			Assert.Equal(oil + mission.Oil, user.Oil);
			Assert.Equal(cobalt + mission.Cobalt, user.Cobalt);
			// Dropped outlaws join after the three squad members, in that order.
			Assert.Equal(drops, user.Outlaws.Skip(3).Select(outlaw => outlaw.OutlawId));
			Assert.Contains("m_1_1", user.Missions);
			// The game's user must match the server's after the mission ends.
			Assert.Equal(20, AppModel.Instance._User.XP);
			Assert.Equal(user.Oil, AppModel.Instance._User.Oil);
			Assert.Equal(user.Outlaws.Count, AppModel.Instance._User.Outlaws.Count);

			// Pressing OK on the victory screen leads to the area scene, which gets a
			// BattleVictory as scene data.
			GameObject.Find("BattleVictory").SendMessage("OnOkClick");
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
			BattleVictory victory = Assert.IsType<BattleVictory>(AppModel.Instance.SceneData);
			Assert.Same(mission, victory._Mission);
			// A new user had no XP before this mission.
			Assert.Equal(0, victory.PreviousUserXP);
			AreaView area = Object.FindObjectOfType<AreaSceneRoot>().areaView;
			session.RunUntil(() => Child<VictoryPanelView>(area, "AreaVictoryPanel") != null);
			VictoryPanelView panel = Child<VictoryPanelView>(area, "AreaVictoryPanel");
			// The XP can shows "XP"; the oil can exists only when the mission gives oil, and then
			// reads "+" and the amount, so ?. turns a missing can into null.
			Assert.Equal("XP", Child<CanView>(Child<Transform>(panel, "canViewContainer"), "Shared/CanXP").Content);
			Assert.Equal(mission.Oil > 0 ? "+" + mission.Oil : null, Child<CanView>(Child<Transform>(panel, "canViewContainer"), "Shared/CanOil")?.Content);
			// One coffin per dropped outlaw.
			Assert.Equal(drops.Count, Child<Transform>(panel, "coffinViewContainer").childCount);
		}
	}

	public static void Leave()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_blaze", "outlaw_tide", "outlaw_thorn");
			int oil = user.Oil;
			Battle battle = StartBattle(session, user, "m_1_1");
			// One move before leaving, so the mission is under way.
			Act(session, battle, BattleStart.FindDrag(battle.grid, 1));

			// The menu button opens the exit pop-up, and dragging stays off while it shows.
			BattleSceneRoot.instance.OnMenuButtonClick();
			BattleExitPopUpView popUp = Child<BattleExitPopUpView>(App.RootCanvas.background, "BattleExitPopUp");
			Assert.Equal(LocalisationManager.Get("exit_mission"), popUp.textHeader.text);
			Assert.False(GridView.IsDragEnabled);
			popUp.OnAcceptButtonClick();
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
			// The server clears the started mission on leaving; this is waited for apart from the
			// scene load.
			session.RunUntil(() => user.StartedMission == null);

			// Leaving brings no scene data, no outlaws and no oil.
			Assert.Null(AppModel.Instance.SceneData);
			Assert.Equal(3, user.Outlaws.Count);
			Assert.Equal(oil, user.Oil);
		}
	}

	// m_1_1 started with the first enemy of each wave dropping; the first wave is beaten (outlaw_thorn, 20 oil), the boss wave's 90 s run out.
	public static void GiveUp()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_blaze", "outlaw_tide", "outlaw_thorn");
			user.Outlaws.ForEach(outlaw => outlaw.Level = 20);
			// Marks the tutorial done on the server before the game starts.
			GameServerStub.AreaServices.CompleteTutorial(session.Server.State, user);
			int oil = user.Oil;
			BattleStart.StartToArea(session, user);
			Battle battle = BattleStart.LoadMission(session, user, "m_1_1", 0);
			WaitForTurn(session, battle);
			// Half the first wave's time is spent before any move.
			session.Run(battle.Mission.CurrentEncounter.time / 2f);
			// Moves until the first wave is beaten and the mission goes on to the next encounter.
			while (battle.Mission.CurrentEncounterIndex == 0)
			{
				Act(session, battle, BattleStart.FindDrag(battle.grid, 1, SquadElements) ?? BattleStart.FindDrag(battle.grid, 0));
			}
			// The second wave's time starts anew, not from the time spent on the first.
			WaitForTurn(session, battle);
			// With the boss wave's 90 s this spends 46 s, and the move after it must still leave
			// the turn open.
			session.Run(battle.Mission.CurrentEncounter.time / 2f + 1f);
			Act(session, battle, BattleStart.FindDrag(battle.grid, 0));
			Assert.Equal(BattleState.WAITING_FOR_ACTION, battle.State);
			// A full wave's time more runs the clock out, so the next move ends in DEFEAT.
			session.Run(battle.Mission.CurrentEncounter.time);
			Act(session, battle, BattleStart.FindDrag(battle.grid, 0));
			Assert.Equal(BattleState.DEFEAT, battle.State);

			session.Run(GameSession.Frame);
			// Cancel declines the continue and shows the game-over screen, whose OK goes back to
			// the area.
			Child<BattleDefeatPanelView>(battle.battleView, "BattleDefeatPanel").OnCancelButtonClick();
			session.Run(GameSession.Frame);
			GameObject.Find("BattleGameOver").SendMessage("OnOkClick");
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);

			// A lost mission hands the area a BattleLoss, yet the beaten wave's drop and oil stay
			// with the user.
			Assert.IsType<BattleLoss>(AppModel.Instance.SceneData);
			Assert.Equal(new[] { "outlaw_thorn" }, user.Outlaws.Skip(3).Select(outlaw => outlaw.OutlawId));
			Assert.Equal(oil + 20, user.Oil);
			// The loss is counted, and m_1_1 is not marked completed.
			Assert.Equal(1, user.ConsecutiveLoses);
			Assert.Empty(user.Missions.Where(mission => mission == "m_1_1"));
			AreaView area = Object.FindObjectOfType<AreaSceneRoot>().areaView;
			session.RunUntil(() => Child<VictoryPanelView>(area, "AreaLossPanel") != null);
			VictoryPanelView panel = Child<VictoryPanelView>(area, "AreaLossPanel");
			// The title is searched among inactive texts too, and exactly one must be named
			// titleText.
			Assert.Equal(LocalisationManager.Get("victory_panel_lose_title"), panel.GetComponentsInChildren<Text>(true).Single(text => text.name == "titleText").text);
			panel.OnCloseButtonClick();
			// Gives the panel time to close before the map is read.
			session.Run(1.5f);
			MissionFlag[] flags = area.GetComponentsInChildren<MissionFlag>(true).Where(flag => flag.MissionData != null).ToArray();
			// Only flags with mission data are checked: m_1_1 stays unlocked and m_1_2 stays
			// locked.
			Assert.True(flags.Single(flag => flag.name == "m_1_1").MissionData.Unlocked);
			Assert.False(flags.Single(flag => flag.name == "m_1_2").MissionData.Unlocked);
		}
	}

	// The server's user spent its cobalt elsewhere; the game still shows the cobalt it had.
	public static void ContinueRefused()
	{
		using (GameSession session = new GameSession())
		{
			GameServerStub.UserState user = BattleStart.NewUser(session, "outlaw_spark");
			Battle battle = StartBattle(session, user, "m_2_3");
			// Changed under a lock on the server state, the same lock GuildTests takes when it
			// changes server data after the game has started.
			lock (session.Server.State)
			{
				// Set after the battle started, so the game still holds the old cobalt and offers
				// the continue, which the server then turns down.
				user.Cobalt = 0;
			}
			Defeat(session, battle);
			Child<BattleDefeatPanelView>(battle.battleView, "BattleDefeatPanel").OnAcceptButtonClick();
			session.Run(GameSession.Frame);
			Prompt("ContinueForCobaltConfirmationPromptPopUpId").OnAcceptButtonClick();
			// The refused continue ends the mission and returns to the area, where the error
			// prompt shows.
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);

			Assert.Equal(LocalisationManager.Get("non_fatal_error"), Prompt("ErrorPopUp").textContent.text);
		}
	}
}
