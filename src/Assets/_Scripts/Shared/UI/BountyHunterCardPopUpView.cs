/*
 * Shows a player's profile card as a pop-up, either read-only or in a mode where a new user picks
 * a name. Init fills in the name, level, up to five outlaw cards and optional guild info, then
 * SwitchMode chooses which widgets are visible; in name mode the panel slides in. Submitting sends
 * the name to the tutorial username service. On success the name is saved, the card folds into a
 * closed icon that explodes, and an event announces the fold. A service-error listener, added in
 * Init and removed in OnDestroy, re-enables the input when that call fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BountyHunterCardPopUpView : MonoBehaviour {
  /// <summary>
  /// Names shorter than two characters keep the accept button disabled and are ignored when
  /// submitted from the keyboard.
  /// </summary>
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
  private Button closeButton;
  [SerializeField]
  private Text textUserName;
  [SerializeField]
  private InputField userNameInputField;
  [SerializeField]
  private GameObject levelContainer;
  [SerializeField]
  private Text textLevel;
  [SerializeField]
  private OutlawCardView[] cardViews;
  [SerializeField]
  private Text textInfamy;
  [SerializeField]
  private Text textDonations;
  [SerializeField]
  private Text textGuildName;
  [SerializeField]
  private GameObject guildInfoContainer;
  [SerializeField]
  private GuildUserRankIconView guildUserRankIconView;
  [SerializeField]
  private Button acceptButton;

  /// <summary>
  /// Read by OnPointerDown, so that tapping the pop-up cannot close it while a name is being
  /// chosen.
  /// </summary>
  private bool selectUserNameMode;
  private GuildFlagView guildFlagView;
  private string guildId;
  /// <summary>
  /// Keeps the submitted text so the response handler stores exactly the name that was sent.
  /// </summary>
  private string tempUserName;
  /// <summary>
  /// Created when the fold finishes, and moved out from under the closed icon before that icon is
  /// hidden.
  /// </summary>
  private GameObject explosionGO;

  // Properties
  public float InnerPanelCanvasGroupAlpha {
    // The canvas group alphas are wrapped in properties so that Fold can tween them by name with
    // floatProp.
    get {
      return this.innerPanelCanvasGroup.alpha;
    }
    set {
      this.innerPanelCanvasGroup.alpha = value;
    }
  }

  public float ClosedIconCanvasGroupAlpha {
    get {
      return this.closedIconCanvasGroup.alpha;
    }
    set {
      this.closedIconCanvasGroup.alpha = value;
    }
  }

  /// <summary>
  /// guildFlag and guildName are used only when guildId is non-empty; otherwise the guild block
  /// stays hidden.
  /// </summary>
  public void Init(bool selectUserNameMode,
                   string userName,
                   List<UserOutlaw> outlaws,
                   int level,
                   int infamy,
                   int donations,
                   GuildUserType type,
                   string guildId = null,
                   GuildFlag guildFlag = null,
                   string guildName = null) {
    this.selectUserNameMode = selectUserNameMode;
    this.guildId = guildId;

    this.textUserName.text = userName;
    this.textLevel.text = level.ToString();

    // i is declared outside the loop so the second loop continues from the first slot that has no
    // outlaw.
    int i = 0;
    // Fills slots up to the smaller of the card count and the outlaw count; for example, 3 outlaws
    // and 5 card views fill slots 0 to 2.
    for (; i < Mathf.Min(this.cardViews.Length, outlaws.Count); i++) {
      UserOutlaw userOutlaw = outlaws[i];
      OutlawCardView cardView = this.cardViews[i];
      SMOutlaw outlaw = userOutlaw.Outlaw;

      cardView.Init(outlaw._image.Id,
                    outlaw._element._minicardBackgroundImage.Id,
                    outlaw._element._minicardForegroundImage.Id,
                    outlaw.portraitZoom,
                    outlaw.portraitReg);
      cardView.SetTextLevel(userOutlaw.Level);
      cardView.SetCustomData(userOutlaw);
      cardView.ShowInUseIcon(false);
      cardView.holdEvent = "AppEvent.OUTLAW_CARD_HOLD";
      cardView.tapEvent = "GuildViewEvent.OUTLAW_CARD_TAP";
    }
    // Sustituir lo que falte con cartas vacías
    for (; i < 5; i++) {
      OutlawCardView cardView = this.cardViews[i];
      cardView.gameObject.SetActive(false);

      GameObject emptyCardGameObject = GameObjectUtils.InstantiatePrefab("Shared/SharedEmptyOutlawCard",
                                                                         "SharedEmptyOutlawCard",
                                                                         cardView.transform.parent);
      emptyCardGameObject.transform.position = cardView.transform.position;
      emptyCardGameObject.transform.localScale = cardView.transform.localScale;
    }

    if (string.IsNullOrEmpty(guildId)) {
      this.guildInfoContainer.SetActive(false);
    } else {
      this.guildInfoContainer.SetActive(true);
      this.textGuildName.text = guildName;

      // Looked up once, searching inactive children too, and then cached for later Init calls.
      if (this.guildFlagView == null) {
        this.guildFlagView = this.gameObject.GetComponentInChildren<GuildFlagView>(true);
      }

      this.guildFlagView.Init(guildFlag);

      this.textInfamy.text = infamy.ToString();
      this.textDonations.text = donations.ToString();

      this.guildUserRankIconView.SetUserType(type);
    }

    // Accept starts disabled and is enabled only by OnUserNameInputFieldValueChange once the text
    // is long enough.
    ViewUtils.SetButtonInteractable(this.acceptButton, false);

    SwitchMode(selectUserNameMode);

    // Animate
    if (selectUserNameMode) {
      // The panel starts at y = 1000 and slides to y = 130 over 0.5 s, after a 1 s delay, with
      // quad-out easing.
      Vector2 targetPosition = new Vector2(0f, 130f);
      this.innerPanelRectTransform.anchoredPosition = new Vector2(0f, 1000f);

      GoTween animIn = Go.to(this.innerPanelRectTransform, 0.5f,
                             new GoTweenConfig().vector2Prop("anchoredPosition", targetPosition)
                             .setDelay(1f));
      animIn.easeType = GoEaseType.QuadOut;
    }

    EventManager.AddListener("AppEvent.SERVICE_ERROR", this.OnServiceError);
  }

  private void SwitchMode(bool selectUserNameMode) {
    // Name mode disables the close button, shows and focuses the input field, and hides the level,
    // guild and rank widgets.
    if (selectUserNameMode) {
      ViewUtils.SetButtonInteractable(this.closeButton, false, true);
      this.textUserName.gameObject.SetActive(false);
      this.userNameInputField.gameObject.SetActive(true);
      this.levelContainer.SetActive(false);
      this.guildInfoContainer.SetActive(false);
      this.guildUserRankIconView.gameObject.SetActive(false);
      this.acceptButton.gameObject.SetActive(true);
      this.userNameInputField.Select();
      this.userNameInputField.ActivateInputField();
    } else {
      // The close button is re-enabled only after the tutorial is complete; otherwise its state is
      // left unchanged.
      if (AppModel.Instance._User.TutorialComplete) {
        ViewUtils.SetButtonInteractable(this.closeButton, true, true);
      }
      this.textUserName.gameObject.SetActive(true);
      this.userNameInputField.gameObject.SetActive(false);
      this.levelContainer.SetActive(true);
      // The guild block comes back only for a player who has a guild id, matching what Init
      // decided.
      this.guildInfoContainer.SetActive(!string.IsNullOrEmpty(this.guildId));
      this.guildUserRankIconView.gameObject.SetActive(true);
      this.acceptButton.gameObject.SetActive(false);
    }
  }

  private void Close() {
    Destroy(this.gameObject);
  }

  private void SetUserName() {
    // Accept and input are disabled while the request is pending, which blocks a second
    // submission; OnServiceError turns them back on.
    ViewUtils.SetButtonInteractable(this.acceptButton, false);
    ViewUtils.SetInputFieldInteractable(this.userNameInputField, false);

    this.tempUserName = this.userNameInputField.text;
    ServiceManager.CallTutorialUserNameService(this.OnCallTutorialUserNameServiceResponse, this.tempUserName);
  }

  private void OnCallTutorialUserNameServiceResponse(IServiceRequest serviceRequest,
                                                     IServiceResponse response,
                                                     object responseData,
                                                     object customData) {
    // On success the name is stored and shown, and the view switches to display mode before the
    // event is dispatched and the card folds. Accept and input stay disabled.
    AppModel.Instance._User.SetName(this.tempUserName);
    this.textUserName.text = this.tempUserName;
    SwitchMode(false);

    EventManager.DispatchEvent(this, "AppEvent.USER_NAME_SELECTED");
    Fold();
  }

  private void OnServiceError(System.Object source, Dictionary<string, System.Object> data) {
    // Only failures of the "tutorial/username" service are handled; errors from other services are
    // ignored here.
    ServiceError serviceError = data["error"] as ServiceError;
    switch(serviceError.ServiceName) {
      case "tutorial/username": {
        ViewUtils.SetButtonInteractable(this.acceptButton, true);
        ViewUtils.SetInputFieldInteractable(this.userNameInputField, true);
        break;
      }
    }
  }

  /// <summary>
  /// First, four tweens run together inside a flow while the background fades over 0.5 s: the panel
  /// scales to zero and its alpha drops to 0 within 0.25 s, and the closed icon scales to one and
  /// fades in over 0.5 s. Then the chain moves the icon over 1 s so that its centre sits 10 units
  /// in from the corner; a sprite 80 by 60 wide ends at (50, -40).
  /// </summary>
  private void Fold() {
    RectTransform closedIconRectTransform = this.closedIcon.GetComponent<RectTransform>();
    this.closedIcon.gameObject.SetActive(true);
    this.background.CrossFadeAlpha(0f, 0.5f, false);

    GoTweenChain tweenChain = new GoTweenChain();
    GoTweenFlow tweenFlow = new GoTweenFlow();

    GoTween closeInnerPanelTween = this.innerPanelRectTransform.scaleTo(0.25f, Vector3.zero);
    closeInnerPanelTween.easeType = GoEaseType.QuadOut;

    GoTween closeInnerCanvasTween = Go.to(this, 0.25f,
                                          new GoTweenConfig()
                                          .floatProp("InnerPanelCanvasGroupAlpha", 0f));

    GoTween closedIconPanelScaleTween = closedIconRectTransform.scaleTo(0.5f, Vector3.one);
    closedIconPanelScaleTween.easeType = GoEaseType.QuadOut;

    GoTween closedIconCanvasTween = Go.to(this, 0.5f,
                                          new GoTweenConfig()
                                          .floatProp("ClosedIconCanvasGroupAlpha", 1f));

    tweenFlow.insert(0f, closeInnerPanelTween);
    tweenFlow.insert(0f, closedIconPanelScaleTween);
    tweenFlow.insert(0f, closeInnerCanvasTween);
    tweenFlow.insert(0f, closedIconCanvasTween);

    GoTween closedIconTween = closedIconRectTransform.anchoredPositionTo(1f,
                                                                         new Vector2(10f + this.closedIcon.sprite.rect.width / 2f,
                                                                                     -10f - this.closedIcon.sprite.rect.height / 2f));
    closedIconTween.easeType = GoEaseType.QuadOut;

    tweenChain.append(tweenFlow);
    tweenChain.append(closedIconTween);

    tweenChain.play();
    tweenChain.setOnCompleteHandler(this.OnFoldTweenChainComplete);
  }

  private void OnFoldTweenChainComplete(AbstractGoTween tween) {
    // The finished chain is destroyed, and then the explosion prefab is created as a child of the
    // closed icon.
    tween.destroy();
    this.explosionGO = GameObjectUtils.InstantiatePrefab("App/UI/AppBountyHunterExplosion",
                                                         "AppBountyHunterExplosion",
                                                         this.closedIcon.transform);

    AudioManager.Instance.PlayEffect("sfx_bomb_explodes");

    StartCoroutine(this.DelayedHideClosedIcon());
  }

  private IEnumerator DelayedHideClosedIcon() {
    yield return new WaitForSeconds(0.5f);
    // After 0.5 s the explosion is moved up to the icon's parent, because hiding the icon would
    // also deactivate its children.
    explosionGO.transform.SetParent(explosionGO.transform.parent.parent);
    this.closedIcon.gameObject.SetActive(false);
    EventManager.DispatchEvent(this, "AppViewEvent.BOUNTY_HUNTER_FOLD");
  }

  void OnDestroy() {
    EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
  }

  // View component events
  public void OnCloseButtonClick() {
    this.Close();
  }

  /// <summary>
  /// A tap on the pop-up closes it only in display mode.
  /// </summary>
  public void OnPointerDown() {
    if (!this.selectUserNameMode) {
      this.Close();
    }
  }

  public void OnUserNameInputFieldValueChange() {
    if (this.userNameInputField.text.Length >= MIN_USER_NAME_LENGTH) {
      ViewUtils.SetButtonInteractable(this.acceptButton, true);
    } else {
      ViewUtils.SetButtonInteractable(this.acceptButton, false);
    }
  }

  /// <summary>
  /// The keyboard submit path repeats the length check itself, because it does not go through the
  /// accept button.
  /// </summary>
  public void OnUserNameInputFieldSubmit() {
    if (this.userNameInputField.text.Length >= MIN_USER_NAME_LENGTH) {
      this.SetUserName();
    }
  }

  /// <summary>
  /// This relies on the accept button being interactable only when the name has at least two
  /// characters.
  /// </summary>
  public void OnAcceptButtonClick() {
    this.SetUserName();
  }
}
