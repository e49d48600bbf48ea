/*
 * Fills an ability pop-up with a name and description, then shows either an active panel whose run
 * button flashes in an endless ping-pong tween, or an inactive panel showing the turns left
 * prefixed by "x". Running dispatches ACCEPT, while the close button or a pointer press dispatches
 * CLOSE. Each of these paths first disables both buttons, passes the pop-up itself as the sender
 * so a listener can read Index, and then destroys the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleActiveAbilityPopUpView : MonoBehaviour
{
    private const float RUN_BUTTON_FLASH_ANIMATION_DURATION = 0.5f;

    public Button closeButton;
    public Text textName;
    public Text textDescription;
    public GameObject activePanel;
    public Button runButton;
    public Image runButtonFlash;
    public GameObject inactivePanel;
    public Text textTurnLeft;

    private GoTween runButtonFlashTween;

    public int Index { get; private set; }

    public void Init(int index, bool isActive, string nameText, string descriptionText, string turnLeftText)
    {
        Index = index;

        textName.text = nameText;
        textDescription.text = descriptionText;
        activePanel.SetActive(isActive);
        ViewUtils.SetButtonInteractable(runButton, isActive, false);
        inactivePanel.SetActive(!isActive);

        // Inactive abilities get no flash tween, so runButtonFlashTween stays null and OnDestroy
        // skips it.
        if (!isActive)
        {
            textTurnLeft.text = "x" + turnLeftText;
            return;
        }

        // An iteration count of -1 makes the flash ping-pong toward clear white with no end count.
        runButtonFlashTween = Go.to(runButtonFlash, RUN_BUTTON_FLASH_ANIMATION_DURATION,
            new GoTweenConfig().colorProp("color", ColorUtils.WHITE_CLEAR).setIterations(-1, GoLoopType.PingPong));
    }

    private void Disable()
    {
        ViewUtils.SetButtonInteractable(closeButton, false, false);
        ViewUtils.SetButtonInteractable(runButton, false, false);
    }

    private void Close()
    {
        Disable();
        EventManager.DispatchEvent(this, BattleViewEvent.ACTIVE_ABILITY_POP_UP_CLOSE, null);
        Destroy(gameObject);
    }

    /// <summary>
    /// The flash tween has no end, so it is destroyed here together with the pop-up.
    /// </summary>
    private void OnDestroy()
    {
        if (runButtonFlashTween != null)
        {
            runButtonFlashTween.destroy();
        }
    }

    public void OnRunButtonClick()
    {
        Disable();
        EventManager.DispatchEvent(this, BattleViewEvent.ACTIVE_ABILITY_POP_UP_ACCEPT, null);
        Destroy(gameObject);
    }

    public void OnCloseButtonClick()
    {
        Close();
    }

    public void OnPointerDown()
    {
        Close();
    }
}
