/*
 * Drives the guild panel for registering in an open tournament or declaring an open war, picking
 * the mode on every enable with a tournament preferred over a war. Each init path sets the message
 * and action button from the user's guild state; the war path may start a cool-down that Update
 * refreshes once a second until it ends. A click checks the user's guild role, shows a
 * confirmation prompt and listens for its answer; acceptance calls the mode's service, whose
 * response stores the new warfare or participation and moves to the matching home pane.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Pellabex.UI;

public class WarDeclarationPanel : GuildPanel {	
	/// <summary>
	/// Both prompts share this id, which the accept and cancel handlers compare against the pop-up
	/// that raised the event so other prompts are ignored.
	/// </summary>
	private const string WAR_DECLARATION_PANEL_CONFIRMATION_POP_UP_ID = "WarDeclarationPanelConfirmationPromptPopUp";

	public WarDeclarationPanelView view;

	/// <summary>
	/// Set on each enable; also chooses which service the accepted prompt calls.
	/// </summary>
	private Mode mode;
	private User user;
	private DateTime endCoolDownDate;
	private bool coolingDown;
	/// <summary>
	/// The initial -1 makes the first throttled check in Update pass immediately.
	/// </summary>
	private float lastUpdateTime = -1;

	public enum Mode {
		NO_EVENTS,
		WAR_DECLARE,
		TOURNAMENT_REGISTER
	}

	private void OnEnable() {
		SMTournament openTournament = StaticModelUtils.GetOpenTournament();
		SMWar openWar = StaticModelUtils.GetOpenWar();

		if (openTournament != null) {
			mode = Mode.TOURNAMENT_REGISTER;
			InitForTournamentRegister();
		} else if (openWar != null) {
			mode = Mode.WAR_DECLARE;
			InitForWarDeclare();
		} else {
			mode = Mode.NO_EVENTS;
			InitForNoEvents();
		}

		view.Setup(mode, openTournament);
	}

	public override void Init(object data) {
		OnPanePopulated();
	}

	private void InitForNoEvents() {
		view.HideMessage();
		view.DisableActionButton();
	}

	private void InitForWarDeclare() {
		coolingDown = false;
		user = AppModel.Instance._User;

		if (user.HasGuild) {
			Guild guild = user.Guild;
			
			// A matched guild is waiting for opponents, so declaring again is blocked.
			if (guild.Match) {
				view.ShowMessage(LocalisationManager.Get("war_waiting_for_opponents_message"));
				view.DisableActionButton();
			} else if (guild.IsInWarfare) {
				Warfare warfare = user.Guild.Warfare;

				if (warfare.HasComplete) {
					int coolDownTimeInMinutes;
					TimeSpan roundtime;

					coolDownTimeInMinutes = Convert.ToInt32(AppModel.Instance.GetConfigObject("warCoolDownTime"));
					// The cool-down ends warCoolDownTime minutes after the war's end; a war ending
					// at time T with a value of 30 unlocks at T plus 30 minutes.
					endCoolDownDate = warfare.EndDate.AddMinutes(coolDownTimeInMinutes);
					roundtime = endCoolDownDate - DateTime.Now;

					if (roundtime.TotalMilliseconds < 0) {
						// For the unlikely case that the user has network issues and the response
						// takes over a minute to arrive, show the state as ready to declare again.
						view.HideMessage();
						view.EnableActionButton();
					} else {
						// Update refreshes the cool down text from now on
						coolingDown = true;
						UpdateCoolingDownText();
						view.DisableActionButton();
					}
				} else {
					view.ShowMessage(LocalisationManager.Get("war_in_progress_message"));
					view.DisableActionButton();
				}
			} else {
				// A guild neither matched nor at war, like a user without a guild, gets an enabled
				// button and no message.
				view.HideMessage();
				view.EnableActionButton();
			}
		} else {
			view.HideMessage();
			view.EnableActionButton();
		}
	}

	public void InitForTournamentRegister() {
		user = AppModel.Instance._User;

		// A user already in an active participation cannot register again, so the button stays
		// disabled.
		if (user.IsInActiveParticipation) {
			view.ShowMessage(LocalisationManager.Get("tournament_in_progress_message"));
			view.DisableActionButton();
		} else {
			view.HideMessage();
			view.EnableActionButton();
		}
	}

	private void TryDeclareWar() {
		GuildUserType userType;

		// The button is disabled before any outcome; only the cancel handler, OnServiceError and
		// the cool-down end re-enable it, and the basic-member error path leaves it disabled.
		view.DisableActionButton();
		
		// The user's role in their own guild decides access; basic members only see a permission
		// error.
		userType = (GuildUserType)user.Guild.GetUser(user.Id)._Type;

		if (userType == GuildUserType.GUILD_USER_TYPE_BASIC) {
			ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("war_declaration_wrong_permissions"));	
		} else {
			ViewUtils.ShowPromptPopUp(WAR_DECLARATION_PANEL_CONFIRMATION_POP_UP_ID, false,
				LocalisationManager.Format("war_declare_confirmation", user.Guild.Name),
				LocalisationManager.Get("yes"),
				LocalisationManager.Get("no"), false);
			// Listeners are added per click and removed only when a prompt with this id is
			// accepted or cancelled.
			AddListener(AppViewEvent.PROMPT_ACCEPT, this.OnPromptPopUpAccept);
			AddListener(AppViewEvent.PROMPT_CANCEL, this.OnPromptPopUpCancel);
		}
	}

	private void TryTournamentRegister() {
		GuildUserType userType;

		view.DisableActionButton();
		
		userType = (GuildUserType)user.Guild.GetUser(user.Id)._Type;

		if (userType == GuildUserType.GUILD_USER_TYPE_BASIC) {
			ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("tournament_register_wrong_permissions"));	
		} else {
			ViewUtils.ShowPromptPopUp(WAR_DECLARATION_PANEL_CONFIRMATION_POP_UP_ID, false,
				LocalisationManager.Format("tournament_register_confirmation", user.Guild.Name),
				LocalisationManager.Get("yes"),
				LocalisationManager.Get("no"), false);
			AddListener(AppViewEvent.PROMPT_ACCEPT, this.OnPromptPopUpAccept);
			AddListener(AppViewEvent.PROMPT_CANCEL, this.OnPromptPopUpCancel);
		}
	}

	private void OnPromptPopUpAccept(object source, Dictionary<string,object> data) {
		// source is expected to be the PromptPopUpView that dispatched the event; the id check
		// skips prompts opened by other code.
		PromptPopUpView popUp = source as PromptPopUpView;

		if (popUp.Id == WAR_DECLARATION_PANEL_CONFIRMATION_POP_UP_ID) {
			RemoveListener(AppViewEvent.PROMPT_ACCEPT, this.OnPromptPopUpAccept);
			RemoveListener(AppViewEvent.PROMPT_CANCEL, this.OnPromptPopUpCancel);	

			// The mode captured at enable picks the service; anything but WAR_DECLARE registers
			// for the tournament.
			if (mode == Mode.WAR_DECLARE) {
				ServiceManager.CallWarDeclareService(this.OnCallWarDeclareServiceResponse);
			} else {
				ServiceManager.CallTournamentRegisterService(this.OnCallTournamentRegisterServiceResponse);
			}
		}
	}

	private void OnPromptPopUpCancel(object source, Dictionary<string, object> data) {
		PromptPopUpView popUp = source as PromptPopUpView;

		if (popUp.Id == WAR_DECLARATION_PANEL_CONFIRMATION_POP_UP_ID) {
			RemoveListener(AppViewEvent.PROMPT_ACCEPT, this.OnPromptPopUpAccept);
			RemoveListener(AppViewEvent.PROMPT_CANCEL, this.OnPromptPopUpCancel);
			view.EnableActionButton();
		}
	}

	private void OnCallWarDeclareServiceResponse(IServiceRequest serviceRequest, IServiceResponse response,
	                                             object responseData,object customData) {
		// The delegate handles the response data; OnServiceFail and OnServiceError are passed as
		// the failure callbacks.
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data) {
			if (data.ContainsKey("warfare")) {
				Warfare warfare = new Warfare();

				warfare.Parse(data["warfare"] as Dictionary<string, object>);
				AppModel.Instance._User.Guild.SetWarfare(warfare);
				ViewUtils.ShowWarStartedPopUp(warfare);
				// The warfare id is recorded in the persistent model and saved right after the
				// started pop-up is shown.
				PersistentModelManager.persistentModel.AddNotifiedUnresolvedWarfareId(warfare.Id);
				PersistentModelManager.Save();

				// Guild has matched with one opponent and has entered warfare phase, update view
				// and change pane to the war main panel
				view.ShowMessage(LocalisationManager.Get("war_in_progress_message"));
				Pellabex.UI.PaneNavigator.Instance.RequestPane(new PaneRequest("war_home_panel", null));
			} else {
				// For the unlikely case of not finding an opponent, the view stays as it is and
				// button are disabled, the user can reload the view to declare again.
				view.ShowMessage(LocalisationManager.Get("war_waiting_for_opponents_message"));
			}
		}, this.OnServiceFail, this.OnServiceError);
	}

	private void OnCallTournamentRegisterServiceResponse(IServiceRequest serviceRequest, IServiceResponse response,
	                                             		 object responseData,object customData) {
		OnDataResponse(responseData, delegate(Dictionary<string, object> data) {
			// Without a participation key nothing changes and the button stays disabled.
			if (data.ContainsKey("participation")) {
				Participation participation = new Participation();

				participation.Parse(data["participation"] as Dictionary<string, object>);
				AppModel.Instance._User.Guild.SetParticipation(participation);

				// Guild has been registered for the tournament, update view
				// and change pane to the tournament main panel
				view.ShowMessage(LocalisationManager.Get("tournament_in_progress_message"));
				Pellabex.UI.PaneNavigator.Instance.RequestPane(new PaneRequest("tournament_home_panel", null));
			}
		}, this.OnServiceFail, this.OnServiceError);
	}

	private void OnServiceFail(ConflictError error) {
		// Only guild-missing conflicts are handled; any other conflict type leaves the button
		// disabled.
		switch (error.ErrorType) {
		case ConflictErrorType.GUILD_NOT_FOUND:
		case ConflictErrorType.USER_HAS_NOT_GUILD:
			// For the unlikely case that the guild was broken up while the user was browsing the guild management view,
			// show the no guild view
			EventManager.DispatchEvent(this, GuildEvent.GUILD_REFRESH, null);
			break;
		}
	}

	private void OnServiceError() {
		// For the unlikely case of a timeout or another non DB conflict error, the action
		// button is enabled again so the user can retry.
		view.EnableActionButton();
	}

	private void UpdateCoolingDownText() {
		TimeSpan roundtime = endCoolDownDate - DateTime.Now;

		// Minutes are rounded up, so 61 seconds left shows as 2, and any positive remainder never
		// shows 0.
		view.ShowMessage(LocalisationManager.Format("war_cooling_down_message", Mathf.CeilToInt((float)roundtime.TotalMinutes)));
	}

	private void Update() {
		if (coolingDown) {
			// Throttled to about once a second of game time; once the end time passes, the message
			// clears and the button re-enables.
			if (Time.time - lastUpdateTime >= 1) {
				if (endCoolDownDate <= DateTime.Now) {
					coolingDown = false;
					view.HideMessage();
					view.EnableActionButton();
				} else {
					UpdateCoolingDownText();
				}
				lastUpdateTime = Time.time;
			}
		}
	}

	public void OnActionButtonClick() {
		// Every mode other than WAR_DECLARE, NO_EVENTS included, takes the tournament path.
		if (mode == Mode.WAR_DECLARE) {
			TryDeclareWar();
		} else {
			TryTournamentRegister();
		}
	}
}
