/*
 * A chat message bubble that starts collapsed and grows to fit its text. Init fills the name,
 * message, level and date texts, sets the layout height to zero and starts a coroutine on the
 * shared CoroutineManager. After the frame ends, the coroutine measures the message and either
 * tweens the LayoutElement's preferredHeight to that size with the texts hidden, or sets the
 * height at once. In the animated case, OnAnimationComplete is invoked when the tween starts and
 * again when it ends, and the texts are shown again only at the end.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GuildChatListItem : MonoBehaviour, IChatListItem
{
    [SerializeField]
    private Text textUserName;
    [SerializeField]
    private Text textDate;
    [SerializeField]
    private Text textMessage;
    [SerializeField]
    private Color fadedTextColor;
    [SerializeField]
    private Color normalTextColor;
    [SerializeField]
    private float bottomOffset;
    [SerializeField]
    private Text textLevel;
    [SerializeField]
    private Image levelBadge;

    [SerializeField]
    private float animationDuration;
    [SerializeField]
    private GoEaseType animationEaseType;

    public Action OnAnimationComplete;

    public int Index { get; private set; }

    private RectTransform textRectTransform;
    private LayoutElement layoutElement;
    private bool animate;

    public void Init(string userNameText, string messageText, string dateText, int level, int index, bool animate)
    {
        Index = index;
        this.animate = animate;

        textRectTransform = textMessage.GetComponent<RectTransform>();
        layoutElement = GetComponent<LayoutElement>();

        textUserName.text = userNameText;
        textMessage.text = messageText;
        // A negative level leaves the badge text empty, so -1 shows nothing and 7 shows "7".
        textLevel.text = level >= 0 ? level.ToString() : string.Empty;
        SetTextDate(dateText);

        // The bubble begins collapsed, and the coroutine later gives it its real height.
        layoutElement.preferredHeight = 0;

        // The coroutine runs on the CoroutineManager instance rather than on this component.
        CoroutineManager.Instance.StartCoroutine(WaitThenAnimateBubble());
    }

    public void SetTextDate(string dateText)
    {
        textDate.text = dateText;
    }

    public void FadeMessageText()
    {
        textMessage.color = fadedTextColor;
    }

    public void UnfadeMessageText()
    {
        textMessage.color = normalTextColor;
    }

    private float GetTargetBubbleHeight()
    {
        if (textMessage != null)
        {
            // The target height is the text's preferred height minus its anchored y minus
            // bottomOffset: a preferred height of 60, an anchored y of -20 and an offset of 5 give
            // 60 + 20 - 5 = 75.
            return textMessage.preferredHeight - textRectTransform.anchoredPosition.y - bottomOffset;
        }

        return 0;
    }

    private IEnumerator WaitThenAnimateBubble()
    {
        // Waiting until the end of the frame lets the UI lay out the text set in Init before its
        // preferred height is read.
        yield return new WaitForEndOfFrame();

        float targetHeight = GetTargetBubbleHeight();

        if (animate)
        {
            textUserName.gameObject.SetActive(false);
            textMessage.gameObject.SetActive(false);
            textDate.gameObject.SetActive(false);
            levelBadge.gameObject.SetActive(false);

            var tween = Go.to(layoutElement, animationDuration, new GoTweenConfig().floatProp("preferredHeight", targetHeight));
            tween.easeType = animationEaseType;
            tween.setOnCompleteHandler(OnBubbleAnimationComplete);

            // This fires as the tween starts, and OnBubbleAnimationComplete fires it again when
            // the tween ends, so listeners hear twice from each animated bubble.
            if (OnAnimationComplete != null)
            {
                OnAnimationComplete();
            }
        }
        else
        {
            layoutElement.preferredHeight = targetHeight;
        }
    }

    private void OnBubbleAnimationComplete(AbstractGoTween tween)
    {
        // The finished tween is destroyed before the hidden texts are reactivated.
        tween.destroy();

        textUserName.gameObject.SetActive(true);
        textMessage.gameObject.SetActive(true);
        textDate.gameObject.SetActive(true);
        levelBadge.gameObject.SetActive(true);

        if (OnAnimationComplete != null)
        {
            OnAnimationComplete();
        }
    }
}
