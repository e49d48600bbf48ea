/*
 * Drives the guild chat panel: it builds chat, notification and join-request rows under one
 * container, tracks the user's own sent rows until they are confirmed, and switches the topic
 * header between display and edit modes. A sent message is first added by AddPendingChatEntry with
 * a localised sending label and faded text. UpdateChatEntry later matches it by index, stamps the
 * real time and unfades it. The send button's interactable state is recomputed from the chat input
 * text by OnChatEntryChange, which ClearInputText and Enable both call.
 */
using System;
using System.Collections.Generic;
using Pellabex.UI;
using UnityEngine;
using UnityEngine.UI;

public class GuildChatPanelView : MonoBehaviour
{
    #region Exposed to editor
    [SerializeField]
    private GameObject chatTopicContainer;
    [SerializeField]
    private Text textChatTopic;
    [SerializeField]
    private InputField chatTopicInputField;
    [SerializeField]
    private Text chatTopicInputFieldPlaceholderText;
    [SerializeField]
    private Button editChatTopicButton;
    [SerializeField]
    private Button saveChatTopicButton;
    [SerializeField]
    private InputField chatInputField;
    [SerializeField]
    private Button sendMessageButton;
    [SerializeField]
    private Transform chatEntryContainer;
    [SerializeField]
    private GameObject userChatEntryPrefab;
    [SerializeField]
    private GameObject chatEntryPrefab;
    [SerializeField]
    private GameObject chatNotificationEntryPrefab;
    [SerializeField]
    private GameObject guildJoinRequestEntryPrefab;
    [SerializeField]
    private ScrollRect chatScrollRect;
    [SerializeField]
    private Image loadingWidget;
    #endregion

    #region Public properties
    /// <summary>
    /// Live topic editor text, not the displayed label; read by callers when the topic is saved.
    /// </summary>
    public string ChatTopicInputText { get { return chatTopicInputField.text; } }

    /// <summary>
    /// Live chat input text; OnChatEntryChange uses its length to gate the send button.
    /// </summary>
    public string InputText { get { return chatInputField.text; } }
    #endregion

    #region Private variables
    /// <summary>
    /// Rows waiting for a server date, matched by GuildChatListItem.Index in UpdateChatEntry. Only
    /// AddPendingChatEntry adds to it and only a successful match removes from it.
    /// </summary>
    private List<GuildChatListItem> pendingChatListItems = new List<GuildChatListItem>();
    #endregion

    #region Public Methods
    public void ClearEntries()
    {
        // Clears rows through GameObjectUtils.DestroyGameObjectChildren on the shared container;
        // the pending list is not touched here.
        GameObjectUtils.DestroyGameObjectChildren(chatEntryContainer);
    }

    public void AddPendingChatEntry(string userName, string content, bool isCurrentUser, int level, int index, bool animate)
    {
        // The user's own messages use userChatEntryPrefab and everyone else's use chatEntryPrefab,
        // so the two can be styled apart.
        GameObject newChatEntry = GameObjectUtils.InstantiatePrefab(isCurrentUser ? userChatEntryPrefab : chatEntryPrefab, "PendingChatEntry", chatEntryContainer);

        var chatListItem = newChatEntry.GetComponent<GuildChatListItem>();
        // The date slot shows the localised 'guild_chat_sending' text until UpdateChatEntry
        // replaces it.
        chatListItem.Init(userName, content, LocalisationManager.Get("guild_chat_sending"), level, index, animate);
        chatListItem.FadeMessageText();

        this.pendingChatListItems.Add(chatListItem);

        // A normalized vertical position of 1 is the top of the ScrollRect, so every pending send
        // scrolls there.
        chatScrollRect.verticalNormalizedPosition = 1;
    }

    public void AddChatEntry(string userName, string content, bool isCurrentUser, int level, int index, long date, bool animate)
    {
        GameObject newChatEntry = GameObjectUtils.InstantiatePrefab(isCurrentUser ? userChatEntryPrefab : chatEntryPrefab, "ChatEntry", chatEntryContainer);

        var chatListItem = newChatEntry.GetComponent<GuildChatListItem>();
        // The Unix timestamp is converted, then shifted by AppModel.Instance.TimeOffset before
        // formatting; the H pattern prints a shifted time of 9:05 as 9:05, not 09:05.
        DateTime parsedDate = DateUtils.ConvertFromUnixTime(date);
        parsedDate = parsedDate.Add(AppModel.Instance.TimeOffset);
        chatListItem.Init(userName, content, parsedDate.ToString("dd/MM/yy H:mm"), level, index, animate);
        // Only animated additions scroll to the top; rows added with animate false leave the
        // scroll position alone.
        if (animate)
        {
            chatScrollRect.verticalNormalizedPosition = 1;
        }
    }

    public void UpdateChatEntry(int index, long date)
    {
        // Linear search; an index that matches no pending row is ignored without error.
        foreach (GuildChatListItem chatListItem in pendingChatListItems)
        {
            if (chatListItem.Index == index)
            {
                // Same conversion and offset as AddChatEntry, so confirmed rows read like history
                // rows.
                DateTime parsedDate = DateUtils.ConvertFromUnixTime(date);
                parsedDate = parsedDate.Add(AppModel.Instance.TimeOffset);
                chatListItem.SetTextDate(parsedDate.ToString("dd/MM/yy H:mm"));
                chatListItem.UnfadeMessageText();
                // The break right after Remove is required, because continuing a foreach over a
                // List after removing from it throws InvalidOperationException.
                pendingChatListItems.Remove(chatListItem);
                break;
            }
        }
    }

    public void AddNotificationEntry(string message, bool autoDestroy)
    {
        GameObject newChatEntry = GameObjectUtils.InstantiatePrefab(chatNotificationEntryPrefab, "NotificationEntry", chatEntryContainer);

        GuildChatNotificationListItem chatNotificationListItem = newChatEntry.GetComponent<GuildChatNotificationListItem>();
        chatNotificationListItem.Init(message, autoDestroy);
    }

    public void AddRequestEntry(string userId, string userName)
    {
        GameObject newChatEntry = GameObjectUtils.InstantiatePrefab(guildJoinRequestEntryPrefab, "JoinRequestEntry", chatEntryContainer);

        GuildChatJoinRequestListItem chatJoinRequestListItem = newChatEntry.GetComponent<GuildChatJoinRequestListItem>();
        // The visible text is the localised 'guild_join_request' string formatted with userName;
        // the userId is handed to the row separately.
        chatJoinRequestListItem.Init(userId, LocalisationManager.Format("guild_join_request", userName));
    }

    public void RemoveChatItem(IChatListItem chatItem)
    {
        if (chatItem != null)
        {
            // The item must be a Component; the whole GameObject holding it is destroyed, not just
            // the component. A null item is ignored.
            MonoBehaviour.Destroy((chatItem as Component).gameObject);
        }
    }

    public void SetupForUserTypeBasic(bool isTypeBasic)
    {
        // Set displaying widgets.
        chatTopicInputField.gameObject.SetActive(false);
        // The topic editor and save button stay hidden; only non-basic users get the edit button.
        editChatTopicButton.gameObject.SetActive(!isTypeBasic);
        saveChatTopicButton.gameObject.SetActive(false);
    }

    // Toggle the user to be editing the chat topic.
    public void ActivateTopicEditMode()
    {
        // Set absence of widgets.
        chatTopicContainer.gameObject.SetActive(false);
        // Edit mode hides the topic container and label and shows the input field and save button;
        // DeactivateTopicEditMode reverses these same five widgets.
        textChatTopic.gameObject.SetActive(false);

        // Set presence of widgets.
        chatTopicInputField.gameObject.SetActive(true);
        editChatTopicButton.gameObject.SetActive(false);
        saveChatTopicButton.gameObject.SetActive(true);

        this.SelectChatTopicInputField();
    }

    public void DeactivateTopicEditMode()
    {

        // Set presence and absence of widgets.
        chatTopicContainer.gameObject.SetActive(true);
        textChatTopic.gameObject.SetActive(true);
        chatTopicInputField.gameObject.SetActive(false);
        // Unlike SetupForUserTypeBasic, this shows the edit button regardless of user type.
        editChatTopicButton.gameObject.SetActive(true);
        saveChatTopicButton.gameObject.SetActive(false);

        this.SelectChatInputField();
    }

    public void SetChatTopicText(string chatTopic, string guildName)
    {
        // A null or empty topic falls back to the localised 'guild_chat_title_placeholder' text
        // formatted with guildName; the result goes to the label, the input field and its
        // placeholder alike.
        chatTopic = string.IsNullOrEmpty(chatTopic) ? LocalisationManager.Format("guild_chat_title_placeholder", guildName) : chatTopic;
        textChatTopic.text = chatTopic;
        chatTopicInputField.text = chatTopic;

        chatTopicInputFieldPlaceholderText.text = chatTopic;
    }

    public void ClearInputText()
    {
        chatInputField.text = string.Empty;
        // Re-evaluates the send button, which turns non-interactable now that the text is empty.
        OnChatEntryChange();
    }

    public void Disable()
    {
        ViewUtils.SetInputFieldInteractable(chatTopicInputField, false, false);
        ViewUtils.SetInputFieldInteractable(chatInputField, false, false);

        ViewUtils.SetButtonInteractable(editChatTopicButton, false, false);
        ViewUtils.SetButtonInteractable(saveChatTopicButton, false, false);
        // Every input and button is turned off here, including send.
        ViewUtils.SetButtonInteractable(sendMessageButton, false, false);
    }

    public void Enable()
    {
        ViewUtils.SetInputFieldInteractable(chatTopicInputField, true, false);
        ViewUtils.SetInputFieldInteractable(chatInputField, true, false);

        ViewUtils.SetButtonInteractable(editChatTopicButton, true, false);
        ViewUtils.SetButtonInteractable(saveChatTopicButton, true, false);

        // Send is not switched on directly; it is recomputed from the input text, so it stays off
        // while the box is empty.
        OnChatEntryChange();

        this.SelectChatInputField();
    }

    public void SelectChatTopicInputField()
    {
    }

    public void SelectChatInputField()
    {
    }

    public void OnChatEntryChange()
    {
        // An empty input disables sending; any character, even a space, enables it.
        sendMessageButton.interactable = InputText.Length > 0;
    }

    public void ShowChatLoadingWidget()
    {
        this.loadingWidget.gameObject.SetActive(true);
    }

    public void HideChatLoadingWidget()
    {
        this.loadingWidget.gameObject.SetActive(false);
    }
    #endregion
}
