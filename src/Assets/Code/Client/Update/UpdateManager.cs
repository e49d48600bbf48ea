/*
 * Polls the update service on a repeating timer and applies each reply to the user model and UI.
 * Init reads the polling interval from the admin model, starts a coroutine and makes one forced
 * call. The coroutine waits that interval, checks shop offers and calls the service unless paused,
 * then starts a fresh copy of itself. CallUpdateService throttles requests to one per half
 * interval and skips them during battle. The response handler updates energy, video data, guild
 * war state, warnings and chat-topic roosters, then dispatches UPDATE; offer and war popups are
 * tracked so each is shown once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager
{
	/// <summary>
	/// Seconds between timer passes; half of it is also the throttle window in CallUpdateService.
	/// </summary>
	private static float updatePollingFrequency;
	private static bool paused;
	private static bool initialized;
	
	/// <summary>
	/// -1 means no call has been made yet. With a 60 s interval, the first unforced call passes
	/// once Time.time exceeds 29.
	/// </summary>
	private static float lastCallTime = -1f;

    /// <summary>
    /// {0} takes the offer Id, giving one PlayerPrefs flag per offer, e.g. "offerDisplayed42".
    /// </summary>
    private const string OFFER_DISPLAYED_PLAYER_PREF_KEY = "offerDisplayed{0}";
	
	public static void Init()
	{
		updatePollingFrequency = AppModel.Instance.AdminModel.updatePollingFrequency;
		CoroutineManager.Instance.ExternalStartCoroutine(Update());
		// Set before the forced call, because CallUpdateService returns immediately while this is
		// false.
		initialized = true;
		CallUpdateService(true);
	}
	
	private static IEnumerator Update()
	{
		yield return new WaitForSeconds(updatePollingFrequency);
		
		// Pause is checked after the wait, so pausing during the wait skips this pass, but the
		// timer keeps rescheduling itself while paused.
		if(paused == false)
		{
            if (AppModel.Instance._User.TutorialComplete)
            {
                CheckOffers();
            }
			
			CallUpdateService();
		}
		
		CoroutineManager.Instance.ExternalStartCoroutine(Update());
	}

    private static void CheckOffers()
    {
        AppModel appModel = AppModel.Instance;
        Dictionary<string, SMOffer> dictionary = appModel.GetStaticModel<SMOffer>();
        if (dictionary != null)
        {
            DateTime now = DateTime.Now;
            List<SMGroup> checkedABTestGroups = appModel.CheckedABTestGroups;
            List<SMGroup> activeABTestGroups = appModel.ActiveABTestGroups;
            List<SMOffer> list = new List<SMOffer>();
            foreach (SMOffer offer in dictionary.Values)
            {
                // Date and time strings are joined with no separator to match the format. Both
                // bounds are shifted by TimeOffset and compared inclusively with local
                // DateTime.Now.
                DateTime startDateTime = TimeUtils.ParseTime(offer.startDate + offer.startTime, "yyyy-MM-ddHH:mm:ss");
                startDateTime = startDateTime.Add(appModel.TimeOffset);

                DateTime endDateTime = TimeUtils.ParseTime(offer.endDate + offer.endTime, "yyyy-MM-ddHH:mm:ss");
                endDateTime = endDateTime.Add(appModel.TimeOffset);

                if (now >= startDateTime && now <= endDateTime)
                {
                    // Offers without a group are eligible for every user.
                    if (string.IsNullOrEmpty(offer.group))
                    {
                        list.Add(offer);
                        continue;
                    }

                    SMGroup offerGroup = appModel.GetStaticModelObject<SMGroup>(offer.group);
                    // Groups already evaluated are cached; a cached active group qualifies its
                    // offer, and any other cached group is skipped without being evaluated again.
                    if (checkedABTestGroups.Contains(offerGroup))
                    {
                        if (activeABTestGroups.Contains(offerGroup))
                        {
                            list.Add(offer);
                        }

                        continue;
                    }

                    // Only groups found active are recorded in the checked list, so an inactive
                    // group is evaluated again on every pass.
                    if (StaticModelUtils.IsGroupActive(offerGroup))
                    {
                        checkedABTestGroups.Add(offerGroup);
                        activeABTestGroups.Add(offerGroup);
                        list.Add(offer);
                    }
                }
            }

            // Only show one offer per pass
            for (int i = 0; i < list.Count; i++)
            {
                SMOffer offer = list[i];

                string playerPrefsKey = string.Format(OFFER_DISPLAYED_PLAYER_PREF_KEY, offer.Id);

                int displayed = PlayerPrefs.GetInt(playerPrefsKey, 0);
                if (displayed == 0)
                {
                    // The flag is saved before the popup is shown, so the offer is not offered
                    // again even if the app closes. Remaining eligible offers wait for later
                    // passes.
                    PlayerPrefs.SetInt(playerPrefsKey, 1);
                    PlayerPrefs.Save();

                    ViewUtils.ShowShopOffer(offer.Id);
                    break;
                }
            }
        }
    }

	public static void CallUpdateService(bool force = false)
	{
		if (initialized == false)
		{
			return;
		}

        // During battle the call is skipped entirely, even when forced, and lastCallTime is left
        // unchanged.
        if (App.Instance.State != AppState.BATTLE_SCENE)
        {
            // With a 60 s interval, an unforced call within 30 s of the last one is dropped; force
            // bypasses this check.
            if (force || Time.time - lastCallTime > updatePollingFrequency * 0.5f)
            {
                lastCallTime = Time.time;
                ServiceManager.CallUpdateService(OnCallUpdateServiceResponse);
            }
        }
	}
	
	private static void OnCallUpdateServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> updateData = responseData as Dictionary<string, object>;
		
		if(updateData != null)
		{
			// A reply without "energy" is logged and ignored entirely; none of the later sections
			// run.
			if (updateData.ContainsKey("energy") == false)
			{
				Debug.LogError("Update service has returned incorrect data, see TOK-338");
				return;
			}

			UserBarView userBarView = UserBarView.Instance;
			User user = AppModel.Instance._User;

			// Update energy
			if (user.Energy < user.MaxEnergy)
			{
				int energy = Convert.ToInt32(updateData["energy"]);
				int energyTime = Convert.ToInt32(updateData["energyTime"]);
				
				user.SetEnergy(energy);
				
				if(userBarView != null)
				{
					userBarView.UpdateEnergyTime(energyTime / 1000f);
				}
			}
			else
			{
				UserBarView.Instance.ClearEnergyTime();
			}

			// Videos
			if (updateData.ContainsKey("adViewsLeft"))
			{
				user.SetVideoData(updateData);
			}
			
			// Update war
			if (updateData.ContainsKey("warfare"))
			{
				Warfare warfare = new Warfare();
				warfare.Parse(updateData["warfare"] as Dictionary<string, object>);
				user.Guild.SetWarfare(warfare);
				
				// Show War Ended popup if warfare has finished while the player was in the app
				if(warfare.Resolved == false)
				{
					if(PersistentModelManager.persistentModel.IsNotifiedUnresolvedWarfareId(warfare.Id) == false)
					{
						// Don't show the popup to a player that launched the game during the war
						if(user.GuildDate < warfare.CreationDate)
						{
							EventManager.DispatchEvent(warfare, AppEvent.WAR_STARTED);
							ViewUtils.ShowWarStartedPopUp(warfare);
						
							PersistentModelManager.persistentModel.AddNotifiedUnresolvedWarfareId(warfare.Id);
							PersistentModelManager.Save();
						}
					}
				}
				else if(PersistentModelManager.persistentModel.IsNotifiedResolvedWarfareId(warfare.Id) == false)
				{
					// WAR_FINISHED is dispatched whatever the join date. Members who joined before
					// creation get the ended popup, and those who joined between creation and end
					// get the latecomer popup. Later joiners get neither, but the id is still
					// recorded.
					UserBarView.Instance.Refresh();
					
					EventManager.DispatchEvent(warfare, AppEvent.WAR_FINISHED);
								
					if(user.GuildDate < warfare.CreationDate)
					{
						ViewUtils.ShowWarEndedPopUp(warfare);
					}
					else if(user.GuildDate < warfare.EndDate)
					{
						ViewUtils.ShowWarEndedLatecomerPopUp(warfare);
					}
					
					PersistentModelManager.persistentModel.AddNotifiedResolvedWarfareId(warfare.Id);
					PersistentModelManager.Save();
				}
			}

			// Warning
			if (updateData.ContainsKey("warning"))
			{
				ViewUtils.ShowErrorPopUp(string.Empty, updateData["warning"] as string);
			}
			
			// Guild Chat topic
			if (updateData.ContainsKey("guildChatTopicChanged") && (bool)updateData["guildChatTopicChanged"])
			{
				RoosterManager.SetRooster(RoosterCategory.GUILD_CHAT_TOPIC);
			}
			
			if(userBarView != null)
			{
				userBarView.Refresh();
				userBarView.RefreshRoosters();
			}
		
			// UPDATE is dispatched after all model and view changes, so listeners see the applied
			// state.
			EventManager.DispatchEvent(null, AppEvent.UPDATE);
		}
	}
	
	public static void Pause()
	{
		// Only timer passes are affected; direct calls to CallUpdateService still go through while
		// paused.
		paused = true;
	}
	
	public static void Resume()
	{
		paused = false;
	}
	
	public static void Restart()
	{
		CoroutineManager.Instance.ExternalStartCoroutine(Update());
	}
}
