/*
 * The main guild screen, which slides up from below the canvas to open and back down to close,
 * tracking its progress in a public static state. Awake marks it Closed, hides the member "bonus"
 * tab when guild bonuses are disabled, and refreshes the chat and war badges from rooster counts.
 * The open and close animations carry the caller's callback in the tween's customData. On
 * completion they set the final state, call the callback and destroy the tween, and they also
 * animate the guild button. The remaining methods forward tab showing, hiding and enabling to the
 * three tab containers.
 */
using UnityEngine;
using UnityEngine.UI;
using Pellabex.UI;

public class GuildView : MonoBehaviour
{
    /// <summary>
    /// The state is static, so any code can read it without a reference to this view.
    /// </summary>
    public static GuildViewState state;

    [SerializeField]
    private TabContainer mainTabContainer;
    [SerializeField]
    private TabContainer memberTabContainer;
    [SerializeField]
    private TabContainer leaderboardTabContainer;

    [SerializeField]
    private PrefabSpawner guildInfoSpawner;
    [SerializeField]
    private PrefabSpawner editSpawner;

    [SerializeField]
    private AnimationSetting openAnimationSetting;
    [SerializeField]
    private AnimationSetting closeAnimationSetting;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private RoosterView chatRoosterView;
    [SerializeField]
    private RoosterView warRoosterView;

    private GuildInfoPanel guildInfoPanel
    {
        get
        {
            // The first GuildInfoPanel among the children, inactive ones included, is looked up
            // once and cached.
            return _guildInfoPanel ?? (_guildInfoPanel = GetComponentsInChildren<GuildInfoPanel>(true)[0]);
        }
    }

    private GuildEditPanel editPanel
    {
        get
        {
            return _editPanel ?? (_editPanel = GetComponentsInChildren<GuildEditPanel>(true)[0]);
        }
    }

    private GuildFlagView guildFlagView;
    private RectTransform rectTransform;
    private GuildInfoPanel _guildInfoPanel;
    private GuildEditPanel _editPanel;

    private void Awake()
    {
        state = GuildViewState.Closed;
        rectTransform = GetComponent<RectTransform>();

        if (!AppModel.Instance.AdminModel.guildBonusEnabled)
        {
            memberTabContainer.ShowAllTabsBut("bonus");
        }

        RefreshRoosters();
    }

    public void RefreshRoosters()
    {
        // A positive count shows the exclamation badge, and anything else hides it.
        if (RoosterManager.GetRooster(RoosterCategory.GUILD_CHAT_TOPIC) > 0)
        {
            chatRoosterView.SetExclamation();
        }
        else
        {
            chatRoosterView.Hide();
        }

        if (RoosterManager.GetRooster(RoosterCategory.WAR) > 0)
        {
            warRoosterView.SetExclamation();
        }
        else
        {
            warRoosterView.Hide();
        }
    }

    public void Setup()
    {
        guildInfoPanel.Hide();
        editPanel.Hide();
        mainTabContainer.Show();
    }

    public void EnableAllTabs()
    {
        mainTabContainer.EnableAllTabs();
        memberTabContainer.EnableAllTabs();
        leaderboardTabContainer.EnableAllTabs();
    }

    public void DisableAllTabsBut(params string[] tabs)
    {
        mainTabContainer.DisableAllTabsBut(tabs);
    }

    public void MoveToLowerPosition()
    {
        state = GuildViewState.Closed;
        Vector2 position = rectTransform.anchoredPosition;
        // This places the view one canvas height below its open position, which is anchored y 0.
        position.y = -ViewUtils.CanvasHeight;
        rectTransform.anchoredPosition = position;
    }

    public void AnimateToUpperPosition(System.Action onComplete)
    {
        state = GuildViewState.Opening;
        var tweenTo = rectTransform.anchoredPositionTo(openAnimationSetting.duration, Vector2.zero);
        tweenTo.easeType = openAnimationSetting.easeType;
        tweenTo.setOnCompleteHandler(OnAnimateToUpperPositionComplete);
        // The callback travels in customData so the completion handler can retrieve it.
        tweenTo.customData = onComplete;

        GuildButton.Instance.AnimateGuildButtonUp(openAnimationSetting);
    }

    public void AnimateToLowerPosition(System.Action onComplete)
    {
        state = GuildViewState.Closing;

        var tweenTo = rectTransform.anchoredPositionTo(closeAnimationSetting.duration, new Vector2(0, -ViewUtils.CanvasHeight));
        tweenTo.easeType = closeAnimationSetting.easeType;
        tweenTo.customData = onComplete;
        tweenTo.setOnCompleteHandler(OnAnimateToLowerPositionComplete);

        GuildButton.Instance.AnimateGuildButtonDown(closeAnimationSetting);
    }

    private void OnAnimateToUpperPositionComplete(AbstractGoTween tween)
    {
        // The state becomes Open before the callback runs, so the callback sees the finished
        // state.
        state = GuildViewState.Open;

        var complete = tween.customData as System.Action;

        if (complete != null)
        {
            complete();
        }

        tween.destroy();
    }

    private void OnAnimateToLowerPositionComplete(AbstractGoTween tween)
    {
        // The state becomes Closed before the callback runs, matching the upward case.
        state = GuildViewState.Closed;

        var complete = tween.customData as System.Action;

        if (complete != null)
        {
            complete();
        }

        tween.destroy();
    }

    public void HideAllMemberButtonsBut(params string[] tabs)
    {
        memberTabContainer.HideAllButtonsBut(tabs);
    }

    public void ShowAllTabs()
    {
        mainTabContainer.ShowAllTabs();

        // This applies the same bonus rule as Awake, so showing all tabs never reveals a disabled
        // bonus tab.
        if (!AppModel.Instance.AdminModel.guildBonusEnabled)
        {
            memberTabContainer.ShowAllTabsBut("bonus");
        }
        else
        {
            memberTabContainer.ShowAllTabs();
        }

        leaderboardTabContainer.ShowAllTabs();
    }

    public void DisableCloseButton()
    {
        ViewUtils.SetButtonInteractable(closeButton, false);
    }

    public void EnableCloseButton()
    {
        ViewUtils.SetButtonInteractable(closeButton, true);
    }
}
