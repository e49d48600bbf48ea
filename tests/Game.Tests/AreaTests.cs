/*
 * Each job builds a GameSession, seeds the session's server state with users, outlaws and
 * completed missions, and only then starts the client. It drives the views by calling their
 * handlers directly or through SendMessage, advancing play with Run for a fixed time or RunUntil
 * for a condition. It then asserts on both the server's stored UserState and the client's AppModel
 * and views. The static areaReady flag is shared by the helpers: a listener on AREA_SCENE_READY
 * sets it, and WaitForArea clears it after each arrival so the next scene load can be awaited.
 */
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// The area map: the furthest area with its flags and clouds; a mission's info, leader, confirmation and start; the
/// energy refill; a new user's name, starter and tutorial; the victory and loss panels and what they unlock.
public class AreaTests
{
	/// <summary>
	/// Each fact passes this type and one job's name to Isolated.Run; nameof makes renaming a job
	/// without updating its fact a compile error.
	/// </summary>
	[Fact] public void MapOpensOnTheFurthestAreaWithFlagsAndLockedAreasUnderClouds() { Isolated.Run(typeof(AreaTests), nameof(MapOpens)); }
	[Fact] public void AcceptedMissionAsksForALeaderAndConfirmationThenLoadsTheBattle() { Isolated.Run(typeof(AreaTests), nameof(MissionStarts)); }
	[Fact] public void NewUserPicksANameAndAStarterAndIsLedToTheTutorialArea() { Isolated.Run(typeof(AreaTests), nameof(NewUser)); }
	[Fact] public void VictoryShowsThePanelAndUnlocksTheNextMission() { Isolated.Run(typeof(AreaTests), nameof(VictoryUnlocksMission)); }
	[Fact] public void TooLittleEnergyOffersTheRefillAndGoesOn() { Isolated.Run(typeof(AreaTests), nameof(EnergyRefill)); }
	[Fact] public void RefusedMissionStartShowsAnErrorAndGivesTheMapBack() { Isolated.Run(typeof(AreaTests), nameof(MissionStartRefused)); }
	[Fact] public void NameTheServerRefusesCanBeEnteredAgain() { Isolated.Run(typeof(AreaTests), nameof(NameRefused)); }
	[Fact] public void TutorialMissionVictoryCompletesTheTutorialAndOpensTheFirstArea() { Isolated.Run(typeof(AreaTests), nameof(TutorialCompletes)); }
	[Fact] public void VictoryInTheLastMissionOfAnAreaUnlocksTheNextArea() { Isolated.Run(typeof(AreaTests), nameof(VictoryUnlocksArea)); }
	[Fact] public void OutlawsOverTheSlotsWithTooLittleCobaltForASlotOfferTheShop() { Isolated.Run(typeof(AreaTests), nameof(SlotOverflowOffersShop)); }

	////////////////////
	// HELPERS
	////////////////////

	private static bool areaReady;

	/// A stored user past the tutorial, with outlaw_blaze leading the squad and the given missions complete.
	private static UserState AreaUser(GameSession session, params string[] missions)
	{
		// Everything here is written into server state before the session starts, so the client
		// finds a finished profile on its first load.
		UserState user = session.Server.State.CreateUser();
		user.Name = "Rook";
		user.NameSelected = true;
		user.StarterSelected = true;
		// Squad holds the Id of an owned outlaw returned by AwardOutlaw, not the outlaw kind;
		// NewUser reads it back the same way.
		user.Squad.Add(session.Server.State.AwardOutlaw(user, "outlaw_blaze").Id);
		// Completing the tutorial through the server's own service makes the map open on the
		// regular areas; TutorialCompletes leaves this out to get the tutorial area instead.
		AreaServices.CompleteTutorial(session.Server.State, user);
		// Missions lists completed mission ids; with "m_1_1" the furthest mission becomes m_1_2,
		// as MapOpens asserts.
		user.Missions.AddRange(missions);
		// The client is expected to sign in with this privateId; NewUser, which sets none, reads
		// the same key to find the user the client made.
		PlayerPrefs.SetString("privateId", user.PrivateId);
		return user;
	}

	private static void WaitForArea(GameSession session)
	{
		session.RunUntil(() => areaReady);
		// Clearing the flag at once makes a later call wait for the next AREA_SCENE_READY rather
		// than return on this one.
		areaReady = false;
		session.Run(0.5f);
	}

	private static void StartToArea(GameSession session)
	{
		areaReady = false;
		// Registered before session.Start so an area scene that becomes ready during start-up
		// still sets the flag.
		EventManager.AddListener("AppEvent.AREA_SCENE_READY", (source, data) => areaReady = true);
		session.Start();
		WaitForArea(session);
	}

	/// Plays the mission as the user does (its flag, the launch, the confirmation when one is asked for), wins it with the console's CompleteMission
	/// and presses OK on the victory screen.
	private static void WinMission(GameSession session, string missionId)
	{
		AcceptMission(session, missionId);
		// A confirmation is not asked for every time, so the wait ends on whichever comes first:
		// the panel, or the battle scene already loaded.
		session.RunUntil(() => Shown<MissionConfirmationPanelPopUpView>() != null || Engine.LoadedScene == (int)Scene.BATTLE);
		if (Shown<MissionConfirmationPanelPopUpView>() != null)
		{
			Shown<MissionConfirmationPanelPopUpView>().OnAcceptButtonClick();
		}
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.BATTLE && Battle.Instance != null && Battle.Instance.State == BattleState.WAITING_FOR_ACTION);
		// The command needs a battle waiting for the player's action. Its false result (unknown
		// command, bad arguments) is not checked here, so a failure surfaces only at the wait for
		// BattleVictory.
		Opencoding.Console.DebugConsole.RunCommand("CompleteMission");
		session.RunUntil(() => GameObject.Find("BattleVictory") != null);
		// SendMessage calls OnOkClick on the victory object's components, as its OK button would.
		GameObject.Find("BattleVictory").SendMessage("OnOkClick");
		WaitForArea(session);
	}

	private static AreaView Area
	{
		// Looked up on every use, so it is only valid while the area scene is loaded and always
		// reflects the current map.
		get { return Object.FindObjectOfType<AreaSceneRoot>().areaView; }
	}

	private static MapMissionRegion Region(string areaId)
	{
		// Single throws unless exactly one region matches, so a missing or doubled area fails the
		// test here.
		return Area.MissionAreas.Single(region => region.MissionRegionData.MissionAreaIdMatches(areaId));
	}

	private static MissionData Flag(string missionId)
	{
		// Inactive flags are included, and flags without MissionData are skipped; Single throws
		// unless exactly one flag carries the mission.
		return Area.GetComponentsInChildren<MissionFlag>(true).Single(flag => flag.MissionData != null && flag.MissionData.Mission.Id == missionId).MissionData;
	}

	private static string TextOf(Component view, string name)
	{
		// Matches the Text's GameObject name, inactive ones included; Single throws unless that
		// name is unique under the view.
		return view.GetComponentsInChildren<Text>(true).Single(text => text.name == name).text;
	}

	private static T Shown<T>() where T : Object
	{
		// Null when nothing of the type is found, which is what the RunUntil conditions poll on.
		return Object.FindObjectOfType<T>();
	}

	private static PromptPopUpView Prompt(string id)
	{
		// Null when no prompt has this Id, so the caller's OnAcceptButtonClick throws if the
		// expected prompt never appeared; two prompts with the same Id throw here.
		return Object.FindObjectsOfType<PromptPopUpView>().SingleOrDefault(prompt => prompt.Id == id);
	}

	/// Taps the mission's flag as a pointer does: down and up on it.
	private static void TapFlag(GameSession session, string missionId)
	{
		GameObject flag = GameObject.Find(missionId);
		// The flag reacts to the down and up pair as one tap; the short run after it lets the info
		// panel open.
		flag.SendMessage("OnFlagDown");
		flag.SendMessage("OnFlagUp");
		session.Run(0.2f);
	}

	/// Taps the mission's flag and accepts it in the info panel.
	private static void AcceptMission(GameSession session, string missionId)
	{
		TapFlag(session, missionId);
		// Assumes the tap opened the info panel; if it did not, Shown returns null and this line
		// throws.
		Shown<MissionInfoPanelView>().OnLaunchMissionClick();
		session.Run(0.5f);
	}

	////////////////////
	// JOBS
	////////////////////

	public static void MapOpens()
	{
		using (GameSession session = new GameSession())
		{
			UserState stored = AreaUser(session, "m_1_1");
			StartToArea(session);

			Assert.Equal("area_1", PlayerPrefs.GetString("furthest_mission_area"));
			Assert.Equal("m_1_2", PlayerPrefs.GetString("furthest_mission"));
			Assert.False(Region("area_1").MissionRegionData.Hidden);
			Assert.True(Region("area_2").MissionRegionData.Hidden);
			// The cloud over a locked area sits exactly on that area's region.
			Assert.Equal(Region("area_2").transform.position, Area.GetComponentInChildren<MapCloudView>().transform.position);
			Assert.True(Flag("m_1_1").Beaten);
			Assert.True(Flag("m_1_2").Unlocked && !Flag("m_1_2").Beaten);
			Assert.False(Flag("m_1_3").Unlocked);
			Assert.False(Flag("m_2_1").Unlocked);
			Assert.Equal("Rook", UserBarView.Instance.textUserName.text);
			// The user bar shows the stored energy as plain ToString text.
			Assert.Equal(stored.Energy.ToString(), UserBarView.Instance.textEnergy.text);
		}
	}

	public static void MissionStarts()
	{
		using (GameSession session = new GameSession())
		{
			// The rival is created first and is the only other user with a squad; the leader
			// offered below must be this user's outlaw.
			UserState rival = session.Server.State.CreateUser();
			rival.Name = "Rival";
			rival.Squad.Add(session.Server.State.AwardOutlaw(rival, "outlaw_surge").Id);
			UserState stored = AreaUser(session);
			StartToArea(session);

			TapFlag(session, "m_1_1");
			MissionInfoPanelView info = Shown<MissionInfoPanelView>();
			Assert.Equal(LocalisationManager.Get("m_1_1_name"), TextOf(info, "missionNameText"));
			info.OnLaunchMissionClick();
			session.RunUntil(() => Shown<ExternalLeaderView>() != null);
			ExternalLeaderView leader = Shown<ExternalLeaderView>();
			Assert.Equal("Rival", leader.Outlaw.UserName);

			leader.OnPointerClick();
			session.Run(0.2f);
			Shown<MissionConfirmationPanelPopUpView>().OnAcceptButtonClick();
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.BATTLE);

			// The battle scene receives the mission and the chosen external leader through
			// AppModel.SceneData.
			Dictionary<string, object> sceneData = (Dictionary<string, object>)AppModel.Instance.SceneData;
			Mission mission = (Mission)sceneData["mission"];
			Assert.Equal("m_1_1", mission.Id);
			Assert.Equal(new[] { "m_1_1_enc_1", "m_1_1_enc_2" }, mission.Encounters.Select(encounter => encounter.Id));
			Assert.Equal("dp_m_1_1_enc_1", mission.GetDropPoolOutlaws("m_1_1_enc_1")[0]._dropPool.Id);
			Assert.Equal("Rival", ((ExternalOutlaw)sceneData["externalLeader"]).UserName);
			// The start is recorded on the server's stored user: energy is taken and
			// StartedMission names the mission.
			Assert.Equal(20 - 3, stored.Energy);
			Assert.Equal("m_1_1", stored.StartedMission["mission"]);
		}
	}

	public static void NewUser()
	{
		using (GameSession session = new GameSession())
		{
			// No user is seeded, so the client creates one; by the time the name popup shows, that
			// user exists under the stored privateId.
			session.Start();
			session.RunUntil(() => Shown<NameEntryPopUpView>() != null);
			NameEntryPopUpView nameEntry = Shown<NameEntryPopUpView>();
			InputField input = nameEntry.GetComponentInChildren<InputField>(true);
			UserState stored = session.Server.State.Users[PlayerPrefs.GetString("privateId")];

			input.text = "";
			// The view's handlers are called by hand after each text change, because the stub
			// InputField's onValueChanged reaches only listeners added in code.
			nameEntry.OnUserNameInputFieldValueChange();
			nameEntry.OnUserNameInputFieldSubmit();
			session.Run(0.5f);
			// An empty name keeps the accept button disabled, and the submit leaves NameSelected
			// unset on the server.
			Assert.False(nameEntry.GetComponentsInChildren<Button>(true).Single(button => button.name == "acceptButton").interactable);
			Assert.False(stored.NameSelected);

			input.text = "Rook";
			nameEntry.OnUserNameInputFieldValueChange();
			nameEntry.OnAcceptButtonClick();
			session.RunUntil(() => Shown<StarterSelectionPopUpView>() != null);
			StarterSelectionButton[] starters = Shown<StarterSelectionPopUpView>().GetComponentsInChildren<StarterSelectionButton>(true);
			// Starter buttons are taken in child order; the second is expected to be outlaw_tide.
			Assert.Equal(LocalisationManager.Get("outlaw_tide_name"), starters[1].textName.text);

			starters[1].OnClick();
			areaReady = false;
			// This relies on the area scene becoming ready only while WaitForArea runs the
			// session, after the click.
			EventManager.AddListener("AppEvent.AREA_SCENE_READY", (source, data) => areaReady = true);
			WaitForArea(session);

			Assert.Equal("Rook", stored.Name);
			// The squad's first entry is an owned-outlaw Id; the matching outlaw's OutlawId is the
			// starter chosen.
			Assert.Equal("outlaw_tide", stored.Outlaws.Single(outlaw => outlaw.Id == stored.Squad[0]).OutlawId);
			Assert.Equal("Rook", AppModel.Instance._User.Name);
			Assert.False(Region("area_tutorial").MissionRegionData.Hidden);
			Assert.True(Region("area_1").MissionRegionData.Hidden);
			Assert.True(Flag("m_tutorial_1").Unlocked);
		}
	}

	public static void VictoryUnlocksMission()
	{
		using (GameSession session = new GameSession())
		{
			AreaUser(session);
			StartToArea(session);
			bool unlocked = false;
			// Registered before the win so the unlock animation's completion, which follows
			// closing the panel, is caught.
			EventManager.AddListener("AreaViewEvent.NEW_MISSION_UNLOCK_ANIMATION_COMPLETE", (source, data) => unlocked = true);

			WinMission(session, "m_1_1");
			VictoryPanelView panel = Shown<VictoryPanelView>();
			// The victory panel shown back on the map is the object named AreaVictoryPanel, not
			// the battle's BattleVictory.
			Assert.Equal("AreaVictoryPanel", panel.name);
			Assert.Equal(LocalisationManager.Get("battle_victory_title"), TextOf(panel, "titleText"));

			panel.OnCloseButtonClick();
			session.RunUntil(() => unlocked);
			Assert.True(Flag("m_1_1").Beaten);
			Assert.True(Flag("m_1_2").Unlocked);
		}
	}

	////////////////////
	// RULES AND ERROR PATHS
	////////////////////

	public static void EnergyRefill()
	{
		using (GameSession session = new GameSession())
		{
			UserState stored = AreaUser(session);
			// Too little energy for the mission, so accepting it raises the refill prompt instead
			// of the confirmation.
			stored.Energy = 1;
			StartToArea(session);

			AcceptMission(session, "m_1_1");
			Prompt("NotEnergyEnoughPromptPopUp").OnAcceptButtonClick();
			session.RunUntil(() => Shown<MissionConfirmationPanelPopUpView>() != null);

			// Server state and the client's AppModel must agree on energy and cobalt after the
			// refill.
			Assert.Equal(20, stored.Energy);
			Assert.Equal(20 - 10, stored.Cobalt);
			Assert.Equal(20, AppModel.Instance._User.Energy);
			Assert.Equal(20 - 10, AppModel.Instance._User.Cobalt);
		}
	}

	public static void MissionStartRefused()
	{
		using (GameSession session = new GameSession())
		{
			UserState stored = AreaUser(session);
			StartToArea(session);

			AcceptMission(session, "m_1_1");
			session.RunUntil(() => Shown<MissionConfirmationPanelPopUpView>() != null);
			// Energy is drained on the server only after the client has shown the confirmation, so
			// the client asks and the server refuses.
			stored.Energy = 0;
			Shown<MissionConfirmationPanelPopUpView>().OnAcceptButtonClick();
			session.RunUntil(() => Prompt("ErrorPopUp") != null);
			session.Run(0.5f);

			// A refused start leaves the area scene loaded, re-enables the user bar and records no
			// started mission.
			Assert.Equal((int)Scene.AREA, Engine.LoadedScene);
			Assert.False(UserBarView.Instance.Disabled);
			Assert.Null(stored.StartedMission);
		}
	}

	public static void NameRefused()
	{
		using (GameSession session = new GameSession())
		{
			session.Start();
			session.RunUntil(() => Shown<NameEntryPopUpView>() != null);
			NameEntryPopUpView nameEntry = Shown<NameEntryPopUpView>();
			InputField input = nameEntry.GetComponentInChildren<InputField>(true);
			Button accept = nameEntry.GetComponentsInChildren<Button>(true).Single(button => button.name == "acceptButton");

			input.text = "   ";
			nameEntry.OnUserNameInputFieldValueChange();
			nameEntry.OnAcceptButtonClick();
			// The accept button is disabled as soon as it is clicked and comes back only once the
			// server's refusal arrives; the wait below depends on that.
			Assert.False(accept.interactable);
			session.RunUntil(() => accept.interactable);

			Assert.True(input.interactable);
			Assert.False(session.Server.State.Users[PlayerPrefs.GetString("privateId")].NameSelected);
			Assert.Null(Shown<StarterSelectionPopUpView>());
		}
	}

	public static void TutorialCompletes()
	{
		using (GameSession session = new GameSession())
		{
			// Set up without AreaUser: no name and no completed tutorial, so the map opens on the
			// tutorial area.
			UserState stored = session.Server.State.CreateUser();
			stored.NameSelected = true;
			stored.StarterSelected = true;
			stored.Squad.Add(session.Server.State.AwardOutlaw(stored, "outlaw_thorn").Id);
			PlayerPrefs.SetString("privateId", stored.PrivateId);
			StartToArea(session);
			Assert.True(Flag("m_tutorial_1").Unlocked);

			WinMission(session, "m_tutorial_1");
			// The client learns of the completed tutorial after the victory screen, so it is
			// awaited separately before asserting.
			session.RunUntil(() => AppModel.Instance._User.TutorialComplete);

			Assert.True(stored.TutorialComplete);
			Assert.True(Flag("m_1_1").Unlocked);
		}
	}

	public static void VictoryUnlocksArea()
	{
		using (GameSession session = new GameSession())
		{
			// With m_1_1 to m_1_3 done, m_1_4 is the remaining mission, and its win unlocks
			// area_2.
			UserState stored = AreaUser(session, "m_1_1", "m_1_2", "m_1_3");
			stored.Level = 3;
			StartToArea(session);
			bool unlocked = false;
			EventManager.AddListener("AreaViewEvent.NEW_AREA_UNLOCK_ANIMATION_COMPLETE", (source, data) => unlocked = true);

			WinMission(session, "m_1_4");
			Shown<VictoryPanelView>().OnCloseButtonClick();
			session.RunUntil(() => unlocked);
			session.Run(1.5f);

			Assert.Equal("area_2", PlayerPrefs.GetString("furthest_mission_area"));
			Assert.False(Region("area_2").MissionRegionData.Hidden);
			Assert.True(Flag("m_2_1").Unlocked);
		}
	}

	public static void SlotOverflowOffersShop()
	{
		using (GameSession session = new GameSession())
		{
			UserState stored = AreaUser(session);
			// A second owned outlaw with a single slot puts the outlaws over the slots, and no
			// cobalt means a slot cannot be bought.
			session.Server.State.AwardOutlaw(stored, "outlaw_tide");
			stored.Slots = 1;
			stored.Cobalt = 0;
			StartToArea(session);
			AcceptMission(session, "m_1_1");
			Prompt("OutlawSlotOverflowPromptPopUp").OnAcceptButtonClick();
			session.Run(0.2f);
			Prompt("GoToShopPromptPopUp").OnAcceptButtonClick();
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.SHOP);
			// Going to the shop buys nothing by itself; the slot count is unchanged.
			Assert.Equal(1, stored.Slots);
		}
	}
}
