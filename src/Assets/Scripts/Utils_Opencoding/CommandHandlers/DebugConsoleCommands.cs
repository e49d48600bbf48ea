/*
 * Registers developer console commands and implements each one as a direct call into game
 * singletons, admin services, Unity scene lookup or the Facebook SDK. The static constructor
 * registers this type with CommandHandlers, and each method tagged [CommandHandler] is a command
 * whose arguments arrive as typed parameters. Admin-service commands either pass a callback that
 * reparses the user or prompts a restart, or send with no callback and update the local user and
 * user bar straight away. The Facebook commands share ShareCallback or HandleResult to log
 * outcomes, and the warfare commands print capture and distribution state for the user's guild.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;

using Opencoding.CommandHandlerSystem;
using Opencoding.Console;

using Pellabex.Social.Facebook;

internal class DebugConsoleCommands
{
	/// <summary>
	/// A static constructor runs at most once, before any static member of the type is used, so
	/// registration happens a single time.
	/// </summary>
	static DebugConsoleCommands()
	{
		CommandHandlers.RegisterCommandHandlers(typeof (DebugConsoleCommands));
	}
	
	/// <summary>
	/// Logs the found object's name and every descendant's name, including inactive ones because of
	/// the true argument. GetComponentsInChildren&lt;Transform&gt; includes the root's own
	/// Transform, so the first line is the object itself. GameObject.Find returns only active
	/// objects, so an inactive or unknown name logs nothing.
	/// </summary>
	[CommandHandler]
	static void PrintGameObjectStructure(string gameObjectName) 
	{
		GameObject gb = GameObject.Find(gameObjectName);
		
		if(gb != null)
		{
			Component[] childrens = gb.GetComponentsInChildren<Transform> (true);
			
			foreach(Component comp in childrens)
			{
				Debug.Log(comp.name);
			}
		}
	}
	
	/// <summary>
	/// Invokes a method by name on the found object through Unity's SendMessage, passing one string
	/// argument. The object name must match an active object, and the method must take a string or
	/// no parameter.
	/// </summary>
	[CommandHandler]
	// Send message command
	static void SendMessageToObject(string gameobjectName, string functionName, string param) 
	{
		GameObject gb = GameObject.Find(gameobjectName);
		gb.SendMessage(functionName, param);
	}

    //! REPLAY CONSOLE COMMANDS

    [CommandHandler]
    static void OpenReplayKitPanel()
    {
    }
    /// <summary>
    /// Sends previewControllerFinished with an empty JSON object string to the object named
    /// ReplayKitManager, as if that callback had arrived.
    /// </summary>
    [CommandHandler]
    static void SendMessageToReplayKit()
    {
        GameObject gb = GameObject.Find("ReplayKitManager");
        gb.SendMessage("previewControllerFinished", "{}");
    }
    [CommandHandler]
    static void ShowReplayKitGUI()
    {
    }

    /// <summary>
    /// Casts the raw integer straight to EnabledAudioLevel. C# does not reject undefined enum
    /// values, so the number should match one of that enum's underlying values.
    /// </summary>
    [CommandHandler]
    static void SetAudioSwitch(int level)
    {
        AudioManager.Instance.AudioLevel = (AudioManager.EnabledAudioLevel)level;
    }
    
    /// <summary>
    /// Stops the music channel; StartChannel below restarts the same channel.
    /// </summary>
    [CommandHandler]
    static void StopAudio()
  	{
        AudioManager.Instance.StopChannel(AudioChannel.Music);	
  	}

	[CommandHandler]
	static void StartChannel()
	{
        AudioManager.Instance.RestartChannel(AudioChannel.Music);
	}

    /// <summary>
    /// Checks the id against the static outlaw model before calling the admin service, so unknown
    /// ids are only logged. The server reply goes to OnOutlawServiceResponse.
    /// </summary>
    [CommandHandler]
    static void AwardOutlaw(string outlawId)
    {
        SMOutlaw outlawSc = AppModel.Instance.GetStaticModelObject<SMOutlaw>(outlawId);

        LogUtils.Log("DebugCommandConsole:AwardOutlaw1", Color.red, LogUtils.Categories.GENERAL, outlawId);

        if (outlawSc != null)
        {
            ServiceManager.CallAdminUserAddOutlawService(OnOutlawServiceResponse, outlawId);
        }
        else
        {
            LogUtils.Log("Outlaw with id {0} could not be found", Color.red, LogUtils.Categories.GENERAL, outlawId);
        }
    }
    /// <summary>
    /// Reparses the current user from the reply's "user" entry, so the awarded outlaw reaches the
    /// local model. A reply that is not a string-keyed dictionary is ignored. The "user" key must
    /// be present, since the dictionary indexer throws KeyNotFoundException otherwise.
    /// </summary>
    static void OnOutlawServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        var responseDict = responseData as Dictionary<string, object>;

        if (responseDict != null)
        {
            var userDict = responseDict["user"] as Dictionary<string, object>;

            User user = AppModel.Instance._User;
            user.Parse(userDict);
        }
    }

    /// <summary>
    /// Picks the outlaw the user starts with. A null or empty id, or one missing from the static
    /// model, falls back to the fixed default id before the admin skip-tutorial service is called.
    /// </summary>
    [CommandHandler]
    static void SkipTutorial(string firstOutlaw)
    {
        if(string.IsNullOrEmpty(firstOutlaw))
        {
            UnityEngine.Debug.LogError(string.Format(
                    "Outlaw {0} could not be found. Defaulting to aki",
                    firstOutlaw
                )
            );

            firstOutlaw = "aki";
        }

        SMOutlaw outlawSc = AppModel.Instance.GetStaticModelObject<SMOutlaw>(firstOutlaw);
        if (outlawSc == null)
        {
            UnityEngine.Debug.LogError(string.Format(
                    "Outlaw {0} could not be found. Defaulting to aki",
                    firstOutlaw
                )
            );

            firstOutlaw = "aki";
        }


        ServiceManager.CallAdminSkipTutorial(OnSkipTutorialServiceResponse, firstOutlaw);
    }

    /// <summary>
    /// On any dictionary reply, hides the console and shows a restart prompt; accepting it quits
    /// the application through ApplicationQuit.
    /// </summary>
    static void OnSkipTutorialServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        var responseDict = responseData as Dictionary<string, object>;

        if (responseDict != null)
        {
            DebugConsole.IsVisible = false;

            var popup = ViewUtils.ShowPromptPopUp(false, "Game must restart", "Close", true);
            popup.OnAccept += ApplicationQuit;
        }
    }

    /// <summary>
    /// Has the prompt's accept-handler signature so it can be subscribed to OnAccept.
    /// </summary>
    private static void ApplicationQuit(PromptPopUpView source)
    {
        Application.Quit();
    }

    /// <summary>
    /// Deletes the stored private id and user name from PlayerPrefs, then hides the console and
    /// shows the same quit-on-accept restart prompt, so the next launch has neither saved value.
    /// </summary>
    [CommandHandler]
    static void ForgetUser()
    {
        PlayerPrefs.DeleteKey("privateId");
        PlayerPrefs.DeleteKey("userName");

        DebugConsole.IsVisible = false;
        var popup = ViewUtils.ShowPromptPopUp(false, "Game must restart", "Close", true);
        popup.OnAccept += ApplicationQuit;
    }

	/// <summary>
	/// Calls the admin oil service without a callback, then adds the same amount to the local user
	/// and refreshes the user bar at once, without waiting for the server reply.
	/// </summary>
	[CommandHandler]
	static void AddUserOil(int oil)
	{
		ServiceManager.CallAdminUserOilSetService(null, oil);

		AppModel.Instance._User.AddOil(oil);
		UserBarView.Instance.Refresh();
	}

    /// <summary>
    /// Resets the outlaw group's hit points in the running battle and pushes the new total and fill
    /// to the battle view. It needs Battle.Instance and its view to exist.
    /// </summary>
    [CommandHandler]
    static void AddHealth()
    {
        Battle.Instance.OutlawGroup.ResetHP();
        Battle.Instance.battleView.SetHP(Battle.Instance.OutlawGroup.TotalHP, Battle.Instance.OutlawGroup.HPFill);

        
    }
	
	/// <summary>
	/// Same pattern as AddUserOil, applied to cobalt.
	/// </summary>
	[CommandHandler]
	static void AddUserCobalt(int cobalt)
	{
		ServiceManager.CallAdminUserCobaltSetService(null, cobalt);

		AppModel.Instance._User.AddCobalt(cobalt);
		UserBarView.Instance.Refresh();
	}
	
	/// <summary>
	/// Same pattern as AddUserOil, applied to guild tokens.
	/// </summary>
	[CommandHandler]
	static void AddUserGuildTokens(int guildTokens)
	{
		ServiceManager.CallAdminUserGuildTokensSetService(null, guildTokens);
		
		AppModel.Instance._User.AddGuildTokens(guildTokens);
		UserBarView.Instance.Refresh();
	}

	/// <summary>
	/// Hands mission completion to the running battle's admin helper, so a battle must be active.
	/// </summary>
	[CommandHandler]
	static void CompleteMission()
	{
        Battle.Instance.AdminCompleteMission();
	}

    /// <summary>
    /// Sets the AdminModel flag showAllMissions to true.
    /// </summary>
    [CommandHandler]
    static void ShowAllMissions()
    {
        AppModel.Instance.AdminModel.showAllMissions = true;
    }


    /// <summary>
    /// Deactivates the first active object with the given name. Unknown names, and objects that are
    /// already inactive, are left alone because GameObject.Find skips inactive objects.
    /// </summary>
    [CommandHandler]
    static void DisableGameObjectByName(string name)
	{
		var go = GameObject.Find(name);
		if(go != null)
		{
			go.SetActive(false);
		}
	}

	/// <summary>
	/// Sets a field of AdminModel by name through reflection. Type.GetField(string) finds only
	/// public fields, and SetValue throws ArgumentException if the field cannot take a bool.
	/// Unknown names are logged as errors.
	/// </summary>
	[CommandHandler]
	static void SetConfigBool(string configId, bool value)
	{
		var field = AppModel.Instance.AdminModel.GetType().GetField(configId);
		if (field != null)
		{
			field.SetValue(AppModel.Instance.AdminModel, value);
		}
       else
       {
            Debug.LogError(string.Format("Couldn't find property {0} in app model", configId));
       }
    }

    /// <summary>
    /// String counterpart of SetConfigBool; the named field must accept a string value.
    /// </summary>
    [CommandHandler]
    static void SetConfigString(string configId, string value)
    {
        var field = AppModel.Instance.AdminModel.GetType().GetField(configId);
        if (field != null)
        {
            field.SetValue(AppModel.Instance.AdminModel, value);
        }
        else
        {
            Debug.LogError(string.Format("Couldn't find property {0} in app model", configId));
        }
    }

    /// <summary>
    /// Reads through AppModel.GetConfigObject rather than the AdminModel fields the two setters
    /// write. A null value is reported as missing.
    /// </summary>
    [CommandHandler]
    static void PrintConfigValue(string configId)
    {
        var value = AppModel.Instance.GetConfigObject(configId);
        if (value != null)
        {
            Debug.Log(string.Format("Property value of {0} is {1}", configId, value));
        }
        else
        {
            Debug.LogError(string.Format("Couldn't find property {0} in app model", configId));
        }
    }

    /// <summary>
    /// Logs the device model, name, type, unique identifier and operating system from SystemInfo on
    /// one error-level line.
    /// </summary>
    [CommandHandler]
    static void PrintDeviceInfo()
    {
        Debug.LogError(
            string.Format(
                "Device Information :: Device Model {0}; Device Name {1}; Device Type {2}; Device Unique Id {3}; OS {4}",
                new object[] 
                {
                    UnityEngine.SystemInfo.deviceModel
                    , UnityEngine.SystemInfo.deviceName
                    , UnityEngine.SystemInfo.deviceType
                    , UnityEngine.SystemInfo.deviceUniqueIdentifier
                    , UnityEngine.SystemInfo.operatingSystem
                }
            )
        );
    }


    #region Facebook commandst

    /// <summary>
    /// Starts a Facebook login through the adapter and logs only whether it succeeded.
    /// </summary>
    [CommandHandler]
    static void FacebookLogin()
    {
        FacebookAdapter.AttemptLogin((bool success, object result) =>
            {
                UnityEngine.Debug.LogError("Got facebook login result:: " + success);
            }
       );
    }

    /// <summary>
    /// Reports whether the current Facebook access token lists the given permission; when there is
    /// no token, it logs that the token is null instead.
    /// </summary>
    [CommandHandler]
    static void FacebookHasPermissionToAccess(string permission)
    {
        if (Facebook.Unity.AccessToken.CurrentAccessToken == null)
        {
            UnityEngine.Debug.LogError("AccessToken is null");
        }
        else
        {
            UnityEngine.Debug.LogError(
                string.Format(
                    "Access token contains permission for {0} : {1}",
                    permission,
                    Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(permission)
                )
            );
        }
    }

    [CommandHandler]
    static void FacebookLogout()
    {
        Facebook.Unity.FB.LogOut();
    }

    /// <summary>
    /// Same as FacebookLogin, but it goes through the adapter's generic overload with a
    /// FacebookPublishRequestHandler wrapping the callback.
    /// </summary>
    [CommandHandler]
    static void FacebookLoginForPublishing()
    {
        FacebookAdapter.AttemptLogin<FacebookPublishRequestHandler>(new FacebookPublishRequestHandler(
            (bool success, object result) =>
            {
                UnityEngine.Debug.LogError("Got facebook login result:: " + success);
            }
        ));
    }

    /// <summary>
    /// Builds a user post from localized share text containing the outlaw's localized name, a store
    /// link, the outlaw's image id and a localized description, then sends it with CallWithLogin.
    /// The id must name an existing outlaw, because its name key and image are read directly.
    /// </summary>
    [CommandHandler]
    static void FacebookShareOutlaw(string outlawId)
    {
        var outlaw = AppModel.Instance.GetStaticModelObject<SMOutlaw>(outlawId);

        FacebookAPI.PublishUserPost((bool success, object data) =>
        {
            UnityEngine.Debug.LogError("PublishUserPost::Result: " + success + " " + data);
        },
            LocalisationManager.Format("facebook_share_outlaw", LocalisationManager.Get(outlaw._nameKey.Id)),
            "https://play.google.com/store/apps/details?id=APP_PACKAGE_ID",
            outlaw._image.Id,
            LocalisationManager.Get("facebook_share_description"),
            "Dustland"
        ).CallWithLogin();
    }

    /// <summary>
    /// Shares a link to the store page whose app id comes from the iTunesAppId config entry. The
    /// share carries the outlaw's localized title and description and a picture URL built from its
    /// image id, and the result goes to ShareCallback.
    /// </summary>
    [CommandHandler]
    static void FacebookShareOutlawShareLink(string outlawId)
    {
        var outlaw = AppModel.Instance.GetStaticModelObject<SMOutlaw>(outlawId);

        Facebook.Unity.FB.ShareLink(
            new System.Uri(
                string.Format(
                    "https://itunes.apple.com/app/id{0}",
                    AppModel.Instance.GetConfigObject("iTunesAppId")
                )
            ),
            LocalisationManager.Format("facebook_share_outlaw", LocalisationManager.Get(outlaw._nameKey.Id)),
            LocalisationManager.Get("facebook_share_description"),
            new System.Uri(
                string.Format(
                    "https://cdn.example/Outlaws/{0}.png",
                    outlaw._image.Id
                )
            ),
            ShareCallback
        );
    }

    /// <summary>
    /// Same share as FacebookShareOutlawShareLink, but the store URL is fixed in code instead of
    /// read from config.
    /// </summary>
    [CommandHandler]
    static void FacebookShareOutlawShareLinkHardcodedId(string outlawId)
    {
        var outlaw = AppModel.Instance.GetStaticModelObject<SMOutlaw>(outlawId);

        Facebook.Unity.FB.ShareLink(
            new System.Uri(
                "https://itunes.apple.com/app/idITUNES_APP_ID"
            ),
            LocalisationManager.Format("facebook_share_outlaw", LocalisationManager.Get(outlaw._nameKey.Id)),
            LocalisationManager.Get("facebook_share_description"),
            new System.Uri(
                string.Format(
                    "https://cdn.example/Outlaws/{0}.png",
                    outlaw._image.Id
                )
            ),
            ShareCallback
        );
    }

    /// <summary>
    /// Shares a fixed link with an empty title and description and no picture, passing
    /// ShareCallback through an explicit FacebookDelegate.
    /// </summary>
    [CommandHandler]
    static void FacebookShareLinkSimple()
    {
        var d = new Facebook.Unity.FacebookDelegate<Facebook.Unity.IShareResult>(ShareCallback);
        Facebook.Unity.FB.ShareLink(
                    new System.Uri("https://developers.facebook.com/"),
                    string.Empty,
                    string.Empty,
                    null, d
                );
    }

    /// <summary>
    /// Treats cancellation or a non-empty error as failure. Otherwise it logs the post id when one
    /// came back, or a plain success line when none did.
    /// </summary>
    private static void ShareCallback(Facebook.Unity.IShareResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            UnityEngine.Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!string.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            UnityEngine.Debug.Log(result.PostId);
        }
        else
        {
            UnityEngine.Debug.Log("ShareLink success!");
        }
    }

    /// <summary>
    /// Sends an app request filtered to app_non_users with a fixed message, no recipient or exclude
    /// lists, a maxRecipients of 0, and empty data and title; HandleResult logs the outcome.
    /// </summary>
    [CommandHandler]
    static void FacebookAppRequest()
    {
        var filters = new System.Collections.Generic.List<object>() { "app_non_users" };

        Facebook.Unity.FB.AppRequest(
            "Test Message",
            null,
            filters,
            null,
            0,
            string.Empty,
            string.Empty,
            HandleResult
        );
    }

    /// <summary>
    /// Same request as FacebookAppRequest, but with the localized invite message.
    /// </summary>
    [CommandHandler]
    static void FacebookAppRequest1()
    {
        var filters = new System.Collections.Generic.List<object>() { "app_non_users" };

        Facebook.Unity.FB.AppRequest(
            LocalisationManager.Get("facebook_invite_friends_message"),
            null,
            filters,
            null,
            0,
            string.Empty,
            string.Empty,
            HandleResult
        );
    }

    /// <summary>
    /// Same as FacebookAppRequest1, with the filter list built inline.
    /// </summary>
    [CommandHandler]
    static void FacebookAppRequest2()
    {
        Facebook.Unity.FB.AppRequest(
            LocalisationManager.Get("facebook_invite_friends_message"),
            null,
            new List<object> { "app_non_users" },
            null,
            0,
            string.Empty,
            string.Empty,
            HandleResult
        );
    }

    /// <summary>
    /// Logs the localized title and message first, then sends the request with that title included.
    /// </summary>
    [CommandHandler]
    static void FacebookAppRequest3()
    {
        UnityEngine.Debug.LogError(LocalisationManager.Get("facebook_invite_friends_title"));
        UnityEngine.Debug.LogError(LocalisationManager.Get("facebook_invite_friends_message"));

        Facebook.Unity.FB.AppRequest(
            LocalisationManager.Get("facebook_invite_friends_message"),
            null,
            new List<object> { "app_non_users" },
            null,
            0,
            string.Empty,
            LocalisationManager.Get("facebook_invite_friends_title"),
            HandleResult
        );
    }

    /// <summary>
    /// Sends a mobile app invite pointing at the store page from the iTunesAppId config entry, with
    /// a fixed preview image URL.
    /// </summary>
    [CommandHandler]
    static void FacebookInvite()
    {
        Facebook.Unity.FB.Mobile.AppInvite(
            new System.Uri(
                string.Format(
                    "https://itunes.apple.com/app/id{0}",
                    AppModel.Instance.GetConfigObject("iTunesAppId")
                )
            ),
            new System.Uri(
                "https://cdn.example/Outlaws/starter_fire.png"
            ),
            HandleResult
        );
    }

    /// <summary>
    /// A null result is logged and handling stops. Otherwise each check runs on its own, so a
    /// cancelled result with raw data logs the raw result twice.
    /// </summary>
    private static void HandleResult(Facebook.Unity.IResult result)
    {
        if (result == null)
        {
            UnityEngine.Debug.LogError("Null Response");
            return;
        }

        // Some platforms return the empty string instead of null.
        if (!string.IsNullOrEmpty(result.Error))
        {
            UnityEngine.Debug.LogError(result.Error);
        }
        if (result.Cancelled)
        {
            UnityEngine.Debug.LogError(result.RawResult);
        }
        if (!string.IsNullOrEmpty(result.RawResult))
        {
            UnityEngine.Debug.LogError(result.RawResult);
        }
    }


    #endregion

    /// <summary>
    /// For a user in active warfare, prints the top mission index and the war's mission area count,
    /// then lists every outlaw available to the user as caught or still free, with its totals.
    /// </summary>
    [CommandHandler]
    static void WarfarePrintOutlawsToCapture()
    {
        var user = AppModel.Instance._User;
        
        if(user != null && user.IsInActiveWarfare)
        {
            var warfare = user.Guild.Warfare;

            UnityEngine.Debug.LogError(
                string.Format(
                    "Mission Information; Top Mission : {0}, Mission Area Count : {1}.",
                    user.TopMissionAreaIndex,
                    warfare.War.missionAreaCount
                )
            );

            var outlawsToCapture = new Dictionary<SMDropPoolOutlaw, bool>();
            var outlawsKilled = warfare.GetOutlawsKilledByUserInCurrentDistribution(user);
            var outlaws = warfare.GetWarOutlawsAvailableForUser(user);

            // An outlaw counts as caught when an outlaw with the same Id is among those the user
            // killed in the current distribution.
            foreach (var outlaw in outlaws)
            {
                if (outlawsKilled.FindIndex(f => f.Id == outlaw.Id) >= 0)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so the
                    // available-outlaw list must not contain the same outlaw twice.
                    outlawsToCapture.Add(outlaw, true);
                    // The trailing value is the first distribution key whose outlaw has this Id,
                    // or the key type's default when none matches.
                    UnityEngine.Debug.LogError(
                        "Outlaw caught: " + outlaw.Id 
                        + " " + outlaw._outlaw.Id
                        + " " 
                        + warfare.Distributions.Where(p => p.Value.Outlaw.Id == outlaw.Id).Select(p => p.Key).FirstOrDefault()
                    );
                }
                else
                {
                    outlawsToCapture.Add(outlaw, false);
                    UnityEngine.Debug.LogError(
                        "Outlaw still free: " + outlaw.Id 
                        + " " + outlaw._outlaw.Id
                        + " " + warfare.Distributions.Where(p => p.Value.Outlaw.Id == outlaw.Id).Select(p => p.Key).FirstOrDefault()
                    );
                }
            }

            // The count equals the number of outlaws listed above.
            UnityEngine.Debug.LogError(
                "Total outlaws : " + outlawsToCapture.Keys.Count
            );
        }
    }

    /// <summary>
    /// Walks every mission area, mission and encounter in the static model and prints the outlaw
    /// distributed to each encounter found among the warfare's distributions.
    /// </summary>
    [CommandHandler]
    static void WarfarePrintDistribution()
    {
        var user = AppModel.Instance._User;

        if (user != null && user.IsInActiveWarfare)
        {
            var warfare = user.Guild.Warfare;

            var outlawsToCapture = new Dictionary<SMDropPoolOutlaw, bool>();

            var missionAreas = AppModel.Instance.GetStaticModel<SMMissionArea>();
            foreach (var missionArea in missionAreas.Values)
            {
                foreach (var mission in missionArea._missions)
                {
                    foreach (var encounter in mission._encounters)
                    {
                        if (warfare.Distributions.ContainsKey(encounter.Id))
                        {
                            // Each distributed outlaw can be listed once only, since Add throws
                            // ArgumentException if a later encounter maps to an outlaw already
                            // added.
                            outlawsToCapture.Add(warfare.Distributions[encounter.Id].Outlaw, false);
                            UnityEngine.Debug.LogError(
                                string.Format(
                                    "Outlaw {0} in {1} ",
                                    warfare.Distributions[encounter.Id].Outlaw._outlaw.Id,
                                    encounter.Id
                                )
                            );
                            // The break leaves only the encounter loop, so at most one distributed
                            // encounter is printed per mission, while later missions are still
                            // checked.
                            break;
                        }
                    }
                }
            }

            UnityEngine.Debug.LogError(
                "Total outlaws : " + outlawsToCapture.Keys.Count
            );
        }
    }

    /// <summary>
    /// Casts the integer to OutlawSortingOption with no range check and hands it to
    /// OutlawOptionsManager.
    /// </summary>
    [CommandHandler]
    static void SetOutlawCardSortingOption(int option)
    {
        OutlawOptionsManager.SetSortingOption((OutlawSortingOption)option);
    }
}
