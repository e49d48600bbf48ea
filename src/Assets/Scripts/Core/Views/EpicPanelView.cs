/*
 * Plays a one-shot entrance animation for a panel, plus a looping pulse on its side pieces. Start
 * builds a chain in which the inner panel slides and grows, and then, when showAllDecoration is
 * set, the side pieces slide in and the bottom pieces swing in. Each tween aims at the value
 * captured in Start, while its init handler snaps the object to an off-screen or rotated start.
 * OnAppearComplete fires after the whole chain ends.
 */
using UnityEngine;

/// <summary>
/// Using anchors as start and end times
/// Start as sublingual anchor, end as max collapsed anchor, innerPanel and background scale simultaneously to anchor to top and sides
/// left and right enabled, move onscreen
/// bottomLeft and left enabled,move onscreen; bottomRight and right enabled, move onscreen
/// after all tweens complete, call appear complete method
/// </summary>
public class EpicPanelView : MonoBehaviour
{
	public RectTransform innerPanel;
	public RectTransform background;
	public RectTransform left;
	public RectTransform right;
	public RectTransform bottomLeft;
	public RectTransform bottomRight;
	public RectTransform megaphoneLeft;
	public RectTransform megaphoneRight;
	
	private GoTweenFlow speakerFlow;
	private float SPEAKER_PULSE_DURATION = 0.5f;
	
	/// <summary>
	/// Start reads this and runs after Awake, so a subclass can clear it in an overriding Awake to
	/// drop the side pieces, background and megaphones.
	/// </summary>
	protected bool showAllDecoration = true;

	/// <summary>
	/// The decorations start hidden, and each is switched on by its own tween's init handler when
	/// its part of the chain begins.
	/// </summary>
	public virtual void Awake()
	{
		left.gameObject.SetActive(false);
		right.gameObject.SetActive(false);
		bottomLeft.gameObject.SetActive(false);
		bottomRight.gameObject.SetActive(false);
	}
	
	private void Start()
	{
		// The target is the current laid-out position, and the init handler moves the panel to
		// screen-height y only when the tween starts, so the slide ends where the panel was
		// placed.
		GoTween innerPanelMoveTween = innerPanel.anchoredPositionTo(1f, innerPanel.anchoredPosition);
		innerPanelMoveTween.easeType = GoEaseType.BackOut;
		innerPanelMoveTween.setOnInitHandler(OnInnerPanelMoveTweenInit);
		
		// This brings sizeDelta back to its laid-out value; a panel laid out at (600, 800) grows
		// from the 320 height set by the move's init handler back to (600, 800).
		GoTween innerPanelScaleTween = Go.to(innerPanel, 1f, new GoTweenConfig().vector2Prop("sizeDelta", innerPanel.sizeDelta).setEaseType(GoEaseType.BackOut));
		innerPanelScaleTween.setOnCompleteHandler(OnInnerPanelScaleTweenComplete);
		
		GoTweenFlow innerPanelTweenFlow = new GoTweenFlow();
		innerPanelTweenFlow.insert(0f, innerPanelMoveTween);
		// Starting the scale halfway through the 1 s move overlaps the two, so this flow lasts 1.5
		// s before the chain moves on.
		innerPanelTweenFlow.insert(0.5f, innerPanelScaleTween);
		
		GoTweenChain appearTweenChain = new GoTweenChain();
		appearTweenChain.append(innerPanelTweenFlow);
		appearTweenChain.setOnCompleteHandler(OnAppearTweenChainComplete);
		
		if (showAllDecoration)
		{
			GoTween leftMoveTween = left.anchoredPositionTo(0.5f, left.anchoredPosition);
			leftMoveTween.setOnInitHandler(OnLeftMoveTweenInit);
			leftMoveTween.easeType = GoEaseType.BounceOut;
			
			GoTween rightMoveTween = right.anchoredPositionTo(0.5f, right.anchoredPosition);
			rightMoveTween.setOnInitHandler(OnRightMoveTweenInit);
			rightMoveTween.easeType = GoEaseType.BounceOut;
			
			GoTween bottomLeftRotationTween = bottomLeft.eulerAnglesTo(0.5f, bottomLeft.eulerAngles);
			bottomLeftRotationTween.setOnInitHandler(OnBottomLeftRotationTweenInit);
			bottomLeftRotationTween.easeType = GoEaseType.ElasticOut;
			
			GoTween bottomRightRotationTween = bottomRight.eulerAnglesTo(0.5f, bottomRight.eulerAngles);
			bottomRightRotationTween.setOnInitHandler(OnBottomRightRotationTweenInit);
			bottomRightRotationTween.easeType = GoEaseType.ElasticOut;
			
			GoTweenFlow moveTweenFlow = new GoTweenFlow();
			moveTweenFlow.insert(0f, leftMoveTween);
			moveTweenFlow.insert(0f, rightMoveTween);
			
			GoTweenFlow rotationTweenFlow = new GoTweenFlow();
			rotationTweenFlow.insert(0f, bottomLeftRotationTween);
			rotationTweenFlow.insert(0f, bottomRightRotationTween);
			
			appearTweenChain.append(moveTweenFlow);
			appearTweenChain.append(rotationTweenFlow);
			
			StartSideSpeakerPulse();
		}
		else
		{
			left.gameObject.SetActive(false);
			right.gameObject.SetActive(false);
			bottomLeft.gameObject.SetActive(false);
			bottomRight.gameObject.SetActive(false);
			background.gameObject.SetActive(false);
			megaphoneLeft.gameObject.SetActive(false);
			megaphoneRight.gameObject.SetActive(false);
		}
		
		appearTweenChain.play();
	}
	
	private void OnInnerPanelMoveTweenInit(AbstractGoTween tween)
	{
		innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, ViewUtils.ScreenHeight);
		innerPanel.sizeDelta = new Vector2(innerPanel.sizeDelta.x, 320);
	}

	protected virtual void OnInnerPanelScaleTweenComplete(AbstractGoTween tween)
	{
		
	}
	
	private void OnLeftMoveTweenInit(AbstractGoTween tween)
	{
		left.gameObject.SetActive(true);
		left.anchoredPosition = new Vector2(-100f, left.anchoredPosition.y);
	}
	
	private void OnRightMoveTweenInit(AbstractGoTween tween)
	{
		right.gameObject.SetActive(true);
		right.anchoredPosition = new Vector2(100f, right.anchoredPosition.y);
	}
	
	private void StartSideSpeakerPulse()
	{
		speakerFlow = new GoTweenFlow(new GoTweenCollectionConfig().setIterations(-1));
		
		// Go.from animates each side piece from 95%/98% scale back to its current scale, and two
		// iterations of 0.25 s fill the first 0.5 s.
		GoTweenConfig pulseUpConfig = new GoTweenConfig().scale(new Vector3(0.95f, 0.98f, 1f)).setIterations(2).setEaseType(GoEaseType.BounceOut);
		GoTween pulseUpLeft = Go.from(left.gameObject.transform, (SPEAKER_PULSE_DURATION / 2f), pulseUpConfig);
		GoTween pulseUpRight = Go.from(right.gameObject.transform, (SPEAKER_PULSE_DURATION / 2f), pulseUpConfig);
		
		speakerFlow.insert(0f, pulseUpLeft);
		speakerFlow.insert(0f, pulseUpRight);
		// A tween with an empty config changes nothing; inserted at 0.5 s for 0.25 s, it stretches
		// each loop to 0.75 s and leaves a pause between pulses.
		speakerFlow.insert(SPEAKER_PULSE_DURATION, new GoTween(left.gameObject, SPEAKER_PULSE_DURATION / 2f, new GoTweenConfig()));
		
		speakerFlow.play();
	}
	
	private void OnBottomLeftRotationTweenInit(AbstractGoTween tween)
	{
		bottomLeft.gameObject.SetActive(true);
		// The piece starts tilted -70 degrees about z and the elastic ease swings it to the angle
		// captured in Start; the right piece mirrors this with +70.
		bottomLeft.eulerAngles = new Vector3(0f, 0f, -70f);
	}
	
	private void OnBottomRightRotationTweenInit(AbstractGoTween tween)
	{
		bottomRight.gameObject.SetActive(true);
		bottomRight.eulerAngles = new Vector3(0f, 0f, 70f);
	}
	
	private void OnAppearTweenChainComplete(AbstractGoTween tween)
	{
		tween.destroy();
		OnAppearComplete();
	}
	
	private void DestroySpeakerTweenFlow()
	{
		if (speakerFlow != null)
		{
			speakerFlow.destroy();
		}
	}
	
	protected virtual void OnAppearComplete()
	{
	}

	/// <summary>
	/// An override that skips the base call leaves the endlessly looping speaker flow alive.
	/// </summary>
	protected virtual void OnDestroy()
	{
		DestroySpeakerTweenFlow();
	}
}
