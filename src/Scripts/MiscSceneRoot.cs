/*
 * Sets up the misc scene. On Start it refreshes the user bar, announces the scene as ready, logs
 * it, listens for prompt accepts and hides the loading panel. The shop and settings buttons
 * disable the user bar and view before requesting the next scene, and accepting the
 * SceneDisabledPromptPopUp enables both again.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Misc scene root.
/// </summary>
public class MiscSceneRoot : MonoBehaviour
{
	public MiscView miscView;

	private void Start ()
	{
		this.Init();
	}

	private void Init ()
	{
		UserBarView.Instance.Refresh();

		EventManager.DispatchEvent(this, "AppEvent.MISC_SCENE_READY");
		AnalyticManager.LogScene(Scene.MISC);
		EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", this.OnPromptPopUpAccept);

		ViewUtils.HideLoadingPanel();
	}

	////////////////////
	// DESTROY & TEARDOWN METHODS
	////////////////////

	private void Disable ()
	{
		UserBarView.Instance.Disable();
		this.miscView.Disable();
	}

	private void Enable ()
	{
		UserBarView.Instance.Enable();
		this.miscView.Enable();
	}

	private void OnDestroy ()
	{
		EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", this.OnPromptPopUpAccept);
	}

	////////////////////
	// EVENT HANDLER METHODS
	////////////////////

	private void OnPromptPopUpAccept (object source, Dictionary<string,object> data)
	{
		PromptPopUpView promptPopUpView = source as PromptPopUpView;

		switch (promptPopUpView.Id)
		{
			case "SceneDisabledPromptPopUp":
				this.Enable();
				break;
		}
	}

	public void OnShopButtonClick ()
	{
		// Only a SceneDisabledPromptPopUp accept re-enables the view after this.
		this.Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.SHOP);
	}

	public void OnSettingButtonClick ()
	{
		this.Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.SETTINGS);
	}
}
