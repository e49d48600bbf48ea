/*
 * Sets the guild button's look and whether it can be clicked from the user's level, the user's
 * guild state and the admin switch for guilds. Refresh picks one state: locked below the unlock
 * level, disabled when guilds are off, or unlocked with or without a flag. Awake publishes the
 * last awakened button as Instance and registers Enable and Disable as DLS actions, which
 * OnDestroy unregisters.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildButton : MonoBehaviour
{
	[SerializeField]
	private Image background;
	
	[SerializeField]
	private Text labelText;

	[SerializeField]
	private Text unlockText;
	
	[SerializeField]
	private Sprite lockedSprite;

	[SerializeField]
	private Sprite unlockedNoFlagSprite;
	
	[SerializeField]
	private Sprite unlockedFlagSprite;
	
	[SerializeField]
	private Image labelScroll;

	[SerializeField]
	private PrefabSpawner flagSpawner;

	public RectTransform rectTransform;

	private Button button;
	private GuildFlagView _guildFlagView = null;
	public RoosterView guildRooster;
	public float guildButtonYOffsetWhenOpen = 130f;

	public GuildFlagView guildFlagView
	{
		// Spawns the flag lazily if Awake's spawn has not set it yet.
		get { return _guildFlagView ?? (_guildFlagView = flagSpawner.Spawn<GuildFlagView>()); }
	}

	public static GuildButton Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
		rectTransform = GetComponent<RectTransform>();
		button = GetComponent<Button>();
		_guildFlagView = flagSpawner.Spawn<GuildFlagView>();
		RegisterDLSAliases();
	}

	private void Start()
	{
		Refresh();
	}

	private void OnDestroy()
	{
		UnregisterDLSAliases();
	}

	private void RegisterDLSAliases()
	{
		DLSManager.RegisterAction("GuildButton:Disable", Disable);
		DLSManager.RegisterAction("GuildButton:Enable", Enable);
	}

	private void UnregisterDLSAliases()
	{
		DLSManager.Unregister("GuildButton:Disable");
		DLSManager.Unregister("GuildButton:Enable");
	}

	public void Refresh()
	{
		AppModel appModel = AppModel.Instance;
		User user = appModel._User;
		
		// With no user there is no level to compare, so the current look is kept.
		if (user == null)
		{
			return;
		}
		
		//Only show guild if feature is unlocked (and if user is in a guild)
		if (IsLocked())
		{
			Lock();
		}
		else
		{
			//If guild is not enabled it takes priority over guild being unlocked
			if (!appModel.AdminModel.guildEnabled)
			{
				Disable();
			}
			else if (user.HasGuild)
			{
				background.sprite = unlockedFlagSprite;
				UpdateFlag(user.Guild);
				ShowFlag();
			}
			else
			{
				background.sprite = unlockedNoFlagSprite;
				HideFlag();
			}
		}
	}

	public void RefreshRoosters()
	{
		// War counts, tournament counts and guild chat topics all lead to the same exclamation and
		// bounce; the rooster is hidden only when all three are zero.
		if (RoosterManager.GetRooster(RoosterCategory.WAR) > 0 || RoosterManager.GetRooster(RoosterCategory.TOURNAMENT) > 0)
		{
			guildRooster.SetExclamation();
			guildRooster.Bounce();
		}
		else if (RoosterManager.GetRooster(RoosterCategory.GUILD_CHAT_TOPIC) > 0)
		{
			guildRooster.SetExclamation();
			guildRooster.Bounce();
		}
		else
		{
			guildRooster.Hide();
		}
	}

	public void Lock()
	{
		Disable();
		background.sprite = unlockedNoFlagSprite;
		HideFlag();
		
		// The label is the localized text with the unlock level appended; for a level of 10, the
		// text is followed by 10.
		UserBarView.Instance.AddLockPrefab(button, LocalisationManager.Get("unlocks_at_level_text") + AppModel.Instance.AdminModel.guildUnlockLevel);
	}

	public void Disable()
	{
		// The grey tint applies when guilds are on or the button is locked, but the button is
		// disabled and the rooster hidden in every case.
		if ( AppModel.Instance.AdminModel.guildEnabled || IsLocked())
		{
			background.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
		}
		button.enabled = false;
		guildRooster.Hide();
	}

	public void Enable()
	{
		// Does nothing while the button is locked or guilds are off, so a DLS Enable cannot wake a
		// locked button.
		if (AppModel.Instance.AdminModel.guildEnabled && !IsLocked())
		{
			background.color = Color.white;
			button.enabled = true;
			guildRooster.Show();
		}
	}
	
	public void UpdateFlag(Guild guild)
	{
		guildFlagView.Init(guild.Flag);
		labelText.text = guild.Name;
	}
	
	public void ShowFlag()
	{
		labelScroll.gameObject.SetActive(true);
		guildFlagView.gameObject.SetActive(true);
	}
	
	public void HideFlag()
	{
		labelScroll.gameObject.SetActive(false);
		guildFlagView.gameObject.SetActive(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public bool IsLocked()
	{
		if (AppModel.Instance._User != null)
		{
			return AppModel.Instance._User.Level < AppModel.Instance.AdminModel.guildUnlockLevel;
		}
		
		// With no user, the button counts as unlocked.
		return false;
	}

	public void AnimateGuildButtonUp(AnimationSetting setting)
	{
		// Raises the button to CanvasHeight minus guildButtonYOffsetWhenOpen, which is 130 by
		// default.
		var tween = rectTransform.anchoredPositionTo(setting.duration, new Vector2(0, ViewUtils.CanvasHeight - guildButtonYOffsetWhenOpen));
		tween.easeType = setting.easeType;
	}

	public void AnimateGuildButtonDown(AnimationSetting setting)
	{
		var tween = rectTransform.anchoredPositionTo(setting.duration, Vector2.zero);
		tween.easeType = setting.easeType;
	}
	
	public void OnGuildButtonClick()
	{
		// Disabling first leaves the button unclickable until Enable is called.
		Disable();
		EventManager.DispatchEvent(this, "AppEvent.SWITCH_GUILD_PANEL_REQUEST");
	}
}
