/*
 * Shows the message-center button with a count of unseen messages. Awake hides it and subscribes
 * to the message-close event, and also to message-load unless the app is in the shop or outlaw
 * scene. Start refreshes at once if messages are already loaded. Refresh counts active messages
 * not yet marked notified in the persistent model, bounces the rooster and shows the first
 * message's thumbnail when it is unread. The button is visible only while any active message
 * exists. Clicking creates the message center, whose close event triggers another refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MessageButtonView : MonoBehaviour {
    public RoosterView roosterView;
    public Image thumbnailImage;
    private Image image;
    private Button button;

    private void Awake() {
        image = GetComponent<Image>();
        button = GetComponent<Button>();

        Hide();

        // In the shop and outlaw scenes neither this listener nor Start refreshes, so the button
        // stays hidden until a message center closes.
        if (App.Instance.State != AppState.SHOP_SCENE && App.Instance.State != AppState.OUTLAW_SCENE) {
            EventManager.AddListener("AppEvent.MESSAGE_LOAD_COMPLETE", OnMessageLoadComplete);
        }
        EventManager.AddListener("AppViewEvent.MESSAGE_CENTER_CLOSE", OnMessageCenterClose);
    }

    private void Start() {
        // Covers messages that finished loading before this object existed, since that event would
        // already have been missed.
        if (App.Instance.State != AppState.SHOP_SCENE && App.Instance.State != AppState.OUTLAW_SCENE && MessageManager.IsInitialised) {
            Refresh();
        }
    }

    private void OnMessageLoadComplete(object source, Dictionary<string, object> data) {
        Refresh();
    }

    private void OnMessageCenterClose(object source, Dictionary<string, object> data) {
        Refresh();
    }

    private void Refresh() {
        PersistentModel persistentModel = PersistentModelManager.persistentModel;

        int count = 0;
        List<TokenMessage> messages = MessageManager.ActiveMessages;

        // For example, three active messages with one already notified give a count of 2.
        foreach (TokenMessage message in messages) {
            if (!persistentModel.IsNotifiedMessageId(message.Id)) {
                count++;
            }
        }

        if (count > 0) {
            roosterView.Bounce();

            // messages is not empty here because count > 0. If the first message is read, the
            // thumbnail is left as it was.
            TokenMessage firstMessage = messages[0];
            if (!persistentModel.IsReadMessageId(firstMessage.Id)) {
                // A false return shows the thumbnail at once. Otherwise it stays hidden until
                // OnThumbnailLoad reports success.
                if (!firstMessage.SetThumbnail(thumbnailImage, OnThumbnailLoad)) {
                    ShowThumbnail();
                } else {
                    HideThumbnail();
                }
            }
        } else {
            ClearImage();
        }

        roosterView.SetCount(count);

        // Visibility depends on any active message, not on the unseen count, so the button can
        // show with a count of 0.
        if (messages.Count > 0) {          
            Show();
        } else {
            Hide();
        }
    }

    private void OnThumbnailLoad(bool success) {
        if (success) {
            ShowThumbnail();
        }
    }

    private void ClearImage() {
        thumbnailImage.sprite = null;
        HideThumbnail();
    }

    private void HideThumbnail() {
        thumbnailImage.GetComponent<Image>().enabled = false;
    }

    private void ShowThumbnail() {
        Image thumbnailImageComponent = thumbnailImage.GetComponent<Image>();
        if (thumbnailImageComponent == null) {
            return;
        }

        thumbnailImageComponent.enabled = true;
        RectTransform thumbnailImageRectTransform = thumbnailImage.GetComponent<RectTransform>();
        // The thumbnail starts at zero scale and springs to full size over 0.5 seconds with an
        // elastic ease.
        thumbnailImageRectTransform.localScale = Vector3.zero;
        GoTween thumbnailImageScaleTo = thumbnailImageRectTransform.scaleTo(0.5f, Vector3.one);
        thumbnailImageScaleTo.easeType = GoEaseType.ElasticOut;
    }

    private void Hide() {
        image.enabled = false;
        roosterView.Hide();
        thumbnailImage.gameObject.SetActive(false);
    }

    private void Show() {
        image.enabled = true;
        roosterView.Show();
        thumbnailImage.gameObject.SetActive(true);
    }

    public void Disable() {
        button.SetButtonInteractable(false);
    }

    public void Enable() {
        button.SetButtonInteractable(true);
    }

    private void OnDestroy() {
        // Both listeners are removed even where the load listener was never added.
        EventManager.RemoveListener("AppEvent.MESSAGE_LOAD_COMPLETE", OnMessageLoadComplete);
        EventManager.RemoveListener("AppViewEvent.MESSAGE_CENTER_CLOSE", OnMessageCenterClose);
    }

    public void OnClick() {
        GameObjectUtils.InstantiatePrefab("Shared/SharedMessageCenter", "SharedMessageCenter", App.rootCanvas.middleground).GetComponent<MessageCenterView>();
    }
}
