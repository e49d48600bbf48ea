using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The start from MainSceneRoot: login, returning users, errors, device migration, Facebook and the debug console.
public class StartTests
{
	[Fact] public void FirstStartMakesAUserAndSavesItsIds() { Isolated.Run(typeof(StartTests), nameof(FirstStart)); }
	[Fact] public void ReturningUserWithTutorialDoneLandsOnTheArea() { Isolated.Run(typeof(StartTests), nameof(ReturningStart)); }
	[Fact] public void NoServerRetriesThenShowsTheInitError() { Isolated.Run(typeof(StartTests), nameof(NoServer)); }
	[Fact] public void OutdatedClientIsToldOfTheNewVersion() { Isolated.Run(typeof(StartTests), nameof(OutdatedClient)); }
	[Fact] public void DeviceMigrationLogsInAsTheOtherUser() { Isolated.Run(typeof(StartTests), nameof(DeviceMigration)); }
	[Fact] public void FacebookLoginFailsWithAnErrorPopUp() { Isolated.Run(typeof(StartTests), nameof(FacebookLogin)); }
	[Fact] public void ConsoleCommandsChangeTheUserThroughTheServer() { Isolated.Run(typeof(StartTests), nameof(ConsoleCommands)); }

	/// <summary>
	/// Static, so the listener's lambda and RunUntil share it; reset on each start so an earlier
	/// session's event does not count.
	/// </summary>
	private static bool mainReady;

	private static GameSession StartToMain(GameSession session)
	{
		mainReady = false;
		// The listener is added before Start so a MAIN_SCENE_READY raised during the start is not
		// missed.
		EventManager.AddListener("AppEvent.MAIN_SCENE_READY", (source, data) => mainReady = true);
		session.Start();
		session.RunUntil(() => mainReady);
		return session;
	}

	public static void FirstStart()
	{
		using (GameSession session = StartToMain(new GameSession()))
		{
			string privateId = PlayerPrefs.GetString("privateId");
			Assert.True(session.Server.State.Users.ContainsKey(privateId));
			Assert.Equal(session.Server.State.Users[privateId].Name, PlayerPrefs.GetString("userName"));
			Assert.Equal(privateId, AppModel.Instance._User.PrivateId);
			Assert.Equal(Scene.MAIN, (Scene)Engine.LoadedScene);
		}
	}

	public static void ReturningStart()
	{
		using (GameSession session = new GameSession())
		{
			// The user exists on the server and its private id is stored before the start, so the
			// game logs in as it rather than making a new user.
			GameServerStub.UserState stored = session.Server.State.CreateUser();
			stored.TutorialComplete = true;
			PlayerPrefs.SetString("privateId", stored.PrivateId);
			StartToMain(session);
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
			Assert.Equal(stored.Id, AppModel.Instance._User.Id);
		}
	}

	private static T Shown<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}

	private static string LocalText(string key)
	{
		return LocalisationManager.Get(key);
	}

	public static void NoServer()
	{
		// Without a server the game's URLs point at loopback port 1, so its requests fail.
		using (GameSession session = new GameSession(false))
		{
			session.Start();
			session.RunUntil(() => Shown<PromptPopUpView>() != null);
			// Accept retries; the prompt comes back because the server is still missing, and
			// cancel then ends at the fatal error.
			Shown<PromptPopUpView>().OnAcceptButtonClick();
			session.Run(1f);
			session.RunUntil(() => Shown<PromptPopUpView>() != null);
			Shown<PromptPopUpView>().OnCancelButtonClick();
			session.RunUntil(() => Shown<FatalErrorPopUpView>() != null);
			Assert.Equal(LocalText("app_init_error"), Shown<FatalErrorPopUpView>().textContent.text);
		}
	}

	public static void OutdatedClient()
	{
		using (GameSession session = new GameSession(serverOptions: "--min-version 2"))
		{
			session.Start();
			session.RunUntil(() => Shown<FatalErrorPopUpView>() != null);
			Assert.Equal(LocalText("new_version_available"), Shown<FatalErrorPopUpView>().textContent.text);
			// A refused client must not have stored a private id.
			Assert.False(PlayerPrefs.HasKey("privateId"));
		}
	}

	public static void DeviceMigration()
	{
		using (GameSession session = StartToMain(new GameSession()))
		{
			GameServerStub.UserState other = session.Server.State.CreateUser();
			other.MigrationToken = "TOKEN123";
			Object.FindObjectOfType<MainSceneRoot>().OnMigrateButtonClick();
			DeviceMigrationPanelView panel = Object.FindObjectOfType<DeviceMigrationPanelView>();
			panel.privateIdInputField.text = other.PrivateId;
			panel.migrationTokenInputField.text = "TOKEN123";
			// SendMessage by name reaches the panel's handler as its button would.
			GameObject.Find("MainDeviceMigrationPanel").SendMessage("OnMigrateButtonClick");
			session.RunUntil(() => AppModel.Instance._User.Id == other.Id);
			Assert.Equal(other.PrivateId, PlayerPrefs.GetString("privateId"));
			// The token is spent: the server clears it once used.
			Assert.Null(other.MigrationToken);
		}
	}

	public static void FacebookLogin()
	{
		using (GameSession session = StartToMain(new GameSession()))
		{
			Object.FindObjectOfType<MainSceneRoot>().OnFacebookLoginClick();
			session.RunUntil(() => Shown<PromptPopUpView>() != null);
			Assert.Equal(LocalText("facebook_login_fail"), Shown<PromptPopUpView>().textContent.text);
		}
	}

	public static void ConsoleCommands()
	{
		using (GameSession session = StartToMain(new GameSession()))
		{
			// The server's own record, so the checks below see what the server applied, not the
			// client's copy.
			GameServerStub.UserState stored = session.Server.State.Users[PlayerPrefs.GetString("privateId")];
			int oil = stored.Oil;
			int cobalt = stored.Cobalt;
			Opencoding.Console.DebugConsole.RunCommand("AddUserOil 500");
			Opencoding.Console.DebugConsole.RunCommand("AddUserCobalt 20");
			Opencoding.Console.DebugConsole.RunCommand("AwardOutlaw outlaw_blaze");
			// An unknown outlaw id only logs an error, so the outlaw count still reaches exactly
			// one.
			Opencoding.Console.DebugConsole.RunCommand("AwardOutlaw no_such_outlaw");
			session.RunUntil(() => AppModel.Instance._User.Outlaws.Count == 1);
			Opencoding.Console.DebugConsole.RunCommand("SkipTutorial no_such_outlaw");
			session.RunUntil(() => Shown<PromptPopUpView>() != null);
			// Accepting this prompt asks the engine to quit.
			Shown<PromptPopUpView>().OnAcceptButtonClick();
			Assert.True(Engine.QuitRequested);
			// The commands go through the server, so wait until its record shows both amounts.
			session.RunUntil(() => stored.Oil == oil + 500 && stored.Cobalt == cobalt + 20);
			Assert.True(stored.TutorialComplete);
			Assert.Contains(stored.Outlaws, outlaw => outlaw.OutlawId == "aki");
			Assert.Contains("Outlaw with id no_such_outlaw could not be found", session.Log);
		}
	}
}
