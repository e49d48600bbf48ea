/*
 * Plays a one-shot banner with two captioned panels that start off screen, slide in one after the
 * other, hold, then slide out across to the opposite side. When the sequence ends it announces
 * completion and destroys its own game object, so each instance runs once through Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTextInfoView : MonoBehaviour
{
    static readonly Vector3 OUT_POSITION_LEFT = new Vector3(-700f, -20f, 0f);
    static readonly Vector3 OUT_POSITION_RIGHT = new Vector3(700f, -13f, 0f);
    static readonly Vector3 IN_POSITION_LEFT = new Vector3(-55f, -13f, 0f);
    static readonly Vector3 IN_POSITION_RIGHT = new Vector3(55f, -20f, 0f);

    public Image left;
    public Image right;
    public Text textLeft;
    public Text textRight;

    public void Init(string leftText, string rightText)
    {
        left.transform.localPosition = OUT_POSITION_LEFT;
        right.transform.localPosition = OUT_POSITION_RIGHT;
        textLeft.text = leftText;
        textRight.text = rightText;

        GoTweenChain tweenChain = new GoTweenChain();

        GoTweenFlow tweenFlow = new GoTweenFlow();
        // Only the left panel's entry has a begin handler, so the whoosh plays once, at the 1 s
        // mark.
        GoTween moveInLeftAnimation = left.transform.localPositionTo(0.5f, IN_POSITION_LEFT);
        moveInLeftAnimation.setOnBeginHandler(OnMoveInBegin);
        moveInLeftAnimation.easeType = GoEaseType.CircOut;
        GoTween moveInRightAnimation = right.transform.localPositionTo(0.5f, IN_POSITION_RIGHT);
        moveInRightAnimation.easeType = GoEaseType.CircOut;
        // Each panel exits toward the other side's off-screen position, so the two cross on the
        // way out.
        GoTween moveOutLeftAnimation = left.transform.localPositionTo(0.25f, OUT_POSITION_RIGHT);
        moveOutLeftAnimation.easeType = GoEaseType.CircIn;
        GoTween moveOutRightAnimation = right.transform.localPositionTo(0.25f, OUT_POSITION_LEFT);
        moveOutRightAnimation.easeType = GoEaseType.CircIn;
        tweenFlow.insert(1f, moveInLeftAnimation);
        tweenFlow.insert(1.5f, moveInRightAnimation);
        tweenFlow.insert(3f, moveOutLeftAnimation);
        tweenFlow.insert(3f, moveOutRightAnimation);

        tweenChain.append(tweenFlow);
        // Wrapping the flow in a chain gives a single completion callback, which fires after both
        // exits end at about 3.25 s.
        tweenChain.setOnCompleteHandler(OnTweenComplete);
        tweenChain.play();
    }

    void OnMoveInBegin(AbstractGoTween tween)
    {
        AudioManager.Instance.PlayEffect("sfx_battle_new_wave_whooshes");
    }

    void OnTweenComplete(AbstractGoTween tween)
    {
        EventManager.DispatchEvent(this, "BattleViewEvent.TEXT_INFO_ANIMATION_COMPLETE");
        tween.destroy();
        Destroy(gameObject);
    }
}
