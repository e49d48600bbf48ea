/*
 * Lets the user edit a working copy of their squad and commits it to the user only after the
 * server accepts it. Init builds the list's cards before UpdateSquad runs, because UpdateSquad
 * looks up a card for every outlaw of the user and calls it without a null check. After each tap,
 * clear or removal, UpdateSquad redraws places, icons, totals and dimming from the copy, and
 * Enable resets the buttons to match. Leaving disables the scene, then either exits at once or
 * waits for the squad/set response or its service error. Listeners added in Init are removed in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Squad scene root: the squad (leader first) above the list of the user's outlaws. Tapping an outlaw of the list adds
/// it to the squad, unless the squad is full or its space cost would pass the user's limit (then the cost warning
/// shows); tapping a squad member takes it out, the next one leading when the leader goes. Leaving sets a changed
/// squad with squad/set; the back button waits for a squad with a leader.
/// </summary>
public class SquadSceneRoot : MonoBehaviour
{
	public SquadView squadView;

	private User user;
	private List<UserOutlaw> squad;

	////////////////////
	// INIT METHODS
	////////////////////

	private void Start()
	{
		this.Init();
	}

	private void Init()
	{
		this.user = AppModel.Instance._User;
		// A copy, so taps never touch user.Squad; IsSquadChanged compares the two, and only the
		// squad/set response writes the copy back.
		this.squad = new List<UserOutlaw>(this.user.Squad);

		this.InitSquadPlaces();
		this.InitOutlaws();
		this.UpdateSquad();

		UserBarView.Instance.Refresh();
		EventManager.AddListener(AppViewEvent.OUTLAW_CARD_TAP, this.OnOutlawCardTap);
		EventManager.AddListener(AppViewEvent.OUTLAW_CARD_HOLD, this.OnOutlawCardHold);
		EventManager.AddListener("AppEvent.OUTLAW_SORTING_CHANGED", this.OnOutlawSortingChanged);
		EventManager.AddListener(AppEvent.SERVICE_ERROR, this.OnServiceError);
		EventManager.AddListener(AppViewEvent.DEVICE_BACK_BUTTON_CLICK, this.OnDeviceBackButtonClick);

		EventManager.DispatchEvent(this, AppEvent.SQUAD_SCENE_READY);
		AnalyticManager.LogScene(Scene.SQUAD);

		this.Enable();
		ViewUtils.HideLoadingPanel();
	}

	/// <summary>
	/// One space cost text per squad place; a place the scene lacks gets a new text on the top panel.
	/// </summary>
	private void InitSquadPlaces()
	{
		// The array always has User.MAX_SQUAD_SIZE entries: with a maximum of 5 and 3 texts in the
		// scene, texts 3 and 4 are made here; texts beyond the maximum are dropped from the array.
		Text[] texts = new Text[User.MAX_SQUAD_SIZE];

		for (int i = 0; i < texts.Length; i++)
		{
			if (i < this.squadView.textSpaceCost.Length)
			{
				texts[i] = this.squadView.textSpaceCost[i];
			}
			else
			{
				GameObject textGO = new GameObject(string.Format("TextSpaceCost{0}", i));
				textGO.transform.SetParent(this.squadView.topPanelTransform, false);
				texts[i] = textGO.AddComponent<Text>();
			}
		}

		this.squadView.textSpaceCost = texts;
	}

	private void InitOutlaws()
	{
		foreach (UserOutlaw userOutlaw in this.user.Outlaws.Values)
		{
			this.squadView.AddOutlawCardView(userOutlaw, NewOutlawManager.ContainsOutlaw(userOutlaw.Id));
		}

		// Empty cards fill the places from the outlaw count up to user.Slots; with as many outlaws
		// as slots, or more, none are added.
		for (int i = this.user.Outlaws.Count; i < this.user.Slots; i++)
		{
			this.squadView.AddEmptyOutlawCardView();
		}

		this.squadView.SortOutlaws();
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener(AppViewEvent.OUTLAW_CARD_TAP, this.OnOutlawCardTap);
		EventManager.RemoveListener(AppViewEvent.OUTLAW_CARD_HOLD, this.OnOutlawCardHold);
		EventManager.RemoveListener("AppEvent.OUTLAW_SORTING_CHANGED", this.OnOutlawSortingChanged);
		EventManager.RemoveListener(AppEvent.SERVICE_ERROR, this.OnServiceError);
		EventManager.RemoveListener(AppViewEvent.DEVICE_BACK_BUTTON_CLICK, this.OnDeviceBackButtonClick);
	}

	////////////////////
	// SQUAD METHODS
	////////////////////

	/// <summary>
	/// Shows the squad in its places, marks its members in the list, dims the outlaws whose cost no longer fits and
	/// sums the squad's space cost and stats.
	/// </summary>
	private void UpdateSquad()
	{
		this.squadView.ClearSquad();

		int attack = 0;
		int defense = 0;
		int hp = 0;
		int recovery = 0;

		for (int i = 0; i < this.squad.Count; i++)
		{
			UserOutlaw userOutlaw = this.squad[i];
			// Stats come from an Outlaw built at the member's level and ability level, not from
			// the base data alone.
			Outlaw outlaw = new Outlaw(userOutlaw.Outlaw, userOutlaw.Level, userOutlaw.AbilityLevel);

			this.squadView.AddSquadOutlawCardView(i, userOutlaw);
			attack += outlaw.Attack;
			defense += outlaw.Defense;
			hp += outlaw.HP;
			recovery += outlaw.Recovery;
		}

		foreach (UserOutlaw userOutlaw in this.user.Outlaws.Values)
		{
			OutlawCardView outlawCardView = this.squadView.GetOutlawCardView(userOutlaw.Id);
			int index = this.IndexInSquad(userOutlaw);

			if (index >= 0)
			{
				outlawCardView.ShowInUseIcon(index == UserOutlaw.LEADER_OUTLAW_INDEX);
			}
			else
			{
				outlawCardView.HideInUseIcon();
			}
		}

		int squadCost = this.GetSquadCost();
		// An empty squad has no leader, so the ability name is left empty.
		SMPassiveAbility leaderAbility = this.squad.Count > 0 ? this.squad[UserOutlaw.LEADER_OUTLAW_INDEX].Outlaw._passiveAbility : null;

		// The view gets the room left: with a limit of 40 and a squad cost of 32 it gets 8.
		this.squadView.UpdateCards(this.user.MaxOutlawSpaceCost - squadCost);
		this.squadView.UpdateSquadData(
			string.Format("{0}/{1}", squadCost, this.user.MaxOutlawSpaceCost),
			attack.ToString(),
			defense.ToString(),
			hp.ToString(),
			recovery.ToString(),
			leaderAbility != null ? LocalisationManager.Get(leaderAbility._nameKey.Id) : string.Empty);
	}

	private int GetSquadCost()
	{
		int cost = 0;

		foreach (UserOutlaw userOutlaw in this.squad)
		{
			cost += userOutlaw.Outlaw.spaceCost;
		}

		return cost;
	}

	private int IndexInSquad(UserOutlaw userOutlaw)
	{
		// Matches by Id and gives -1 for an outlaw not in the squad; the result is also the place,
		// so LEADER_OUTLAW_INDEX marks the leader.
		return this.squad.FindIndex(member => member.Id == userOutlaw.Id);
	}

	/// <summary>
	/// Order counts: the same members in another order, such as a new leader, make the squad
	/// changed.
	/// </summary>
	private bool IsSquadChanged()
	{
		if (this.squad.Count != this.user.Squad.Count)
		{
			return true;
		}

		for (int i = 0; i < this.squad.Count; i++)
		{
			if (this.squad[i].Id != this.user.Squad[i].Id)
			{
				return true;
			}
		}

		return false;
	}

	private void TryAddToSquad(UserOutlaw userOutlaw)
	{
		// A tap on a full squad is ignored without a message.
		if (this.squad.Count >= User.MAX_SQUAD_SIZE)
		{
			return;
		}

		// A cost equal to the limit is allowed; at 30 used, adding a cost of 12 against a limit of
		// 40 gives 42, so the warning shows 42 and 40.
		int newSquadCost = this.GetSquadCost() + userOutlaw.Outlaw.spaceCost;

		if (newSquadCost > this.user.MaxOutlawSpaceCost)
		{
			this.squadView.ShowCostWarningPopUp(newSquadCost, this.user.MaxOutlawSpaceCost);
			return;
		}

		this.squad.Add(userOutlaw);
		this.UpdateSquad();
		this.Enable();
	}

	////////////////////
	// ENABLE & DISABLE METHODS
	////////////////////

	private void Disable()
	{
		UserBarView.Instance.Disable();
		this.squadView.Disable();
	}

	private void Enable()
	{
		UserBarView.Instance.Enable();
		this.squadView.Enable();
		this.squadView.EnableClearButton();
		this.squadView.EnableSwitchPanelButton();

		// Matches the guard in OnBackButtonClick: an empty squad cannot be left.
		if (this.squad.Count > 0)
		{
			this.squadView.EnableBackButton();
		}
		else
		{
			this.squadView.DisableBackButon();
		}
	}

	////////////////////
	// EVENT HANDLER METHODS
	////////////////////

	private void OnOutlawCardTap(object source, Dictionary<string, object> data)
	{
		// The event's source is the tapped card, whose CustomData holds its UserOutlaw.
		UserOutlaw userOutlaw = (source as OutlawCardView).CustomData as UserOutlaw;
		int index = this.IndexInSquad(userOutlaw);

		AudioManager.Instance.PlayEffect("sfx_action", false);

		if (index >= 0)
		{
			// RemoveAt shifts the later members forward, so removing place 0 gives the leader
			// place to the next member.
			this.squad.RemoveAt(index);
			this.UpdateSquad();
			this.Enable();
		}
		else
		{
			this.TryAddToSquad(userOutlaw);
		}
	}

	private void OnOutlawCardHold(object source, Dictionary<string, object> data)
	{
		App.Instance.ShowOutlawInfoPanel((source as OutlawCardView).CustomData as UserOutlaw, false);
	}

	private void OnOutlawSortingChanged(object source, Dictionary<string, object> data)
	{
		this.squadView.SortOutlaws();
	}

	private void OnCallSquadSetServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		if (responseData is Dictionary<string, object>)
		{
			// A new list is handed over, so later edits to this.squad leave the user's squad as
			// set.
			this.user.SetSquad(new List<UserOutlaw>(this.squad));
			this.user.SetFirstSquadSet(true);
			AnalyticManager.LogEvent("MANAGEMENT", "SET_SQUAD", this.user.ConcatenatedSquadOutlawIds);
			EventManager.DispatchEvent(this, AppEvent.EXIT_SCENE_REQUEST);
		}
	}

	private void OnServiceError(object source, Dictionary<string, object> data)
	{
		// This handler gets every service error; only the squad/set one re-enables the controls
		// that OnBackButtonClick turned off.
		ServiceError serviceError = data["error"] as ServiceError;

		if (serviceError.ServiceName == ServiceManager.SERVICE_NAME_SQUAD_SET)
		{
			ViewUtils.ShowErrorPopUp(String.Empty, LocalisationManager.Get("non_fatal_error"));
			this.Enable();
		}
	}

	private void OnDeviceBackButtonClick(object source, Dictionary<string, object> data)
	{
		this.OnBackButtonClick();
	}

	/// <summary>
	/// Leaves the scene; a changed squad is set first.
	/// </summary>
	public void OnBackButtonClick()
	{
		if (this.squad.Count == 0)
		{
			return;
		}

		// Disabled before the request so no tap can change the squad while the call is pending.
		this.Disable();

		if (!this.IsSquadChanged())
		{
			EventManager.DispatchEvent(this, AppEvent.EXIT_SCENE_REQUEST);
			return;
		}

		// Ids are sent in squad order, leader first.
		string[] squadUserOutlawIds = this.squad.ConvertAll(userOutlaw => userOutlaw.Id).ToArray();
		ServiceManager.CallSquadSetService(this.OnCallSquadSetServiceResponse, squadUserOutlawIds);
	}

	public void OnClearButtonClick()
	{
		// An empty squad turns the back button off through Enable, so the user must pick an outlaw
		// before leaving.
		this.squad.Clear();
		this.UpdateSquad();
		this.Enable();
	}

	public void OnSortButtonClick()
	{
		ViewUtils.ShowOutlawSortingPopup();
	}

	public void OnSwitchPanelButtonClick()
	{
		this.squadView.SwitchPanel();
	}
}
