/*
 * Keeps the guild chat live over the socket when it can and polls when it cannot. Init clears its
 * state and connects, OnChatConnect authenticates and stops polling, and a socket error or close
 * starts a repeating Poll. History, pushed messages and poll replies all go through ShowMessage,
 * which advances lastMessageDate, the value each poll sends. historyShown limits the loading
 * widget and OnPanePopulated to the first batch and decides whether later messages animate in.
 * Disabling the object stops polling and disconnects the socket.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The guild's chat (main tab "chat"): the topic, the messages, and for the owner and elites the join requests to accept or
/// decline. It talks over the chat WebSocket (ChatServiceManager: "aut" in; "his" history, "msg" messages, "joi"/"lve"
/// members coming and going out); when the socket fails it sends with chat/message and polls chat/poll. The owner and the
/// elites set the topic.
/// </summary>
public class GuildChatPanel : GuildPanel
{
	/// <summary>
	/// Seconds between polls; the first poll runs with no delay.
	/// </summary>
	private const float POLL_INTERVAL = 5f;

	public GuildChatPanelView view;

	/// <summary>
	/// The newest message date seen from any source, sent with each poll; Init resets it to 0.
	/// </summary>
	private long lastMessageDate;
	private bool historyShown;
	/// <summary>
	/// Counts down by one for each message sent without the socket, giving -1, then -2; Init never
	/// resets it.
	/// </summary>
	private int pollingMessageIndex;

	private void OnEnable()
	{
		this.AddListener(GuildEvent.JOIN_REQUEST_ACCEPTED, this.OnJoinRequestAccepted);
		this.AddListener(GuildEvent.JOIN_REQUEST_DECLINED, this.OnJoinRequestDeclined);
		this.AddListener("AppEvent.SERVICE_ERROR", this.OnServiceError);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		// Stops any repeating Poll before the socket is closed.
		this.CancelInvoke();
		ChatServiceManager.Disconnect();
	}

	public override void Init(object data)
	{
		User user = AppModel.Instance._User;
		Guild guild = user.Guild;

		// Cancels polling left from an earlier Init.
		this.CancelInvoke();
		this.lastMessageDate = 0;
		this.historyShown = false;

		this.view.ClearEntries();
		this.view.SetupForUserTypeBasic(user.GuildRole == GuildUserType.GUILD_USER_TYPE_BASIC);
		this.view.SetChatTopicText(guild.ChatTopic, guild.Name);
		this.view.ShowChatLoadingWidget();

		// Only non-basic roles see join requests; a null list adds none.
		if (user.GuildRole != GuildUserType.GUILD_USER_TYPE_BASIC && guild.Requests != null)
		{
			foreach (GuildRequest request in guild.Requests)
			{
				this.view.AddRequestEntry(request.User.UserId, request.User.Name);
			}
		}

		ChatServiceManager.Connect(this.OnChatConnect, this.OnChatError, this.OnChatMessage, this.OnChatClose, guild.Id);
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

	////////////////////
	// SOCKET METHODS
	////////////////////

	private void OnChatConnect()
	{
		User user = AppModel.Instance._User;

		// Polling stops once the socket is up, since messages now arrive over it.
		this.CancelInvoke();
		ChatServiceManager.SendAuthMessage(user.PrivateId, user.AuthToken);
	}

	private void OnChatError()
	{
		this.StartPolling();
	}

	private void OnChatClose(ushort code, string reason)
	{
		this.StartPolling();
	}

	private void OnChatMessage(object message)
	{
		Dictionary<string, object> data = message as Dictionary<string, object>;

		// A cmd other than these four is ignored.
		switch (data["cmd"] as string)
		{
			case ChatServiceManager.CMD_CS_USER_HISTORY:
				foreach (object historyMessage in data["messages"] as List<object>)
				{
					// History entries are added without animation, then the chat is marked usable.
					this.ShowMessage(historyMessage as Dictionary<string, object>, false);
				}
				this.OnHistoryShown();
				break;

			case ChatServiceManager.CMD_CS_CHAT_MESSAGE:
				// A message with an index confirms a pending entry the user sent, so only its date
				// is set and no second entry is added.
				if (data.ContainsKey("index"))
				{
					this.view.UpdateChatEntry(Convert.ToInt32(data["index"]), Convert.ToInt64(data["date"]));
				}
				else
				{
					this.ShowMessage(data, true);
				}
				break;

			case ChatServiceManager.CMD_CS_USER_JOINED:
				this.view.AddNotificationEntry(LocalisationManager.Format("guild_chat_user_joined", GuildChatPanel.ReadChatUser(data).Name), true);
				break;

			case ChatServiceManager.CMD_CS_USER_LEFT:
				this.view.AddNotificationEntry(LocalisationManager.Format("guild_chat_user_left", GuildChatPanel.ReadChatUser(data).Name), true);
				break;
		}
	}

	////////////////////
	// POLLING METHODS
	////////////////////

	private void StartPolling()
	{
		// Skipped while the panel is inactive, so a socket close reported after the panel is
		// hidden does not start polling again.
		if (this.gameObject.activeInHierarchy)
		{
			// Cancelling first leaves only one repeating Poll running.
			this.CancelInvoke();
			this.InvokeRepeating("Poll", 0f, POLL_INTERVAL);
		}
	}

	private void Poll()
	{
		ServiceManager.CallChatPollService(this.OnCallChatPollServiceResponse, this.lastMessageDate);
	}

	// After the first poll, the user's own messages are those already shown when sent.
	private void OnCallChatPollServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnListDataResponse(responseData, delegate(List<object> messages)
		{
			foreach (object message in messages)
			{
				Dictionary<string, object> data = message as Dictionary<string, object>;

				if (!this.historyShown || data["userId"] as string != AppModel.Instance._User.Id)
				{
					// The animate flag is historyShown, so the first batch appears without
					// animation and later ones animate.
					this.ShowMessage(data, this.historyShown);
				}

				// Advanced even for skipped messages, so the date still moves past the user's own.
				this.lastMessageDate = Math.Max(this.lastMessageDate, Convert.ToInt64(data["date"]));
			}

			// Any first poll reply, even an empty one, ends the loading state.
			this.OnHistoryShown();
		});
	}

	////////////////////
	// MESSAGE METHODS
	////////////////////

	// The chat is usable once its history is shown.
	private void OnHistoryShown()
	{
		if (!this.historyShown)
		{
			this.historyShown = true;
			this.view.HideChatLoadingWidget();
			this.OnPanePopulated();
		}
	}

	private void ShowMessage(Dictionary<string, object> message, bool animate)
	{
		ChatUser sender = GuildChatPanel.ReadChatUser(message);
		long date = Convert.ToInt64(message["date"]);

		// E.g. dates 100, 300, 200 arriving in that order leave 300.
		this.lastMessageDate = Math.Max(this.lastMessageDate, date);
		// Index -1 marks an entry that is not pending; the own flag compares the sender's id with
		// the user's.
		this.view.AddChatEntry(sender.Name, message["chatMessage"] as string, sender.UserId == AppModel.Instance._User.Id, sender.Level, -1, date, animate);
	}

	private static ChatUser ReadChatUser(Dictionary<string, object> data)
	{
		return new ChatUser(data["userId"] as string, data["name"] as string, Convert.ToInt32(data["guildRole"]), Convert.ToInt32(data["level"]));
	}

	// Shown at once as sending, and dated once the server has it; without the socket the pending index is negative.
	public void OnSendMessageButtonClick()
	{
		string message = this.view.InputText;
		User user = AppModel.Instance._User;

		// Only empty input is ignored; whitespace is sent.
		if (message.Length == 0)
		{
			return;
		}

		this.view.ClearInputText();

		if (ChatServiceManager.IsConnected)
		{
			// The socket gives the index that its later "msg" reply uses to date this entry.
			this.view.AddPendingChatEntry(user.Name, message, true, user.Level, ChatServiceManager.SendChatMessage(message), true);
			return;
		}

		// Captured by the callback, so each reply dates the entry it was made for.
		int index = --this.pollingMessageIndex;
		this.view.AddPendingChatEntry(user.Name, message, true, user.Level, index, true);

		ServiceManager.CallChatMessageService(delegate(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
		{
			this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
			{
				this.view.UpdateChatEntry(index, Convert.ToInt64(data["date"]));
			});
		}, message);
	}

	////////////////////
	// TOPIC METHODS
	////////////////////

	public void OnEditChatTopicButtonClick()
	{
		this.view.ActivateTopicEditMode();
	}

	public void OnSaveChatTopicButtonClick()
	{
		// The panel stays disabled until the reply or a service error for this call.
		this.Disable();
		ServiceManager.CallGuildChatTopicUpdateService(this.OnCallGuildChatTopicUpdateServiceResponse, this.view.ChatTopicInputText);
	}

	private void OnCallGuildChatTopicUpdateServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
		{
			GuildPanelRoot.ParseReply(data);

			Guild guild = AppModel.Instance._User.Guild;
			this.view.SetChatTopicText(guild.ChatTopic, guild.Name);
			this.view.DeactivateTopicEditMode();
			this.Enable();
		}, delegate(ConflictError error)
		{
			this.Enable();
		});
	}

	private void OnServiceError(object source, Dictionary<string, object> data)
	{
		ServiceError serviceError = data["error"] as ServiceError;

		// Only topic-update errors re-enable the panel, since that is the only call in this panel
		// that disables it.
		if (serviceError.ServiceName == ServiceManager.SERVICE_NAME_GUILD_CHAT_TOPIC_UPDATE)
		{
			this.Enable();
		}
	}

	////////////////////
	// JOIN REQUEST METHODS
	////////////////////

	private void OnJoinRequestAccepted(object source, Dictionary<string, object> data)
	{
		// The event's source is the request row, removed from the chat when the server accepts the
		// answer.
		this.SolveJoinRequest(source as IChatListItem, data["userId"] as string, true);
	}

	private void OnJoinRequestDeclined(object source, Dictionary<string, object> data)
	{
		this.SolveJoinRequest(source as IChatListItem, data["userId"] as string, false);
	}

	private void SolveJoinRequest(IChatListItem requestItem, string userId, bool accept)
	{
		ServiceManager.CallGuildJoinRequestSolveService(delegate(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
		{
			this.OnDataResponse(responseData, delegate(Dictionary<string, object> data)
			{
				GuildPanelRoot.ParseReply(data);
				// The row is removed only on a successful reply, so a failed answer leaves the
				// request listed.
				this.view.RemoveChatItem(requestItem);
			});
		}, userId, accept);
	}
}
