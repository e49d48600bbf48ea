/*
 * Runs a popup where the player enters a name. Init slides the inner panel in, focuses the input
 * when it lands, and listens for service errors. Accept works only for names of at least two
 * characters. Submitting locks the controls and calls the tutorial username service. On a reply it
 * stores the name, dispatches USER_NAME_SELECTED and folds: the panel shrinks and fades while a
 * closed icon grows in and moves aside. An explosion is spawned, and half a second later the icon
 * hides and BOUNTY_HUNTER_FOLD is dispatched. A "tutorial/username" service error unlocks the
 * controls for a retry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NameEntryPopUpView : MonoBehaviour {
    private const int MIN_USER_NAME_LENGTH = 2;

    [SerializeField]
    private Image background;
    [SerializeField]
    private RectTransform innerPanelRectTransform;
    [SerializeField]
    private CanvasGroup innerPanelCanvasGroup;
    [SerializeField]
    private Image closedIcon;
    [SerializeField]
    private CanvasGroup closedIconCanvasGroup;
    [SerializeField]
    private InputField userNameInputField;
    [SerializeField]
    private Button acceptButton;

    private string tempUserName;
    private GameObject explosionGO;

    /// <summary>
    /// These properties let Go tween the canvas-group alphas by name through floatProp in Fold.
    /// </summary>
    public float InnerPanelCanvasGroupAlpha {
        get { return innerPanelCanvasGroup.alpha; } 
        set { innerPanelCanvasGroup.alpha = value; }
    }

    public float ClosedIconCanvasGroupAlpha {
        get { return closedIconCanvasGroup.alpha; }
        set { closedIconCanvasGroup.alpha = value; }
    }

    public void Init() {
        // Accept starts locked until the text reaches MIN_USER_NAME_LENGTH.
        acceptButton.SetButtonInteractable(false);

        userNameInputField.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);

        // With the relative flag, the panel tweens from 500 units above its placed position back
        // into place.
        var appearTween = innerPanelRectTransform.localPositionFrom(0.6f, new Vector3(0, 500), true);
        appearTween.setOnCompleteHandler(OnAppearComplete);
        appearTween.easeType = GoEaseType.BackOut;

        EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
    }

    private void OnAppearComplete(AbstractGoTween obj) {
        userNameInputField.Select();
        userNameInputField.ActivateInputField();
    }

    private void Close() {
        Destroy(gameObject);
    }

    private void SetUserName() {
        acceptButton.SetButtonInteractable(false);
        userNameInputField.SetInputFieldInteractable(false);

        // Held for the response callback, which applies this value, not the field's current text.
        tempUserName = userNameInputField.text;
        ServiceManager.CallTutorialUserNameService(OnCallTutorialUserNameServiceResponse, tempUserName);
    }

    private void OnCallTutorialUserNameServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData) {
        AppModel.Instance._User.SetName(tempUserName);
        EventManager.DispatchEvent(this, "AppEvent.USER_NAME_SELECTED", null);
        Fold();
    }

    private void OnServiceError(object source, Dictionary<string, object> data) {
        // Expects the payload to carry a ServiceError under "error".
        ServiceError error = data["error"] as ServiceError;
        switch (error.ServiceName) {
            // Only failures of this service unlock the controls; other service errors leave them
            // as they are.
            case "tutorial/username":
                acceptButton.SetButtonInteractable(true);
                userNameInputField.SetInputFieldInteractable(true);
                break;
        }
    }

    private void Fold() {
        var closedIconRectTransform = closedIcon.GetComponent<RectTransform>();
        closedIcon.gameObject.SetActive(true);
        background.CrossFadeAlpha(0f, 0.5f, false);

        GoTweenChain foldTweenChain = new GoTweenChain();

        GoTweenFlow foldTweenFlow = new GoTweenFlow();

        var innerPanelIn = innerPanelRectTransform.scaleTo(0.25f, Vector3.zero);
        innerPanelIn.easeType = GoEaseType.QuadOut;

        var innerPanelCanvasGroupFadeOut = Go.to(this, 0.25f, new GoTweenConfig().floatProp("InnerPanelCanvasGroupAlpha", 0f));

        var closedIconIn = closedIconRectTransform.scaleTo(0.5f, Vector3.one);
        closedIconIn.easeType = GoEaseType.QuadOut;

        var closedIconCanvasGroupFadeIn = Go.to(this, 0.5f, new GoTweenConfig().floatProp("ClosedIconCanvasGroupAlpha", 1f));

        // All four tweens start at time 0 in the flow, so the flow lasts as long as the longest
        // one (0.5 seconds) before the chain moves the icon.
        foldTweenFlow.insert(0, innerPanelIn);
        foldTweenFlow.insert(0, closedIconIn);
        foldTweenFlow.insert(0, innerPanelCanvasGroupFadeOut);
        foldTweenFlow.insert(0, closedIconCanvasGroupFadeIn);

        // Offsets the icon by half its sprite size plus 10 on each axis; for an 80x60 sprite the
        // target is (50, -40).
        var closedIconMove = closedIconRectTransform.anchoredPositionTo(1, new Vector2(10 + closedIcon.sprite.rect.width / 2, -10 - closedIcon.sprite.rect.height / 2));
        closedIconMove.easeType = GoEaseType.QuadOut;

        foldTweenChain.append(foldTweenFlow);
        foldTweenChain.append(closedIconMove);

        foldTweenChain.play();
        foldTweenChain.setOnCompleteHandler(OnFoldTweenChainComplete);
    }

    private void OnFoldTweenChainComplete(AbstractGoTween tween) {
        // The chain has finished, so it is destroyed here.
        tween.destroy();

        explosionGO = GameObjectUtils.InstantiatePrefab(string.Format("App/UI/AppBountyHunterExplosion"), "AppBountyHunterExplosion", closedIcon.transform);
        AudioManager.Instance.PlayEffect("sfx_bomb_explodes");

        StartCoroutine(DelayedHideClosedIcon());
    }

    private IEnumerator DelayedHideClosedIcon() {
        yield return new WaitForSeconds(0.5f);

        // Moves the explosion up to the icon's grandparent, so deactivating the icon does not take
        // the explosion with it.
        explosionGO.transform.SetParent(explosionGO.transform.parent.parent);

        closedIcon.gameObject.SetActive(false);
		EventManager.DispatchEvent(this, "AppViewEvent.BOUNTY_HUNTER_FOLD", null);
	}

    private void OnDestroy() {
        EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
    }

    public void OnCloseButtonClick() {
        Close();
    }

    public void OnUserNameInputFieldValueChange() {
        // For example, "A" keeps Accept locked and "Al" unlocks it.
        if (userNameInputField.text.Length >= MIN_USER_NAME_LENGTH) {
            acceptButton.SetButtonInteractable(true);
        } else {
            acceptButton.SetButtonInteractable(false);
        }
    }

    public void OnUserNameInputFieldSubmit() {
        // Submitting from the keyboard skips the button, so the length is checked again here.
        if (userNameInputField.text.Length >= MIN_USER_NAME_LENGTH) {
            SetUserName();
        }
    }

    public void OnAcceptButtonClick() {
        // Relies on the button being interactable only when the length rule holds.
        SetUserName();
    }
}
