/*
 * Drives the top and bottom user bar as a scene singleton. It draws level and energy bars, the
 * user's name, level and currency values, and badge counts on four navigation buttons. Scripted
 * DLS actions, registered in Awake, can hide parts of the bar, hide currency containers, and lock,
 * disable or enable buttons. The hidden flags and the energy countdown state are static, so they
 * outlive a destroyed bar, and Start reapplies the flags to a new one through HandleHiddenUI.
 * Per-button calls find their target by ButtonName in a list that Start builds. Update turns the
 * values stored by UpdateEnergyTime into a countdown label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// View for the user bar.
/// </summary>
public class UserBarView : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the most recently awakened bar is the one other code reaches.
	/// </summary>
	public static UserBarView Instance { get; private set; }			// Gets the instance of this singleton.

	// Properties
	public bool Disabled { get; private set; }							// Gets whether upper navigation is disabled

	// Inspector fields
	public Image levelBarFill;
	public Image energyBarFill;
	public Text textLevel;
	public Text textUserName;
	public Text textEnergy;
	public Text textEnergyTime;
	public UserBarCurrencyView guildTokensContainer;
	public UserBarCurrencyView infamyContainer;
	public UserBarCurrencyView oilContainer;
	public UserBarCurrencyView cobaltContainer;
	public GameObject footer;
	public GameObject footerMenu;

	public UserBarButton areaButton;
	public UserBarButton managementButton;
	public UserBarButton lotteryButton;
	public UserBarButton miscButton;
	/// <summary>
	/// Filled in Start. Until then it is null, the name lookup returns null and the all-button
	/// loops in Disable, Enable, Lock and Unlock do nothing.
	/// </summary>
	private List<UserBarButton> userBarButtons;
	public RoosterView areaRooster;
	public RoosterView managementRooster;
	public RoosterView warKillsRemainingRooster;
	public RoosterView miscRooster;
	public RoosterView lotteryRooster;
	public MessageButtonView messageButtonView;

	public Transform outlawInfoPanelContainerTransform;

	public GameObject headerLeftContainer;
	public GameObject headerRightContainer;

	// Static state
	static int energyRecoveryRate = -1;									// How long it takes to regenerate 1 energy.
	/// <summary>
	/// Seconds already spent in the current recovery period when UpdateEnergyTime was last called.
	/// Update shows nothing while this or updateEnergyTime is zero.
	/// </summary>
	static float energyTime;											// How many seconds of the energy
	static float updateEnergyTime;										// The real time from energy update

	/// <summary>
	/// Update rewrites the label only when the whole-second countdown differs from this value, not
	/// on every frame.
	/// </summary>
	static int lastTimeLeft;											// How many seconds left for the next energy; repeat checking 

	/// <summary>
	/// These flags are static so a recreated bar can restore what scripts hid. The Hide and Show
	/// methods keep them in step with the objects they toggle.
	/// </summary>
	static bool hidden;													// Is whole user bar hidden
	static bool footerHidden;											// Is user bar footer hidden
	static bool rightHeaderHidden;										// Is user bar right header hidden
	static bool leftHeaderHidden;										// Is user bar left header hidden
	static bool infamyHidden;											// Should the infamy container stay hidden
	static bool guildTokensHidden;										// Should the guild tokens container stay hidden
	static bool oilHidden;												// Should the oil container stay hidden
	static bool cobaltHidden;											// Should the cobalt container stay hidden

	// PRIVATE METHODS
	void Awake()
	{
		// Runs before any Start, so other components can use Instance and the DLS aliases from
		// their own Start.
		Instance = this;
		// Registration happens before the button list exists. Per-button actions that arrive
		// before Start find no button.
		RegisterDLSAliases();
	}

	void Start()
	{
		// These names are the keys used by GetUserBarButtonByName and the DLS button actions that
		// take a name.
		areaButton.ButtonName = "AreaButton";
		managementButton.ButtonName = "ManagementButton";
		lotteryButton.ButtonName = "LotteryButton";
		miscButton.ButtonName = "MiscButton";

		areaButton.Rooster = areaRooster;
		managementButton.Rooster = managementRooster;
		miscButton.Rooster = miscRooster;
		lotteryButton.Rooster = lotteryRooster;

		userBarButtons = new List<UserBarButton>();
		userBarButtons.Add(areaButton);
		userBarButtons.Add(managementButton);
		userBarButtons.Add(lotteryButton);
		userBarButtons.Add(miscButton);

		EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
		EventManager.AddListener("AppEvent.LANGUAGE_SWITCH", OnLanguageSwitch);
		EventManager.AddListener("AppEvent.MAIN_SCENE_READY", OnMainSceneReady);
		EventManager.AddListener("AppEvent.USER_GIFTED_CURRENCY", OnUserGiftedCurrency);
		EventManager.AddListener("AppEvent.WAR_INFO_UPDATED", OnWarInfoUpdated);

		// Runs once the list is filled. Buttons marked Locked stay disabled, because EnableButton
		// skips them.
		Enable();

		// Runs before HandleHiddenUI, so guild-lock changes to the infamy and guild-token flags
		// are applied in the same pass.
		CheckForLevelLocks();
		HandleHiddenUI();
		UpdateButtonLabels();
		RefreshRoosters();
	}

	/// <summary>
	/// Registers the methods for DLS invocations.
	/// </summary>
	void RegisterDLSAliases()
	{
		// Each key matches one Unregister call in UnregisterDLSAliases. A key added here needs a
		// matching removal there.
		DLSManager.RegisterAction("UserBarView:Hide", 						Hide);
		DLSManager.RegisterAction("UserBarView:Show", 						Show);
		DLSManager.RegisterAction("UserBarView:HideFooter", 				HideFooter);
		DLSManager.RegisterAction("UserBarView:ShowFooter", 				ShowFooter);
		// The generic forms pass script arguments through: a button name, and for UnlockButton
		// also the weld-effect flag.
		DLSManager.RegisterAction<string>("UserBarView:LockButton", 		LockButton);
		DLSManager.RegisterAction<string, bool>("UserBarView:UnlockButton", UnlockButton);
		DLSManager.RegisterAction<string>("UserBarView:DisableButton", 		DisableButton);
		DLSManager.RegisterAction<string>("UserBarView:EnableButton", 		EnableButton);

		DLSManager.RegisterAction("UserBarView:Lock", 						Lock);
		DLSManager.RegisterAction("UserBarView:Unlock", 					Unlock);
		DLSManager.RegisterAction("UserBarView:Disable", 					Disable);
		DLSManager.RegisterAction("UserBarView:Enable", 					Enable);

		DLSManager.RegisterAction("UserBarView:HideLeftHeader", 			HideLeftHeader);
		DLSManager.RegisterAction("UserBarView:ShowLeftHeader", 			ShowLeftHeader);
		DLSManager.RegisterAction("UserBarView:HideRightHeader", 			HideRightHeader);
		DLSManager.RegisterAction("UserBarView:ShowRightHeader", 			ShowRightHeader);

		DLSManager.RegisterAction("UserBarView:HideGuildTokens", 			HideGuildTokens);
		DLSManager.RegisterAction("UserBarView:ShowGuildTokens", 			ShowGuildTokens);
		DLSManager.RegisterAction("UserBarView:RevealGuildTokens", 			RevealGuildTokens);
		DLSManager.RegisterAction("UserBarView:HideInfamy", 				HideInfamy);
		DLSManager.RegisterAction("UserBarView:ShowInfamy", 				ShowInfamy);
		DLSManager.RegisterAction("UserBarView:RevealInfamy", 				RevealInfamy);
		DLSManager.RegisterAction("UserBarView:HideCobalt", 				HideCobalt);
		DLSManager.RegisterAction("UserBarView:ShowCobalt", 				ShowCobalt);
		DLSManager.RegisterAction("UserBarView:RevealCobalt", 				RevealCobalt);
		DLSManager.RegisterAction("UserBarView:HideOil", 					HideOil);
		DLSManager.RegisterAction("UserBarView:ShowOil", 					ShowOil);
		DLSManager.RegisterAction("UserBarView:RevealOil", 					RevealOil);

		DLSManager.RegisterAction("UserBarView:RefreshRoosters", 			RefreshRoosters);
		DLSManager.RegisterAction("UserBarView:Refresh", 					Refresh);
	}

	/// <summary>
	/// Callback for change in language.
	/// </summary>
	void OnLanguageSwitch(object source, Dictionary<string, object> data)
	{
		UpdateButtonLabels();
	}

	/// <summary>
	/// Once the main scene is ready, the guild lock state and all badge counts are worked out
	/// again.
	/// </summary>
	void OnMainSceneReady(object source, Dictionary<string, object> data)
	{
		CheckForLevelLocks();
		RefreshRoosters();
	}

	void OnWarInfoUpdated(object source, Dictionary<string, object> data)
	{
		RefreshRoosters();
	}

	/// <summary>
	/// Updates the localized text for button labels
	/// </summary>
	void UpdateButtonLabels()
	{
		areaButton.ButtonLabel = LocalisationManager.Get("user_bar_button_contracts_label");
		managementButton.ButtonLabel = LocalisationManager.Get("user_bar_button_outlaws_label");
		lotteryButton.ButtonLabel = LocalisationManager.Get("user_bar_button_lottery_label");
		miscButton.ButtonLabel = LocalisationManager.Get("user_bar_button_shop_label");
	}

	/// <summary>
	/// Callback for gifting currency event.
	/// </summary>
	void OnUserGiftedCurrency(object source, Dictionary<string, object> data)
	{
		Refresh();
	}

	/// <summary>
	/// Locks the relevant buttons and currency containers based on level.
	/// </summary>
	private void CheckForLevelLocks()
	{
		// With no user loaded, the infamy and guild-token flags keep their current values.
		if(AppModel.Instance._User != null)
		{
			// A locked guild button hides both guild currencies. When it is unlocked, only the
			// flags are cleared and neither container is shown, so one that is already hidden
			// stays hidden until something shows it.
			if(GuildButton.Instance.IsLocked())
			{
				HideInfamy();
				HideGuildTokens();
			}
			else
			{
				infamyHidden = false;
				guildTokensHidden = false;
			}
		}
	}

	/// <summary>
	/// Handles DLS dependent hidden UI
	/// </summary>
	void HandleHiddenUI()
	{
		// This method only hides. A false flag leaves its element in whatever state it already
		// has.
		if (hidden)
		{
			gameObject.SetActive(false);
		}
		if (footerHidden)
		{
			footer.SetActive(false);
			footerMenu.SetActive(false);
		}
		if (leftHeaderHidden)
		{
			headerLeftContainer.SetActive(false);
		}
		if (rightHeaderHidden)
		{
			headerRightContainer.SetActive(false);
		}
		if (guildTokensHidden)
		{
			guildTokensContainer.Hide();
		}
		if (infamyHidden)
		{
			infamyContainer.Hide();
		}
		if (oilHidden)
		{
			oilContainer.Hide();
		}
		if (cobaltHidden)
		{
			cobaltContainer.Hide();
		}
	}
  
	/// <summary>
	/// Each Hide/Show pair sets its static flag before toggling the object, so a recreated bar
	/// restores the same state.
	/// </summary>
	void HideLeftHeader()
	{
		leftHeaderHidden = true;
		headerLeftContainer.SetActive(false);
	}

	void ShowLeftHeader()
	{
		leftHeaderHidden = false;
		headerLeftContainer.SetActive(true);
	}

	void HideRightHeader()
	{
		rightHeaderHidden = true;
		headerRightContainer.SetActive(false);
	}

	void ShowRightHeader()
	{
		rightHeaderHidden = false;
		headerRightContainer.SetActive(true);
	}

	/// <summary>
	/// Reveal all four currency containers.
	/// </summary>
	void RevealGuildTokens()
	{
		// Clears the flag just as ShowGuildTokens does, but calls the container's Reveal instead
		// of Show. The other Reveal methods follow the same pattern.
		guildTokensHidden = false;
		guildTokensContainer.Reveal();
	}

	void RevealInfamy()
	{
		infamyHidden = false;
		infamyContainer.Reveal();
	}

	void RevealOil()
	{
		oilHidden = false;
		oilContainer.Reveal();
	}

	void RevealCobalt()
	{
		cobaltHidden = false;
		cobaltContainer.Reveal();
	}

	// Hide or show all four currency containers.
	void HideGuildTokens()
	{
		guildTokensHidden = true;
		guildTokensContainer.Hide();
	}

	void ShowGuildTokens()
	{
		guildTokensHidden = false;
		guildTokensContainer.Show();	
	}

	void HideInfamy()
	{
		infamyHidden = true;
		infamyContainer.Hide();	
	}

	void ShowInfamy()
	{
		infamyHidden = false;
		infamyContainer.Show();	
	}

	void HideOil()
	{
		oilHidden = true;
		oilContainer.Hide();
	}

	void ShowOil()
	{
		oilHidden = false;
		oilContainer.Show();
	}

	void HideCobalt()
	{
		cobaltHidden = true;
		cobaltContainer.Hide();
	}

	void ShowCobalt()
	{
		cobaltHidden = false;
		cobaltContainer.Show();
	}

	/// <summary>
	/// Updates user level bar, energy bar values and numerical values.
	/// </summary>
	public void Refresh()
	{
		AppModel appModel = AppModel.Instance;
		// Reads the user without a null check, so a user must be loaded before this runs.
		User user = appModel._User;

		// Keeps at least 5% of the bar filled and maps progress onto the rest. Progress 0.5 gives
		// 0.05 + 0.475 = 0.525, and progress 1 gives 1.0.
		levelBarFill.rectTransform.localScale = new Vector3(Mathf.Clamp01(0.05f + StaticModelUtils.GetUserLevelProgress(user.Level, user.XP) * 0.95f), 1, 1);
		// The ratio is capped at 0.95 before the 0.05 is added. Energy 30 of 60 gives 0.55, a full
		// 60 of 60 gives 0.95 + 0.05 = 1.0, and 90 of 60 also gives 1.0.
		energyBarFill.rectTransform.localScale = new Vector3(Mathf.Clamp01(0.05f + Mathf.Min(user.Energy / (float)user.MaxEnergy, 0.95f)), 1, 1);

		textLevel.text = user.Level.ToString();
		textUserName.text = user.Name;

		guildTokensContainer.SetValue(user.GuildTokens, true);
		oilContainer.SetValue(user.Oil, true);
		cobaltContainer.SetValue(user.Cobalt, true);

		// Infamy appears only during active warfare. The container's Show is called directly here,
		// so the infamyHidden flag stays as it was.
		if (user.IsInActiveWarfare)
		{
			infamyContainer.Show();
			infamyContainer.SetValue(user.Infamy, true);
		}
		else
		{
			infamyContainer.Hide();
		}

		textEnergy.text = user.Energy.ToString();

		GuildButton.Instance.Refresh();
	}

	/// <summary>
	/// Updates the elements that show badge counts, like the number of war Outlaws still available to kill.
	/// </summary>
	public void RefreshRoosters()
	{
		// The management badges are updated only while the management button is active.
		if(managementButton.gameObject.activeSelf)
		{
			int warOutlawsRemaining = 0;
            User user = AppModel.Instance._User;
            if(user != null && user.IsInActiveWarfare)
			{
                Warfare warfare = user.Guild.Warfare;
                int userAvailableOutlaws = warfare.GetWarOutlawsAvailableForUser(user).Count;
				int userKilledOutlaws = warfare.GetOutlawsKilledByUserInCurrentDistribution(user).Count;
                // Five available and two killed leave 3. That count goes on the war badge and the
                // management badge is hidden. Zero or fewer falls back to the general management
                // count.
                warOutlawsRemaining = userAvailableOutlaws - userKilledOutlaws;
			}

			if(warOutlawsRemaining > 0)
			{
				warKillsRemainingRooster.SetCount(warOutlawsRemaining);
				managementRooster.Hide();
			}
			else
			{
				managementRooster.SetCount(RoosterManager.GetRooster(RoosterCategory.MANAGEMENT));
				warKillsRemainingRooster.Hide();
			}
		}

		// Misc shows an exclamation mark rather than a number, and only when its category count is
		// above zero.
		if (miscButton.gameObject.activeSelf && RoosterManager.GetRooster(RoosterCategory.MISC) > 0)
		{
			miscRooster.SetExclamation();
		}

		if(lotteryButton.gameObject.activeSelf)
		{
			lotteryRooster.SetCount(RoosterManager.GetRooster(RoosterCategory.LOTTERY_PREMIUM));
		}

		// The guild button keeps its own badges. It is refreshed on every call, whatever state the
		// user bar buttons are in.
		GuildButton.Instance.RefreshRoosters();
	}

	/// <summary>
	/// Updates the energy time values.
	/// </summary>
	public void UpdateEnergyTime(float newEnergyTime)
	{
		// Pairs the elapsed recovery time with the real time it was reported, so Update can add
		// the time passed since then.
		energyTime = newEnergyTime;
		updateEnergyTime = Time.realtimeSinceStartup;
	}

	public void ClearEnergyTime()
	{
		// Update writes the label again at the next change in the whole-second countdown, as long
		// as both stored energy times are nonzero.
		textEnergyTime.text = string.Empty;
	}

	// ##################################################
	// BELOW IS ALL OF THE CODE RELATED TO BUTTON LOCKING
	// ##################################################

	/// <summary>
	/// Adds the button lock prefab to the given button.
	/// </summary>
	public void AddLockPrefab(Button targetButton, string unlockText = "", float lockOffsetX = 0, float lockOffsetY = 0)
	{
		// The child must be named "ButtonLock", because RemoveLockPrefab and UnlockButton look it
		// up by that name.
		GameObject buttonLock = GameObjectUtils.InstantiatePrefab("App/UI/ButtonLock", "ButtonLock", targetButton.transform);

		// Provided we have correctly parented the button, we should zero out these values to avoid changes in button size/position from deviant values
		RectTransform buttonLockRectTransform = buttonLock.GetComponent<RectTransform>();
		RectTransform targetRectTransform = targetButton.GetComponent<RectTransform>();
		// Copies the target's anchors and pivot, so the offsets are measured from the same anchor
		// point as the button itself.
		buttonLockRectTransform.anchorMin = targetRectTransform.anchorMin;
		buttonLockRectTransform.anchorMax = targetRectTransform.anchorMax;
		buttonLockRectTransform.pivot = targetRectTransform.pivot;
		buttonLockRectTransform.anchoredPosition = new Vector2(lockOffsetX, lockOffsetY);

		buttonLock.GetComponent<ButtonLockView>().UnlockText = unlockText;
	}

	/// <summary>
	/// Removes a Button lock prefab that is already instantiated.
	/// </summary>
	void RemoveLockPrefab(UserBarButton targetButton, bool useWeldEffect)
	{
		Transform buttonLock = targetButton.transform.FindChild("ButtonLock");
		RectTransform buttonRectTransform = targetButton.GetComponent<RectTransform>();
		
		if(buttonLock == null)
		{
			Debug.LogWarning("Cannot find child object 'ButtonLock' in GameObject '" + targetButton.name + "'");
			return;
		}
		
		if(useWeldEffect == true)
		{
			Transform weldEffect = buttonLock.transform.FindChild("WeldingEffect");
			
			if(weldEffect == null)
			{
				Debug.LogWarning("Cannot find child object: 'WeldEffect' in GameObject 'ButtonLock'");
				return;
			}
			
			Transform staticLock = buttonLock.transform.FindChild("StaticLock");

			// On a button anchored to the right edge, the weld effect's x is mirrored, so 20
			// becomes -20. Each weld on such a button mirrors it again.
			if(buttonRectTransform.anchorMax.x == 1f)
				weldEffect.localPosition = new Vector3(weldEffect.localPosition.x * -1,weldEffect.localPosition.y, weldEffect.localPosition.z);

			weldEffect.gameObject.SetActive(true);
			staticLock.gameObject.SetActive(false);

			// On the weld path the button stays disabled for 6 seconds. EnableButtonDelay then
			// calls EnableButton.
			float weldTime = 6f;
			StartCoroutine(EnableButtonDelay(targetButton.name, weldTime));
		}
		else
		{
			// Locked is cleared first, because EnableButton does nothing for a locked button.
			targetButton.Locked = false;
			EnableButton(targetButton.ButtonName);
		}
	}

	IEnumerator<YieldInstruction> EnableButtonDelay(string buttonName, float delay)
	{
		yield return new WaitForSeconds(delay);

		EnableButton(buttonName);
	}

	/// <summary>
	/// Waits a fixed 3 seconds before hiding the welding effect, then another lockFadeTime seconds
	/// in UnlockEnableDelay, for 3 + lockFadeTime seconds in all.
	/// </summary>
	IEnumerator<YieldInstruction> LockFadeDelay(GameObject buttonLock, float lockFadeTime, UserBarButton targetButton)
	{
		yield return new WaitForSeconds(3);

		// Hide welding-effect
		buttonLock.transform.FindChild("WeldingEffect").gameObject.SetActive(false);

		// Start unlock-delay
		StartCoroutine( UnlockEnableDelay(targetButton, lockFadeTime) );
	}

	void FadeLock(GameObject buttonLock, float lockFadeTime)
	{
		// Fades only the lock's own Image to transparent. The final true makes the fade use
		// unscaled time, so it still runs while the game is paused.
		buttonLock.GetComponent<Image>().CrossFadeAlpha(0, lockFadeTime, true);
	}

	IEnumerator<YieldInstruction> UnlockEnableDelay(UserBarButton targetButton, float delay)
	{
		yield return new WaitForSeconds(delay);

		EnableButton(targetButton.ButtonName);

		// Badges are refreshed after enabling, so counts changed during the delay show on the
		// restored rooster.
		RefreshRoosters();
	}

	/// <summary>
	/// A linear search by ButtonName. It returns null for an unknown name or before Start has built
	/// the list.
	/// </summary>
	private UserBarButton GetUserBarButtonByName(string buttonName)
	{
		if(userBarButtons != null)
		{
			foreach (UserBarButton userBarButton in userBarButtons)
			{
				if (userBarButton.ButtonName == buttonName)
				{
					return userBarButton;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Lock a button.
	/// </summary>
	void LockButton(string targetButtonName)
	{
		UserBarButton targetButton = GetUserBarButtonByName(targetButtonName);
		// A button that is already locked is skipped, so a second lock prefab is never added.
		// Locked is set after disabling, and from then on EnableButton refuses the button until it
		// is unlocked.
		if (!targetButton.Locked)
		{
			DisableButton(targetButton.ButtonName);
			targetButton.Locked = true;
			AddLockPrefab(targetButton);
		}
	}

	/// <summary>
	/// Unlocks a button and enables it.
	/// </summary>
	void UnlockButton(string targetButtonName, bool useWeldEffect)
	{
		UserBarButton targetButton = GetUserBarButtonByName(targetButtonName);
		// Locked is cleared even when no lock child is found, but in that case nothing enables the
		// button. On the weld path it is cleared at once, so the delayed EnableButton call can
		// succeed.
		if (targetButton.Locked)
		{
			Transform buttonLock = targetButton.transform.FindChild("ButtonLock");
			if (buttonLock != null)
			{
				RemoveLockPrefab(targetButton, useWeldEffect);
			}
			targetButton.Locked = false;
		}
	}

	/// <summary>
	/// Disables a button.
	/// </summary>
	void DisableButton(string targetButtonName)
	{
		UserBarButton targetButton = GetUserBarButtonByName(targetButtonName);
		// Safe to repeat, since an already disabled button is skipped. Only the first Text child
		// is recolored, and only if it is named "ButtonTitle".
		if (!targetButton.Disabled)
		{
			targetButton.Disabled = true;
			Text buttonText = targetButton.GetComponentInChildren<Text>();
			if (buttonText && buttonText.name == "ButtonTitle")
			{
				buttonText.color = ViewUtils.DISABLED_BUTTON_COLOR;
			}
			// The rooster is hidden while the button is disabled, and EnableButton shows it again.
			if (targetButton.Rooster)
			{
				targetButton.Rooster.Hide();
			}
			ViewUtils.SetButtonInteractable(targetButton, false, true);
		}
	}

	/// <summary>
	/// Enables a button.
	/// </summary>
	void EnableButton(string targetButtonName)
	{
		UserBarButton targetButton = GetUserBarButtonByName(targetButtonName);
		// A button must be both unlocked and disabled to change, so locked buttons stay disabled
		// through a bar-wide Enable.
		if (!targetButton.Locked && targetButton.Disabled)
		{
			targetButton.Disabled = false;
			Text buttonText = targetButton.GetComponentInChildren<Text>();
			if (buttonText && buttonText.name == "ButtonTitle")
			{
				buttonText.color = ViewUtils.ENABLED_BUTTON_COLOR;
			}
			if (targetButton.Rooster)
			{
				targetButton.Rooster.Show();
			}
			ViewUtils.SetButtonInteractable(targetButton, true, true);
		}
	}

	void DisableMessageButton()
	{
		messageButtonView.Disable();
	}

	void EnableMessageButton()
	{
		messageButtonView.Enable();
	}

	/// <summary>
	/// Hides the entire user bar.
	/// </summary>
	public void Hide()
	{
		hidden = true;
		if (gameObject != null)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the entire user bar.
	/// </summary>
	public void Show()
	{
		hidden = false;
		if (gameObject != null)
		{
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the footer menu.
	/// </summary>
	public void HideFooter()
	{
		footerHidden = true;
		if(footer)
		{
			footer.SetActive(false);
		}
		if (footerMenu != null)
		{
			footerMenu.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the footer menu.
	/// </summary>
	public void ShowFooter()
	{
		footerHidden = false;
		if(footer)
		{
			footer.SetActive(true);
		}
		if (footerMenu != null)
		{
			footerMenu.SetActive(true);
		}
	}
	
	/// <summary>
	/// Disables all of the user bar buttons.
	/// </summary>
	public void Disable()
	{
		// Beyond the four buttons, this also turns off the cobalt container, the message button
		// and the guild button.
		Disabled = true;
		if (userBarButtons != null)
		{
			foreach (UserBarButton userBarButton in userBarButtons)
			{
				DisableButton(userBarButton.ButtonName);
			}
		}
		cobaltContainer.Disable();
		DisableMessageButton();
		GuildButton.Instance.Disable();
	}

	/// <summary>
	/// Enables all of the user bar buttons.
	/// </summary>
	public void Enable()
	{
		// Re-enables the same set that Disable turned off. Locked buttons are the exception and
		// stay disabled.
		Disabled = false;
		if (userBarButtons != null)
		{
			foreach (UserBarButton userBarButton in userBarButtons)
			{
				EnableButton(userBarButton.ButtonName);
			}
		}
		cobaltContainer.Enable();
		EnableMessageButton();
		GuildButton.Instance.Enable();
	}

	/// <summary>
	/// Locks all of the user bar buttons.
	/// </summary>
	public void Lock()
	{
		if (userBarButtons != null)
		{
			foreach (UserBarButton userBarButton in userBarButtons)
			{
				LockButton(userBarButton.ButtonName);
			}
		}
	}

	/// <summary>
	/// Unlocks all of the user bar buttons.
	/// </summary>
	public void Unlock()
	{
		if (userBarButtons != null)
		{
			foreach (UserBarButton userBarButton in userBarButtons)
			{
				// Unlocks without the weld effect, so each button that had a lock child is enabled
				// at once.
				UnlockButton(userBarButton.ButtonName, false);
			}
		}
	}

	/// <summary>
	/// Updates the energy time text.
	/// </summary>
	void Update()
	{
		// Stays idle until UpdateEnergyTime has stored nonzero values.
		if (updateEnergyTime != 0 && energyTime != 0)
		{
			if (energyRecoveryRate == -1)
			{
				energyRecoveryRate = Convert.ToInt32(AppModel.Instance.GetConfigObject("energyRecoveryRate")) / 1000;
			}
			// With a rate of 300, an energyTime of 120 and 30 seconds elapsed, 300 - 120 - 30 =
			// 150, which shows as "02:30".
			int currentFrameTime = Mathf.RoundToInt(Time.realtimeSinceStartup - updateEnergyTime);
			int secondsUntilEnergyIncrease = energyRecoveryRate - Mathf.RoundToInt(energyTime) - currentFrameTime;
			if (secondsUntilEnergyIncrease != lastTimeLeft)
			{
				int minutesLeft = secondsUntilEnergyIncrease / 60;
				int secondsLeft = secondsUntilEnergyIncrease % 60;
				// Pads values below 10, so 2 becomes "02". At zero or below, these strings go
				// unused and the "updating" text is shown instead.
				string minStr = (minutesLeft > 9) ? minutesLeft.ToString() : "0" + minutesLeft;
				string secStr = (secondsLeft > 9) ? secondsLeft.ToString() : "0" + secondsLeft;
				if (secondsUntilEnergyIncrease > 0)
				{
					textEnergyTime.text = LocalisationManager.Format("energy_next", minStr, secStr);
				}
				else
				{
					textEnergyTime.text = LocalisationManager.Get("energy_updating");
				}
				// Because this is static, a new bar rewrites the label only once the countdown
				// moves off the last value written.
				lastTimeLeft = secondsUntilEnergyIncrease;
			}
		}
	}

	/// <summary>
	/// Unregisters the methods for DLS invocations.
	/// </summary>
	void UnregisterDLSAliases()
	{
		// Mirrors RegisterDLSAliases. Any key left here unremoved would still point at a destroyed
		// instance.
		DLSManager.Unregister("UserBarView:Hide");
		DLSManager.Unregister("UserBarView:Show");
		DLSManager.Unregister("UserBarView:HideFooter");
		DLSManager.Unregister("UserBarView:ShowFooter");
		DLSManager.Unregister("UserBarView:Disable");
		DLSManager.Unregister("UserBarView:Enable");
		DLSManager.Unregister("UserBarView:Lock");
		DLSManager.Unregister("UserBarView:Unlock");
		DLSManager.Unregister("UserBarView:DisableButton");
		DLSManager.Unregister("UserBarView:EnableButton");
		DLSManager.Unregister("UserBarView:LockButton");
		DLSManager.Unregister("UserBarView:UnlockButton");
		DLSManager.Unregister("UserBarView:HideLeftHeader");
		DLSManager.Unregister("UserBarView:ShowLeftHeader");
		DLSManager.Unregister("UserBarView:HideRightHeader");
		DLSManager.Unregister("UserBarView:ShowRightHeader");
		DLSManager.Unregister("UserBarView:HideGuildTokens");
		DLSManager.Unregister("UserBarView:ShowGuildTokens");
		DLSManager.Unregister("UserBarView:RevealGuildTokens");
		DLSManager.Unregister("UserBarView:HideInfamy");
		DLSManager.Unregister("UserBarView:ShowInfamy");
		DLSManager.Unregister("UserBarView:RevealInfamy");
		DLSManager.Unregister("UserBarView:HideCobalt");
		DLSManager.Unregister("UserBarView:ShowCobalt");
		DLSManager.Unregister("UserBarView:RevealCobalt");
		DLSManager.Unregister("UserBarView:HideOil");
		DLSManager.Unregister("UserBarView:ShowOil");
		DLSManager.Unregister("UserBarView:RevealOil");
		DLSManager.Unregister("UserBarView:RefreshRoosters");
		DLSManager.Unregister("UserBarView:Refresh");
	}

	void OnDestroy()
	{
		// The static hidden and energy fields are not reset here, so the next bar picks them up.
		UnregisterDLSAliases();
		
		EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
		EventManager.RemoveListener("AppEvent.LANGUAGE_SWITCH", OnLanguageSwitch);
		EventManager.RemoveListener("AppEvent.USER_GIFTED_CURRENCY", OnUserGiftedCurrency);
		EventManager.RemoveListener("AppEvent.MAIN_SCENE_READY", OnMainSceneReady);
		EventManager.RemoveListener("AppEvent.WAR_INFO_UPDATED", OnWarInfoUpdated);
	}

	/// <summary>
	/// Callback for an accepted prompt pop-up; re-enables the user bar after the scene disabled prompt.
	/// </summary>
	void OnPromptPopUpAccept(object source, Dictionary<string, object> data)
	{
		// Only an accepted SceneDisabledPromptPopUp re-enables the bar. Other prompt IDs are
		// ignored.
		PromptPopUpView popUpView = source as PromptPopUpView;
		switch (popUpView.Id)
		{
		case "SceneDisabledPromptPopUp":
			Enable();
			break;
		}
	}

	/// <summary>
	/// Callback for when the Area button is clicked.
	/// </summary>
	public void OnAreaButtonClick()
	{
		// Clicking the button for the current scene does nothing. Otherwise the bar is disabled
		// before the load request and stays so until Enable runs, for example from Start on a new
		// bar or from the prompt-accept handler.
		if (App.Instance.State == AppState.AREA_SCENE)
		{
			return;
		}

		Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.AREA, null);
	}

	/// <summary>
	/// Callback for when the Management button is clicked.
	/// </summary>
	public void OnManagementButtonClick()
	{
		if (App.Instance.State == AppState.MANAGEMENT_SCENE)
		{
			return;
		}

		Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.MANAGEMENT, null);
	}

	/// <summary>
	/// Callback for when the Lottery button is clicked.
	/// </summary>
	public void OnLotteryButtonClick()
	{
		if (App.Instance.State == AppState.LOTTERY_SCENE)
		{
			return;
		}

		Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.LOTTERY, null);
	}

	/// <summary>
	/// Callback for when the Misc button is clicked.
	/// </summary>
	public void OnMiscButtonClick()
	{
		if (App.Instance.State == AppState.MISC_SCENE)
		{
			return;
		}

		Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.MISC, null);
	}
}
