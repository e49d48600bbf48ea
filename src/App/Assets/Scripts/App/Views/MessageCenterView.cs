/*
 * Runs the message-center popup. Start sets the header, creates one preview per active message,
 * marks each one notified, saves, and opens the first message. Opening a message marks it read,
 * saves, and fills in the title and body. When the image loads later, it shows a spinner and locks
 * every control until OnContentImageLoad. Preview taps arrive through the MESSAGE_PREVIEW_TAP
 * event with the tapped preview as source. Closing destroys the popup, logs how long it was open
 * and dispatches MESSAGE_CENTER_CLOSE, which MessageButtonView uses to refresh its count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MessageCenterView : MonoBehaviour {
    public Button closeButton;
    public Text textHeader;
    public Image contentImage;
    public Text textTitle;
    public Text textContent;
    public Button runButton;
    public Text textRunButton;
    public Transform messagePreviewContainer;

    private TokenMessage currentMessage;
    private LoadingSpinnerView loadingSpinnerView;
    private List<MessagePreviewView> messagePreviewViews = new List<MessagePreviewView>();
    /// <summary>
    /// Set from Time.time in Init; the close, read and action analytics report seconds elapsed
    /// since then.
    /// </summary>
    private float openTime;

    private void Start() {
        Init();
    }

    private void Init() {
        textHeader.text = LocalisationManager.Get("message_center_header");
        HideRunButton();

        InitMessages();

        openTime = Time.time;
        AnalyticManager.LogEvent("MESSAGE_CENTER", "MC_OPEN", (long)Time.realtimeSinceStartup);

        EventManager.AddListener("AppViewEvent.MESSAGE_PREVIEW_TAP", OnMessagePreviewTap);
    }

    private void InitMessages() {
        PersistentModel persistentModel = PersistentModelManager.persistentModel;
        List<TokenMessage> messages = MessageManager.ActiveMessages;

        foreach (TokenMessage message in messages) {
            persistentModel.AddNotifiedMessageId(message.Id);

            GameObject messagePreview = GameObjectUtils.InstantiatePrefab("Shared/SharedMessagePreview", string.Format("SharedMessagePreview_{0}", message.Id), messagePreviewContainer);
            MessagePreviewView messagePreviewView = messagePreview.GetComponent<MessagePreviewView>();
            messagePreviewView.Init(message, !persistentModel.IsReadMessageId(message.Id));
            messagePreviewViews.Add(messagePreviewView);

            persistentModel.AddNotifiedMessageId(message.Id);
        }

        // One save covers all the notified ids added in the loop.
        PersistentModelManager.Save();

        if (messages.Count > 0) {
            // The first message is opened directly, so its new icon is hidden here; other previews
            // hide theirs when tapped.
            messagePreviewViews[0].HideNewIcon();
            OpenMessage(messages[0]);
        }
    }

    private void OpenMessage(TokenMessage message) {
        currentMessage = message;

        PersistentModelManager.persistentModel.AddReadMessageId(message.Id);
        PersistentModelManager.Save();

        textTitle.text = message.TitleText;
        textContent.text = message.ContentText;
        
        // Spinner
        if (message.SetImage(contentImage, OnContentImageLoad, true)) {
            loadingSpinnerView = ViewUtils.InstantiateLoadingSpinner(contentImage.transform);
            contentImage.enabled = false;
            Disable();
        }

        // Set Button
        if (message.CanRun) {
            textRunButton.text = message.ActionText;
            ShowRunButton();
        } else {
            HideRunButton();
        }
    }

    /// <summary>
    /// Controls are re-enabled and the spinner removed even when loading fails, so the popup never
    /// stays locked. On failure the image stays hidden.
    /// </summary>
    private void OnContentImageLoad(bool success) {
        if (success) {
            contentImage.enabled = true;
        }
        // Spinner
        if (loadingSpinnerView != null) {
            Destroy(loadingSpinnerView.gameObject);
        }
        Enable();
    }

    private void HideRunButton() {
        runButton.gameObject.SetActive(false);
    }

    private void ShowRunButton() {
        runButton.gameObject.SetActive(true);
    }

    private void Disable() {
        foreach (MessagePreviewView messagePreview in messagePreviewViews) {
            messagePreview.Disable();
        }
        closeButton.SetButtonInteractable(false);
        runButton.SetButtonInteractable(false);
    }

    private void Enable() {
        foreach (MessagePreviewView messagePreview in messagePreviewViews) {
            messagePreview.Enable();
        }
        closeButton.SetButtonInteractable(true);
        runButton.SetButtonInteractable(true);
    }

    private void Close() {
        Disable();
        Destroy(gameObject);
        // Unity's Destroy takes effect at the end of the frame, so this log and the dispatch still
        // run.
        AnalyticManager.LogEvent("MESSAGE_CENTER", "MC_CLOSE", (long)(Time.time - openTime));
        EventManager.DispatchEvent(this, "AppViewEvent.MESSAGE_CENTER_CLOSE", null);
    }

    private void OnDestroy() {
        EventManager.RemoveListener("AppViewEvent.MESSAGE_PREVIEW_TAP", OnMessagePreviewTap);
    }

    private void OnMessagePreviewTap(object source, Dictionary<string, object> data) {
        // Treats the event source as the tapped preview, which MessagePreviewView.OnClick passes
        // as itself.
        MessagePreviewView messagePreview = source as MessagePreviewView;

        // Tapping the message already shown does nothing: no reopen and no read event.
        if (messagePreview.Message != currentMessage) {
            messagePreview.HideNewIcon();
            OpenMessage(messagePreview.Message);

            // Logged after OpenMessage, so currentMessage is the message just tapped.
            AnalyticManager.LogEvent("MESSAGE_CENTER", "MC_READ", currentMessage.Id, (long)(Time.time - openTime));
        }
    }

    public void OnCloseButtonClick() {
        Close();
    }

    public void OnRunButtonClick() {
        // Close runs first; currentMessage is still set afterwards because nothing clears it.
        Close();
        AnalyticManager.LogEvent("MESSAGE_CENTER", "MC_ACTION", currentMessage.Id, (long)(Time.time - openTime));
        currentMessage.Run();
    }

    /// <summary>
    /// Any pointer down handled by this view closes the popup.
    /// </summary>
    public void OnPointerDown() {
        Close();
    }
}
