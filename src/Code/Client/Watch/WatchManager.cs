/*
 * Mirrors user state to a paired Apple Watch through the WatchOS2 plugin. Init sets up the plugin,
 * subscribes to incoming messages and pushes two payloads. The application context holds account,
 * version, localised labels, guild and squad-leader data. The smaller complication payload holds
 * level, infamy, energy and their labels. Each update method builds a fresh dictionary, compares
 * it value by value with the last one sent, and stores and sends it only when something differs.
 * Both update methods return early when no watch is paired or no user is loaded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WatchManager
{
	/// <summary>
	/// Cached squad-leader data, so the portrait is re-encoded only when the leader's outlaw id
	/// changes.
	/// </summary>
	private static string leaderOutlawId = string.Empty;
	private static string leaderElement = string.Empty;
	private static string leaderOutlawPortraitBase64 = string.Empty;
	
	private static Dictionary<string, object> applicationContext;
	private static Dictionary<string, object> complicationData;
	
	public static void Init()
	{
		LogUtils.Log("WatchManager:Init", Color.yellow, LogUtils.Categories.GENERAL);
			
		WatchOS2.Initialize();
		WatchOS2.Instance.MessageReceived += HandleMessageReceived;
		
		UpdateApplicationContext();
		UpdateComplicationData();
	}
	
	/// <summary>
	/// Iterates only the stored context's keys; both dictionaries are built with the same key set,
	/// so each lookup finds its key.
	/// </summary>
	private static bool ContextHasChanged(Dictionary<string, object> newApplicationContext)
	{
		if (applicationContext == null)
		{
			return true;
		}
		
		foreach (string key in applicationContext.Keys)
		{
			// Equals compares boxed values, so an unchanged level of 12 compares equal to the new
			// boxed 12 and does not cause a resend.
			if (applicationContext[key].Equals(newApplicationContext[key]) == false)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same comparison as ContextHasChanged, applied to the complication payload.
	/// </summary>
	private static bool ComplicationDataHasChanged(Dictionary<string, object> newComplicationData)
	{
		if (complicationData == null)
		{
			return true;
		}
		
		foreach (string key in complicationData.Keys)
		{
			if (complicationData[key].Equals(newComplicationData[key]) == false)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static void UpdateApplicationContext()
	{
		if (WatchOS2.Paired() == false)
		{
			return;
		}
		
		if (AppModel.Instance._User == null)
		{
			return;
		}
		
		User user = AppModel.Instance._User;
		
		TokenAdminModel adminModel = AppModel.Instance.AdminModel;
		
		SMVersion versionObject = AppModel.Instance.GetStaticModelObject<SMVersion>(AppModel.Instance.AdminModel.version);
		int versionNumber = versionObject.number;
		
		// Convert.ToInt32 accepts the config value whether it is stored as a number or a numeric
		// string.
		int staticModelVersion = Convert.ToInt32(AppModel.Instance.GetConfigObject("staticModelVersion"));
		
		// With an empty squad, the previous leader fields are kept; before any leader is seen they
		// stay as empty strings.
		if (user.Squad.Count > 0)
		{
			// We just need to check if it's changed, this needs to be done asap after squad changes
			UserOutlaw outlaw = user.Squad[0];
			
			if (string.IsNullOrEmpty(leaderOutlawId) || outlaw.Outlaw.Id != leaderOutlawId)
			{
				leaderOutlawId = outlaw.Outlaw.Id;
				
				leaderElement = outlaw.Outlaw._element.Id;
				
				Texture outlawPortraitTexture = TokenAssetManager.LoadOutlawTexture(outlaw.Outlaw._image.Id, 1f, outlaw.Outlaw.portraitZoom, outlaw.Outlaw.portraitReg, OutlawCardView.OUTLAW_TEXTURE_SIZE);
				
				byte[] imageBytes = (outlawPortraitTexture as Texture2D).EncodeToPNG();

				// The PNG bytes are Base64-encoded so the portrait travels as a string inside the
				// context dictionary.
				leaderOutlawPortraitBase64 = Convert.ToBase64String(imageBytes);
			}
		}
		
		Dictionary<string, object> newApplicationContext = new Dictionary<string, object>() {
			{"privateId", user.PrivateId},
			{"deviceId", SystemInfo.deviceUniqueIdentifier},
			{"platform", PlatformUtils.GetPlatformString() },
			{"versionNumber", versionNumber }, 
			{"staticModelVersion", staticModelVersion },
			{"userId", user.PublicId},
			{"passportLabel", LocalisationManager.Get("watch_passport_label")}, 
			{"chatLabel", LocalisationManager.Get("watch_chat_label")}, 
			{"missionLabel", LocalisationManager.Get("watch_missions_label")},

			{"userName", user.Name}, 
			{"level", user.Level}, 
			{"infamy", user.Infamy}, 
			{"tutorialComplete", user.TutorialComplete}, 
			{"nameSelected", user.NameSelected}, 
			{"hasGuild", user.HasGuild}, 
			{"guildTokens", user.GuildTokens},
			
			{"guildName", string.Empty }, 
			{"guildRole", string.Empty }, 
			{"guildLevel", string.Empty }, 
			
			{"leaderElement", leaderElement }, 
			{"leaderPortrait", leaderOutlawPortraitBase64 }, 
			
			{"serviceBaseURL", adminModel.serviceBaseURL }
		};
		
		// Guild fields stay as empty strings unless the user has a guild with a non-empty name.
		if (user.Guild != null && string.IsNullOrEmpty(user.Guild.Name) == false)
		{
			newApplicationContext["guildName"] = user.Guild.Name;
			newApplicationContext["guildRole"] = user.GuildRole;
			newApplicationContext["guildLevel"] = user.Guild.Level;
		}
		
		if (ContextHasChanged(newApplicationContext))
		{
			// The stored dictionary becomes the baseline for the next comparison.
			applicationContext = newApplicationContext;
			
			WatchOS2.UpdateApplicationContext(applicationContext);
		}
	}

	public static void UpdateComplicationData()
	{
		if (WatchOS2.Paired() == false)
		{
			return;
		}
		
		if (AppModel.Instance._User == null)
		{
			return;
		}
		
		User user = AppModel.Instance._User;
		
		Dictionary<string, object> newComplicationData = new Dictionary<string, object>() {
			{"level", user.Level},
			{"infamy", user.Infamy},
			{"energy", user.Energy},
			{"energyTotal", user.MaxEnergy}, 
			{"infamyShortLabel", LocalisationManager.Get("watch_infamy_short_label")}, 
			{"levelShortLabel", LocalisationManager.Get("watch_level_short_label")}, 
			{"energyLabel", LocalisationManager.Get("watch_energy_label")}, 
			{"infamyLabel", LocalisationManager.Get("watch_infamy_label")}, 
			{"levelLabel", LocalisationManager.Get("watch_level_label")},
		};
	
		// Stored and sent only on change, so frequent calls cost nothing on the watch side when
		// values are steady.
		if (ComplicationDataHasChanged(newComplicationData))
		{
			complicationData = newComplicationData;
			
			WatchOS2.UpdateComplicationData(complicationData);
		}
	}
	
	private static void HandleMessageReceived(Dictionary<string, object> data)
	{
	}
}
