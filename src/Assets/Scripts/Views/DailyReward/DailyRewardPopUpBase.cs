/*
 * Shared lifecycle for the daily reward popups. The panel hides them and each subclass Init
 * activates one. PopUpComplete raises OnRewardCollect and then destroys the popup. OnDestroy
 * clears the subscribers and ends any amount-text tween.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class DailyRewardPopUpBase : MonoBehaviour
{
    /// <summary>
    /// The amount-text tween, kept so OnDestroy can end it if the popup goes away mid-animation.
    /// </summary>
    private GoTween scaleAnim;

    public event Action<DailyRewardPopUpBase> OnRewardCollect;

    public abstract void Init(SMDailyReward dailyReward);

    protected virtual void OnDestroy()
    {
        // Dropping all subscribers means the destroyed popup keeps no references to listeners.
        OnRewardCollect = null;
        if (scaleAnim != null)
        {
            scaleAnim.destroy();
        }
    }

    protected virtual void Init()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    protected void PopUpComplete()
    {
        if (OnRewardCollect != null)
        {
            // Listeners run before Destroy, which Unity defers until the end of the frame anyway.
            OnRewardCollect(this);
        }
        Destroy(gameObject);
    }

    protected void AnimateText(Text textField)
    {
        textField.gameObject.SetActive(true);
        // Shows the text and scales it from half size (z stays 1) to its current scale over 0.3 s
        // with QuadOut easing.
        scaleAnim = textField.transform.scaleFrom(0.3f, new Vector3(0.5f, 0.5f, 1)).setEaseType(GoEaseType.QuadOut);
    }
}
