using System.Collections.Generic;

/// <summary>
/// The panel that creates a guild (pane "guild_edit" shown with GuildEditPanelMode.CREATE, from the explorer) or edits the
/// user's guild (with GuildEditPanelMode.EDIT, from the own guild's panel): name (when creating), description, website, open
/// or closed, minimum rank and flag, whose design is chosen on GuildFlagPopUpView. A name too short to search for is refused.
/// </summary>
public class GuildEditPanel : GuildPanel
{
	// The explorer searches with two characters at least, so a shorter name could never be found.
	private const int MIN_NAME_LENGTH = 2;
	private const string FLAG_POP_UP_PREFAB_PATH = "Guild/GuildFlagPopUp";

	public GuildEditPanelView view;

	private GuildFlag flag;

	private void OnEnable()
	{
		this.AddListener("GuildViewEvent.GUILD_FLAG_BUTTON_TAP", this.OnGuildFlagButtonTap);
		this.AddListener(GuildEvent.FLAG_POP_UP_ACCEPT, this.OnFlagPopUpAccept);
	}

	public override void Init(object data)
	{
		// Any data that is not a GuildEditPanelMode, null included, opens the panel in create
		// mode.
		GuildEditPanelMode mode = data is GuildEditPanelMode ? (GuildEditPanelMode)data : GuildEditPanelMode.CREATE;

		this.view.Clear();
		this.view.InitUI(mode);

		if (mode == GuildEditPanelMode.EDIT)
		{
			Guild guild = AppModel.Instance._User.Guild;
			this.view.SetNameText(guild.Name);
			this.view.SetDescriptionInputField(guild.Description);
			this.view.SetWebInputField(guild.Web);
			this.view.SetToogleOpen(guild.Open);
			this.view.SetMinRankSliderValue(guild.MinRank);
			// The guild's own flag object is kept and handed to the flag pop-up. Accepting the
			// pop-up replaces it with the pop-up's flag.
			this.flag = guild.Flag;
		}
		else
		{
			// A new guild starts open, with a default flag.
			this.view.SetToogleOpen(true);
			this.flag = new GuildFlag();
		}

		this.view.SetFlag(this.flag);
		this.OnPanePopulated();
	}

	public override void Disable()
	{
		base.Disable();
		this.view.Disable();
	}

	public override void Enable()
	{
		base.Enable();
		this.view.Enable();
	}

	private void OnGuildFlagButtonTap(object source, Dictionary<string, object> data)
	{
		this.OnEditFlagButtonClick();
	}

	public void OnEditFlagButtonClick()
	{
		GameObjectUtils.InstantiatePrefab(FLAG_POP_UP_PREFAB_PATH, "GuildFlagPopUp", App.RootCanvas.foreground).GetComponent<GuildFlagPopUpView>().Init(this.flag);
	}

	private void OnFlagPopUpAccept(object source, Dictionary<string, object> data)
	{
		this.flag = data["flag"] as GuildFlag;
		this.view.SetFlag(this.flag);
	}

	public void OnCreateButtonClick()
	{
		// The name is trimmed first, so " a " counts as one character and is refused. The trimmed
		// name is also the one sent.
		string name = this.view.NameInputText.Trim();

		if (name.Length < MIN_NAME_LENGTH)
		{
			ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("guild_name_too_short"));
			return;
		}

		// The panel stays disabled while the request runs. Each outcome of the response either
		// hides it or re-enables it.
		this.Disable();
		ServiceManager.CallGuildCreateService(this.OnCallGuildServiceResponse, name, this.view.DescriptionInputText, this.view.WebsiteInputText, this.view.MinimumRank, this.view.toogleOpenTrue.isOn, this.flag.Foreground.Id, this.flag.Background.Id, this.flag.ForegroundColor.Id, this.flag.BackgroundColor.Id);
	}

	public void OnSaveButtonClick()
	{
		this.Disable();
		// Editing never sends the name. Only create sets it.
		ServiceManager.CallGuildEditService(this.OnCallGuildServiceResponse, this.view.DescriptionInputText, this.view.WebsiteInputText, this.view.MinimumRank, this.view.toogleOpenTrue.isOn, this.flag.Foreground.Id, this.flag.Background.Id, this.flag.ForegroundColor.Id, this.flag.BackgroundColor.Id);
	}

	public void OnBackButtonClick()
	{
		this.Hide();
	}

	private void OnCallGuildServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			// The reply is parsed before GUILD_REFRESH is dispatched, so listeners read the
			// reply's state.
			GuildPanelRoot.ParseReply(data);
			this.Hide();
			EventManager.DispatchEvent(this, GuildEvent.GUILD_REFRESH);
		}, delegate(ConflictError error)
		{
			this.Enable();
		}, this.Enable);
	}
}
