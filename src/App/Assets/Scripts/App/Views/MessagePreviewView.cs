/*
 * Shows one entry in the message-center list. Init shows the thumbnail at once or, while it loads,
 * a spinner. It shows the title if the message asks for it and sets the new icon. A click
 * dispatches MESSAGE_PREVIEW_TAP with this view as source, and MessageCenterView then opens its
 * Message.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePreviewView : MonoBehaviour {
    public Image image;
    public Text text;
    public Image newIcon;

    private Button button;

    private LoadingSpinnerView loadingSpinnerView;

    public TokenMessage Message { get; private set; }

    private void Awake() {
        button = GetComponent<Button>();

        // Hidden until Init or the load callback decides whether there is an image to show.
        image.enabled = false;
    }

    public void Init(TokenMessage message, bool showNewIcon) {
        Message = message;
        if (!message.SetThumbnail(image, OnImageLoad)) {
            image.enabled = true;
        } else {
            // A true return from SetThumbnail means it loads later, so a spinner covers the wait.
            loadingSpinnerView = ViewUtils.InstantiateLoadingSpinner(image.transform);
            image.enabled = false;
        }

        if (message.UseTitleInThumbnail) {
            text.text = message.TitleText;
        } else {
            text.gameObject.SetActive(false);
        }

        newIcon.gameObject.SetActive(showNewIcon);
    }

    public void HideNewIcon() {
        newIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// The spinner is removed on failure as well; the image then stays hidden.
    /// </summary>
    private void OnImageLoad(bool success) {
        if (success) {
            image.enabled = true;
        }

        // Spinner
        if (loadingSpinnerView != null) {
            Destroy(loadingSpinnerView.gameObject);
        }
    }

    public void Disable() {
        button.SetButtonInteractable(false);
    }

    public void Enable() {
        button.SetButtonInteractable(true);
    }

    public void OnClick() {
        EventManager.DispatchEvent(this, "AppViewEvent.MESSAGE_PREVIEW_TAP", null);
    }
}
