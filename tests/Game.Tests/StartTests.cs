using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The start from MainSceneRoot: login, returning users, errors, device migration, Facebook and the debug console.
public class StartTests
{
	[Fact] public void FirstStartMakesAUserAndSavesItsIds() { Isolated.Run(typeof(StartTests), nameof(FirstStart)); }
	[Fact] public void ReturningUserWithTutorialDoneLandsOnTheArea() { Isolated.Run(typeof(StartTests), nameof(ReturningStart)); }

	private static bool mainReady;

	private static GameSession StartToMain(GameSession session)
	{
		mainReady = false;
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
			GameServerStub.UserState stored = session.Server.State.CreateUser();
			stored.TutorialComplete = true;
			PlayerPrefs.SetString("privateId", stored.PrivateId);
			StartToMain(session);
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
			Assert.Equal(stored.Id, AppModel.Instance._User.Id);
		}
	}
}
