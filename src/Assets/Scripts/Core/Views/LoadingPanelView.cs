/*
 * Two panels close over the screen and later open and destroy themselves, and they survive scene
 * loads in between. Init slides them in from off-screen to y ±44 and marks them as closing. A Hide
 * called during that wait is queued in pendingHide and runs once the close tween ends, after
 * OnClose and the close event are raised. Hide slides the panels back off-screen and then destroys
 * the object.
 */
using UnityEngine;

public class LoadingPanelView : MonoBehaviour
{
	private const float ANIMATION_DURATION = 0.5f;
	
	public RectTransform topPanelRectTransform;
	public RectTransform bottomPanelRectTransform;

	public delegate void LoadingPanelCloseEventHandler(LoadingPanelView source);
	public event LoadingPanelCloseEventHandler OnClose;
	
	private float screenHeightDiv2;

	private bool closing;
	private bool pendingHide;
	
	private void Awake()
	{
		//Make sure we keep this object alive while loading scenes
		DontDestroyOnLoad(gameObject);
	}
	
	//starts the open/close-animations
	//starts open, if startClosed is true
	//autohides after the close-animations are completed
	public void Init(bool startClosed, bool autoHide)
	{
		closing = false;
		pendingHide = false;
		
		// This is half the height of a 640-wide virtual screen with the real aspect: a 640 × 1136
		// screen gives 1136, so the panels park at ±568.
		float virtualResolutionHeight = 640f / ViewUtils.ScreenWidth * ViewUtils.ScreenHeight;
		
		screenHeightDiv2 = virtualResolutionHeight / 2;

		// With startClosed, the panels stay where they are and no close tween or handler is set
		// up.
		if (!startClosed)
		{
			topPanelRectTransform.anchoredPosition = new Vector3(0, screenHeightDiv2, 0);
			bottomPanelRectTransform.anchoredPosition = new Vector3(0, -screenHeightDiv2, 0);
			
			GoTween tweenAnchor1Top = Go.to(topPanelRectTransform, ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0, -44)));
			GoTween tweenAnchor1Bottom = Go.to(bottomPanelRectTransform, ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0, 44)));
			
			tweenAnchor1Top.easeType = GoEaseType.BounceOut;
			tweenAnchor1Bottom.easeType = GoEaseType.BounceOut;
			
			closing = true;
			pendingHide = false;
			
			// Only the top tween has a handler, but both share one duration, so the bottom one
			// ends at the same moment.
			tweenAnchor1Top.setOnCompleteHandler(OnCloseCompleteHandler);
		}

		if (autoHide)
		{
			Hide();
		}
	}

	//animate the open, then destroy gameobject
	public void Hide()
	{
		if (closing)
		{
			pendingHide = true;
		}
		else
		{
			GoTween tweenAnchor1Top = Go.to(topPanelRectTransform, ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0, screenHeightDiv2)));
			GoTween tweenAnchor1Bottom = Go.to(bottomPanelRectTransform, ANIMATION_DURATION, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0, -screenHeightDiv2)));
			
			tweenAnchor1Top.easeType = GoEaseType.QuadIn;
			tweenAnchor1Bottom.easeType = GoEaseType.QuadIn;


			tweenAnchor1Top.setOnCompleteHandler(OnOpenCompleteHandler);
		}
	}

	private void OnCloseCompleteHandler(AbstractGoTween tween)
	{
		closing = false;
		
		if (OnClose != null)
		{
			OnClose(this);
		}
		
		EventManager.DispatchEvent(this, "AppViewEvent.LOADING_PANEL_CLOSE");
		
		if (pendingHide)
		{
			pendingHide = false;
			Hide();
		}
	}
	
	private void OnOpenCompleteHandler(AbstractGoTween tween)
	{
		Destroy(gameObject);
	}
}
