using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Evolution scene root: the outlaw of the scene data, the product it evolves into (its _evolveProd) and the outlaws
/// the product requires (_evolveReq), each matched with another of the user's outlaws outside the squad. With all of
/// them matched the evolve button calls evolution/outlaw/evolve; the product then takes their place and its info
/// panel opens.
/// </summary>
public class EvolutionSceneRoot : MonoBehaviour
{
	public EvolutionView evolutionView;

	private UserOutlaw userOutlaw;
	private List<UserOutlaw> srcUserOutlaws = new List<UserOutlaw>();
	private bool ready;

	////////////////////
	// INIT METHODS
	////////////////////

	private void Start()
	{
		this.Init();
	}

	private void Init()
	{
		this.userOutlaw = AppModel.Instance.SceneData as UserOutlaw;
		SMOutlaw product = this.userOutlaw.Outlaw._evolveProd;

		this.InitOutlawCardView(this.evolutionView.evolveFromOutlawCardView, this.userOutlaw.Outlaw);
		this.evolutionView.evolveFromOutlawCardView.SetTextLevel(this.userOutlaw.Level);
		this.evolutionView.evolveFromOutlawCardView.SetCustomData(this.userOutlaw);
		this.InitOutlawCardView(this.evolutionView.evolveToOutlawCardView, product);
		this.evolutionView.evolveToOutlawCardView.SetCustomData(product);

		this.evolutionView.SetTextData0(LocalisationManager.Get(product._nameKey.Id));
		this.evolutionView.SetMaxLevelLabel(LocalisationManager.Get("max_level_label"), product.levelCap.ToString());
		this.evolutionView.SetMaxXPLabel(LocalisationManager.Get("max_xp_label"), StaticModelUtils.GetRequiredXPForOutlawLevel(product.levelCap, product.maxXPTier).ToString());

		this.InitRequiredOutlaws(product);

		UserBarView.Instance.Refresh();
		EventManager.AddListener(AppViewEvent.OUTLAW_CARD_HOLD, this.OnOutlawCardHold);
		EventManager.AddListener(AppEvent.SERVICE_ERROR, this.OnServiceError);
		EventManager.AddListener(AppViewEvent.DEVICE_BACK_BUTTON_CLICK, this.OnDeviceBackButtonClick);

		EventManager.DispatchEvent(this, AppEvent.EVOLUTION_SCENE_READY);
		AnalyticManager.LogScene(Scene.EVOLUTION);

		this.Enable();
		ViewUtils.HideLoadingPanel();
	}

	private void InitOutlawCardView(OutlawCardView outlawCardView, SMOutlaw outlaw)
	{
		SMElement element = outlaw._element;
		outlawCardView.Init(outlaw._image.Id, element._minicardBackgroundImage.Id, element._minicardForegroundImage.Id, outlaw.portraitZoom, outlaw.portraitReg);
	}

	/// <summary>
	/// One card per required outlaw: ready when another of the user's outlaws of that kind is outside the squad;
	/// otherwise dimmed, with the in-use icon when the only ones are in the squad.
	/// </summary>
	private void InitRequiredOutlaws(SMOutlaw product)
	{
		User user = AppModel.Instance._User;

		for (int i = 0; i < product._evolveReq.Length; i++)
		{
			SMOutlaw required = product._evolveReq[i];
			List<UserOutlaw> candidates = user.GetOutlawWithSMOutlaw(required).FindAll(candidate => candidate.Id != this.userOutlaw.Id && !this.srcUserOutlaws.Contains(candidate));
			UserOutlaw src = candidates.Find(candidate => !user.IsUserOutlawSquad(candidate));
			UserOutlaw squadMember = candidates.Find(candidate => user.IsUserOutlawSquad(candidate));
			bool inSquad = src == null && squadMember != null;

			OutlawCardView outlawCardView = this.evolutionView.AddRequiredOutlawCardView(i, required, src != null, inSquad, inSquad && user.IsUserOutlawSquadLeader(squadMember));

			if (src != null)
			{
				this.srcUserOutlaws.Add(src);
				outlawCardView.SetTextLevel(src.Level);
				outlawCardView.SetCustomData(src);
			}
			else
			{
				outlawCardView.SetCustomData(required);
			}
		}

		this.ready = this.srcUserOutlaws.Count == product._evolveReq.Length;
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener(AppViewEvent.OUTLAW_CARD_HOLD, this.OnOutlawCardHold);
		EventManager.RemoveListener(AppEvent.SERVICE_ERROR, this.OnServiceError);
		EventManager.RemoveListener(AppViewEvent.DEVICE_BACK_BUTTON_CLICK, this.OnDeviceBackButtonClick);
	}

	////////////////////
	// ENABLE & DISABLE METHODS
	////////////////////

	private void Disable()
	{
		UserBarView.Instance.Disable();
		this.evolutionView.DisableBackButton();
		this.evolutionView.DisableEvolveButton();
		this.evolutionView.DisableOutlaws();
	}

	private void Enable()
	{
		UserBarView.Instance.Enable();
		this.evolutionView.EnableBackButton();
		this.evolutionView.EnableOutlaws();

		if (this.ready)
		{
			this.evolutionView.EnableEvolveButton();
		}
		else
		{
			this.evolutionView.DisableEvolveButton();
		}
	}

	////////////////////
	// EVENT HANDLER METHODS
	////////////////////

	public void OnEvolveButtonClick()
	{
		if (!this.ready)
		{
			return;
		}

		this.Disable();
		ServiceManager.CallEvolutionOutlawEvolveService(this.OnCallEvolutionOutlawEvolveServiceResponse, this.userOutlaw.Id, this.srcUserOutlaws.ConvertAll(src => src.Id));
	}

	/// <summary>
	/// The evolved user: the product keeps the evolved outlaw's id; nothing is left to evolve here, so the back button glows.
	/// </summary>
	private void OnCallEvolutionOutlawEvolveServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> data = responseData as Dictionary<string, object>;

		if (data != null)
		{
			User user = AppModel.Instance._User;
			user.Parse(data["user"] as Dictionary<string, object>);
			UserBarView.Instance.Refresh();

			this.userOutlaw = user.Outlaws[this.userOutlaw.Id];
			this.ready = false;
			this.evolutionView.ShowEvolutionEffect();
			this.Enable();
			this.evolutionView.GlowBackButton();
			AnalyticManager.LogEvent("MANAGEMENT", "EVOLVE_OUTLAW", this.userOutlaw.Outlaw.Id);

			App.Instance.ShowOutlawInfoPanel(this.userOutlaw, true);
		}
	}

	private void OnOutlawCardHold(object source, Dictionary<string, object> data)
	{
		object outlaw = (source as OutlawCardView).CustomData;

		if (outlaw is UserOutlaw)
		{
			App.Instance.ShowOutlawInfoPanel(outlaw as UserOutlaw, false);
		}
		else
		{
			App.Instance.ShowOutlawInfoPanel(outlaw as SMOutlaw, false);
		}
	}

	private void OnServiceError(object source, Dictionary<string, object> data)
	{
		ServiceError serviceError = data["error"] as ServiceError;

		if (serviceError.ServiceName == ServiceManager.SERVICE_NAME_EVOLUTION_OUTLAW_EVOLVE)
		{
			ViewUtils.ShowErrorPopUp(String.Empty, LocalisationManager.Get("non_fatal_error"));
			this.Enable();
		}
	}

	private void OnDeviceBackButtonClick(object source, Dictionary<string, object> data)
	{
		this.OnBackButtonClick();
	}

	public void OnBackButtonClick()
	{
		this.Disable();
		this.evolutionView.DeGlowBackButton();
		EventManager.DispatchEvent(this, AppEvent.EXIT_SCENE_REQUEST);
	}
}
