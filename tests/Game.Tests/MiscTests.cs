/*
 * Covers settings, saved audio preferences, the area video ad's prize spinner, update and message
 * polling, the static model refresh, the debug console and quitting, each job in its own
 * GameSession. StartInArea starts a user with outlaw_blaze in the squad and keeps the server's
 * UserState in the static field user, which the job then reads to compare with the client. GoTo
 * waits for a scene and returns an object in it, and Count counts a literal line in the session
 * log, so several checks rest on the requests the log records.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Opencoding.Console;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Settings, the video ad's prize spinner, update polling, messages, the static model refresh and the debug console.
public class MiscTests
{
	[Fact] public void SettingsSwitchAudioLanguageAndShowAMigrationToken() { Isolated.Run(typeof(MiscTests), nameof(Settings)); }
	[Fact] public void AudioSettingsAreReadBackAtTheNextStart() { Isolated.Run(typeof(MiscTests), nameof(AudioSettingsKept)); }
	[Fact] public void AreaVideoAdPlaysAndThePrizeSpinnerShowsTheServersPrize() { Isolated.Run(typeof(MiscTests), nameof(PrizeSpinnerWin)); }
	[Fact] public void UpdateIsPolledAndItsWarningShown() { Isolated.Run(typeof(MiscTests), nameof(UpdatePolling)); }
	[Fact] public void NewMessagesRaiseTheRoosterAndReadOnesAreKept() { Isolated.Run(typeof(MiscTests), nameof(Messages)); }
	[Fact] public void ObsoleteStaticModelIsReloadedTheCallRetriedAndTheStartReachesTheArea() { Isolated.Run(typeof(MiscTests), nameof(StaticModelRefresh)); }
	[Fact] public void ConsoleCommandsRunFromTheHost() { Isolated.Run(typeof(MiscTests), nameof(ConsoleCommands)); }
	[Fact] public void QuittingSchedulesTheEnergyAndReminderNotificationsAndCallsQuit() { Isolated.Run(typeof(MiscTests), nameof(QuitNotifications)); }

	/// <summary>
	/// Set by StartInArea in each job; jobs that start without it do not use it.
	/// </summary>
	private static GameServerStub.UserState user;

	/// A user with the tutorial done and outlaw_blaze in the squad, started to the AREA scene.
	private static GameSession StartInArea(GameSession session)
	{
		user = session.StartInArea((state, stored) => stored.Squad.Add(state.AwardOutlaw(stored, "outlaw_blaze").Id));
		return session;
	}

	private static T GoTo<T>(GameSession session, Scene scene) where T : Object
	{
		session.RunUntil(() => Engine.LoadedScene == (int)scene);
		session.Run(0.5f);
		return Object.FindObjectOfType<T>();
	}

	private static int Count(GameSession session, string line)
	{
		// Escape makes the line match literally, so text such as "/ads/play 200" is counted as
		// written.
		return Regex.Matches(session.Log, Regex.Escape(line)).Count;
	}

	public static void Settings()
	{
		using (GameSession session = StartInArea(new GameSession()))
		{
			UserBarView.Instance.OnMiscButtonClick();
			GoTo<MiscSceneRoot>(session, Scene.MISC).OnSettingButtonClick();
			SettingSceneRoot root = GoTo<SettingSceneRoot>(session, Scene.SETTINGS);
			SettingView view = root.settingView;

			// Setting the toggle does not call the handler here, so each change is followed by the
			// handler call by hand.
			view.muteToggle.isOn = true;
			root.OnMuteToggleChanged();
			Assert.Equal(1, PlayerPrefs.GetInt("muted"));
			Assert.True(AudioManager.Instance.GetChannelInfo(AudioChannel.Music).source.mute);
			// While muted, the music slider cannot be changed.
			Assert.False(view.musicVolumeSlider.interactable);
			view.muteToggle.isOn = false;
			root.OnMuteToggleChanged();
			view.effectVolumeSlider.value = 0.25f;
			root.OnEffectVolumeSliderValueChanged();
			Assert.Equal(0, PlayerPrefs.GetInt("muted"));
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("Effects"));

			root.OnLanguageButtonClick("ES");
			Assert.Equal("Contratos", UserBarView.Instance.areaButton.ButtonLabel);
			Assert.Equal("ES", PlayerPrefs.GetString("languageId"));
			root.OnLanguageButtonClick("EN_US");
			Assert.Equal("Contracts", UserBarView.Instance.areaButton.ButtonLabel);

			root.OnIssueDeviceChangeCodeButtonClick();
			// The token comes back from the server, so the wait holds until the stored token
			// exists and the label shows it.
			session.RunUntil(() => user.MigrationToken != null && view.textMigrationToken.text == user.MigrationToken);
			Assert.True(view.textMigrationToken.gameObject.activeSelf);
			// Once a token is shown, the button that issues one is hidden.
			Assert.False(view.issueMigrationTokenButton.gameObject.activeSelf);

			root.OnSocialPlatformButtonClick();
			// With no platform user signed in, the log holds that line twice and the user bar is
			// not left disabled.
			Assert.Equal(2, Count(session, "No platform user signed in"));
			Assert.False(UserBarView.Instance.Disabled);
		}
	}

	public static void AudioSettingsKept()
	{
		using (GameSession session = new GameSession())
		{
			// The preferences are written before the start so the audio manager reads them back;
			// Effects is unset and reads as 1.
			PlayerPrefs.SetInt("muted", 1);
			PlayerPrefs.SetFloat("Music", 0.5f);
			StartInArea(session);
			AudioManager audio = AudioManager.Instance;
			Assert.True(audio.IsMuted);
			Assert.True(audio.GetChannelInfo(AudioChannel.Effects).source.mute);
			Assert.Equal(0.5f, audio.GetVolumePreference(AudioChannel.Music));
			Assert.Equal(1f, audio.GetVolumePreference(AudioChannel.Effects));
		}
	}

	public static void PrizeSpinnerWin()
	{
		using (GameSession session = StartInArea(new GameSession()))
		{
			// The sum of oil, cobalt and energy before the ad lets the prize be checked whatever
			// resource it was paid in.
			int before = user.Oil + user.Cobalt + user.Energy;
			Object.FindObjectOfType<AreaSceneRoot>().OnVideoAdsButtonClick();
			session.Run(0.2f);
			Object.FindObjectOfType<VideoAdPanel>().ViewVideo();
			// The spinner is only looked for after the server answered the ad play.
			session.RunUntil(() => Count(session, "/ads/play 200") == 1);
			session.Run(0.2f);
			PrizeSpinner spinner = Object.FindObjectOfType<PrizeSpinner>();
			Text prizeAmount = spinner.transform.Find("winPopup").Find("prizeAmount").GetComponent<Text>();

			spinner.Spin();
			session.RunUntil(() => prizeAmount.text != "");
			Assert.True(prizeAmount.gameObject.activeInHierarchy);
			// The shown amount must equal the whole gain, for example 1000 before and 1100 after
			// gives "100".
			Assert.Equal((user.Oil + user.Cobalt + user.Energy - before).ToString(), prizeAmount.text);
		}
	}

	public static void UpdatePolling()
	{
		using (GameSession session = new GameSession())
		{
			AppModel.Instance.AdminModel.updatePollingFrequency = 2f;
			StartInArea(session);
			int polls = Count(session, "GET /update 200");
			// Waiting for one more poll lines the count up with a poll that has just happened.
			session.RunUntil(() => Count(session, "GET /update 200") == polls + 1);
			user.UpdateNews["warning"] = "Server maintenance soon";
			session.Run(5f);
			// With a poll every 2 seconds, 5 more seconds bring two more polls, polls + 1 + 2 =
			// polls + 3, and the warning set before them is shown.
			Assert.Equal(polls + 3, Count(session, "GET /update 200"));
			Assert.Equal("Server maintenance soon", Object.FindObjectOfType<PromptPopUpView>().textContent.text);
		}
	}

	private static Dictionary<string, object> Message(string id, int order, string endDate)
	{
		// The end date alone decides whether the message is current or expired; start date, times
		// and title display are fixed.
		return new Dictionary<string, object>
		{
			{ "_id", id }, { "order", order },
			{ "startDate", "2020-01-01" }, { "startTime", "00:00:00" }, { "endDate", endDate }, { "endTime", "23:59:59" },
			{ "useTitleInThumbnail", true }, { "titleText_en_us", "Title " + id }, { "contentText_en_us", "Content " + id }
		};
	}

	public static void Messages()
	{
		using (GameSession session = new GameSession())
		{
			AppModel.Instance.AdminModel.messagePollingFrequency = 2f;
			StartInArea(session);
			MessageButtonView button = UserBarView.Instance.messageButtonView;
			// Only one message is counted before any is added.
			session.RunUntil(() => button.roosterView.textCount.text == "1");

			session.Server.State.Messages.Add(Message("message_new", 2, "2099-12-31"));
			session.Server.State.Messages.Add(Message("message_expired", 3, "2021-01-01"));
			// Of the two added, only the unexpired one raises the count to 2.
			session.RunUntil(() => button.roosterView.textCount.text == "2");

			button.OnClick();
			session.Run(0.2f);
			MessageCenterView center = Object.FindObjectOfType<MessageCenterView>();
			Assert.Equal("Content message_new", center.textContent.text);
			MessagePreviewView[] previews = center.messagePreviewContainer.GetComponentsInChildren<MessagePreviewView>();
			// The new message is listed first, ahead of the welcome message, and its content is
			// shown on opening.
			Assert.Equal(new[] { "Title message_new", "Welcome, outlaw!" }, System.Array.ConvertAll(previews, p => p.text.text));
			Assert.False(PersistentModelManager.persistentModel.IsReadMessageId("welcome"));
			// Opening the welcome preview shows its content and marks it read in the persistent
			// model.
			previews[1].OnClick();
			Assert.Equal("Choose your language and sound in the settings.", center.textContent.text);
			Assert.True(PersistentModelManager.persistentModel.IsReadMessageId("welcome"));

			// The run button hides the rooster and leads to the settings scene.
			center.OnRunButtonClick();
			Assert.False(button.roosterView.gameObject.activeSelf);
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.SETTINGS);
		}
	}

	public static void StaticModelRefresh()
	{
		using (GameSession session = StartInArea(new GameSession(serverOptions: "--static-model-version 2")))
		{
			Assert.Equal(2, AppModel.Instance.AdminModel.staticModelVersion);
			Assert.Equal(2, user.StaticModelVersion);
			// Exactly one response with status 420 is logged; the client and the stored user both
			// end on version 2 and the start goes on to the time request.
			Assert.Equal(1, Count(session, " 420"));
			Assert.Contains("GET /time 200", session.Log);
		}
	}

	private static void Run(GameSession session, string command)
	{
		// The command is the assert's message, so a refused command is named in the failure.
		Assert.True(DebugConsole.RunCommand(command), command);
		session.Run(0.2f);
	}

	/// A representative set: objects, audio, server, admin settings, Facebook, the ReplayKit plug-in, the battle commands in a battle, and forgetting the user.
	public static void ConsoleCommands()
	{
		using (GameSession session = StartInArea(new GameSession()))
		{
			session.Run(0.5f);
			AudioSource music = AudioManager.Instance.GetChannelInfo(AudioChannel.Music).source;
			Run(session, "StopAudio");
			Assert.False(music.isPlaying);
			Run(session, "StartChannel");
			Assert.True(music.isPlaying);
			Run(session, "SetAudioSwitch 1");
			Assert.Equal(AudioManager.EnabledAudioLevel.MUSIC, AudioManager.Instance.AudioLevel);

			Run(session, "AddUserGuildTokens 5");
			session.RunUntil(() => user.GuildTokens == 5);
			Assert.Equal(5, AppModel.Instance._User.GuildTokens);

			Run(session, "SetConfigBool guildEnabled false");
			Run(session, "SetConfigString fuseVideoZone zone_1");
			Run(session, "ShowAllMissions");
			Run(session, "SetOutlawCardSortingOption 1");
			Run(session, "PrintConfigValue energyRecoveryRate");
			Run(session, "PrintGameObjectStructure AppGuildButton");
			// The button is found while it is still active, since GameObject.Find does not return
			// inactive objects.
			GameObject guildButton = GameObject.Find("AppGuildButton");
			Run(session, "DisableGameObjectByName AppGuildButton");
			Run(session, "FacebookLogin");
			Run(session, "SendMessageToReplayKit");
			Assert.False(AppModel.Instance.AdminModel.guildEnabled);
			Assert.Equal("zone_1", AppModel.Instance.AdminModel.fuseVideoZone);
			Assert.True(AppModel.Instance.AdminModel.showAllMissions);
			Assert.Equal((OutlawSortingOption)1, OutlawOptionsManager.CurrentSortingOption);
			Assert.Contains("Property value of energyRecoveryRate is 300000", session.Log);
			// The printed structure of the guild button includes its guildRooster child.
			Assert.Contains("guildRooster", session.Log);
			Assert.False(guildButton.activeSelf);
			Assert.Contains("Got facebook login result:: False", session.Log);

			Run(session, "SendMessageToObject AppUserBar OnMiscButtonClick _");
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.MISC);

			// The battle's commands, in a battle.
			BattleStart.StartMission(session, "m_1_1");
			// The battle's commands only run once a mission is started.
			Run(session, "AddHealth");
			Run(session, "CompleteMission");
			session.RunUntil(() => Count(session, "/battle/mission/complete 200") == 1);

			// Forgetting the user removes its private id and opens a prompt whose accept asks the
			// game to quit.
			Run(session, "ForgetUser");
			Assert.False(PlayerPrefs.HasKey("privateId"));
			Object.FindObjectOfType<PromptPopUpView>().OnAcceptButtonClick();
			Assert.True(Engine.QuitRequested);
		}
	}

	public static void QuitNotifications()
	{
		using (GameSession session = new GameSession())
		{
			// With no energy, quitting schedules two Android notifications, whose ids are saved
			// before the quit request reaches the server.
			session.StartInArea((state, stored) => stored.Energy = 0);
			Engine.Quit();
			Assert.Equal(2, PersistentModelManager.persistentModel.androidLocalNotificationIds.Count);
			Assert.True(Engine.QuitRequested);
			session.RunUntil(() => session.Log.Contains("/quit 200"));
		}
	}
}
