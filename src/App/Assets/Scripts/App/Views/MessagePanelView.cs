/*
 * Shows a panel that slides in as a notification. Init sets the text and an optional icon, then
 * works out start and end anchored positions for the layout type from the canvas height. It then
 * tweens the panel in over 0.5 seconds, ignoring time scale, or snaps it into place. Update closes
 * it after duration seconds of unscaled time. A pointer down closes it when it is dismissible,
 * past the admin minimum time and not animating. Closing tweens it back to the start position and
 * then destroys it. OnDestroy resumes time if Init paused it and dispatches MESSAGE_PANEL_CLOSE
 * with the id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MessagePanelView : MonoBehaviour {
	public const string LAYOUT_TYPE_TOP = "LAYOUT_TYPE_TOP";
	public const string LAYOUT_TYPE_BOTTOM = "LAYOUT_TYPE_BOTTOM";
	public const string LAYOUT_TYPE_MIDDLE = "LAYOUT_TYPE_MIDDLE";
	public const string LAYOUT_TYPE_TOP_MIDDLE = "LAYOUT_TYPE_TOP_MIDDLE";
	public const string LAYOUT_TYPE_BOTTOM_MIDDLE = "LAYOUT_TYPE_BOTTOM_MIDDLE";
	public RectTransform rectTransform;
	public Image icon;
	public Text textMessage;

	protected bool isAnimating;
	const float BUBBLE_OFFSET = 35;
	const float ANIMATION_DURATION = 0.5f; 
    private float duration;
	private bool dismissible;
	private bool pause;
    private Vector2 initialPosition;
    private float initTime;
    private bool closing;

    private void Awake() {
        // Parks the panel one panel height up until Init places it.
        rectTransform.anchoredPosition = new Vector2(0f, rectTransform.sizeDelta.y);
    }

    protected string id;
	/// <summary>
	/// A duration of 0 or less never auto-closes, since Update checks duration &gt; 0.
	/// </summary>
	public void Init(string id, string messageText, float duration = 0, string layoutType = "", string assetId = "", bool dismissible = true, bool animated = true, bool pause = false) {


		if (!string.IsNullOrEmpty (messageText)) {
            textMessage.text = messageText;
		}

        this.id = id;
        this.duration = duration;
		this.dismissible = dismissible;
		this.pause = pause;

		// An empty layout becomes TOP. Any unrecognised non-empty value, including
		// LAYOUT_TYPE_BOTTOM, falls to the default bottom branch.
		if (string.IsNullOrEmpty (layoutType)) {
			layoutType = LAYOUT_TYPE_TOP;
		}

		// Load icon asset?
		if (assetId != null && assetId != string.Empty) {
			Sprite asset = TokenAssetManager.LoadAsset<Sprite>(assetId);
			if(asset != null){
				icon.sprite = asset;
				// Sizes the icon to the pixel size of the sprite's whole texture.
				icon.GetComponent<RectTransform>().sizeDelta = new Vector2(icon.sprite.texture.width, icon.sprite.texture.height);
			}
		}

		// Canvas height for a 640-unit-wide canvas; for example a 1080x1920 screen gives
		// 640/1080*1920 ≈ 1137.8.
		float canvasHeight = 640.0f/ViewUtils.ScreenWidth * ViewUtils.ScreenHeight;           

        Vector2 finalPosition;

		switch (layoutType) {
			case LAYOUT_TYPE_TOP :
				initialPosition = new Vector2(0, rectTransform.sizeDelta.y + BUBBLE_OFFSET + 15);
				finalPosition = new Vector2(0f, 0f);
				break;


			case LAYOUT_TYPE_MIDDLE :
				initialPosition = new Vector2(0, rectTransform.sizeDelta.y + BUBBLE_OFFSET);
				// With canvasHeight 1137.8 and a 100-high panel, the end y is -(568.9 - 100) =
				// -468.9.
				finalPosition = new Vector2(0f, -((canvasHeight * 0.5f) - rectTransform.sizeDelta.y));
				break;

			case LAYOUT_TYPE_TOP_MIDDLE :
				initialPosition = new Vector2(0, rectTransform.sizeDelta.y + BUBBLE_OFFSET);
				finalPosition = new Vector2(0f, -((canvasHeight * 0.25f) - rectTransform.sizeDelta.y));
				break;

			case LAYOUT_TYPE_BOTTOM_MIDDLE :
				initialPosition = new Vector2(0, -canvasHeight);
				finalPosition = new Vector2(0f, -((canvasHeight * 0.75f) - rectTransform.sizeDelta.y));
				break;

			default:
				initialPosition = new Vector2(0, -canvasHeight);
				// Bottom layout ends 15 units above the canvas bottom: -(1137.8 - 100 - 15) =
				// -1022.8 for the same sizes.
				finalPosition = new Vector2(0f, -(canvasHeight - rectTransform.sizeDelta.y - 15));
				break;
		}

		if (animated) {
			rectTransform.anchoredPosition = initialPosition;
			isAnimating = true;
			
    		// Time-scale-independent updates keep the tween running while TryPause has time
    		// paused.
    		GoTween showTween = Go.to(rectTransform, 
                ANIMATION_DURATION, 
                new GoTweenConfig()
                    .vector2Prop("anchoredPosition", finalPosition)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
			);
            showTween.setOnCompleteHandler(OnShowComplete);
			showTween.easeType = GoEaseType.BackOut;

		} else {
			isAnimating = false;
			rectTransform.anchoredPosition = finalPosition;		
		}

		TryPause();
        // Auto-close and the dismissal delay are both measured from here in unscaled time.
        initTime = Time.unscaledTime;
    }

	private void TryPause() {
		if(pause) App.Instance.PauseTime();
	}
	
	private void TryResume() {
		if(pause) App.Instance.ResumeTime();
	}

    private void OnShowComplete(AbstractGoTween tween) {
        // If a close began during the show tween, isAnimating stays true, and OnPointerDown
        // remains blocked.
        if (!this.closing) {
        	isAnimating = false;
		}
    }

	public void Hide() {	
		InternalClose();
	}
	
	void Update () {
		float elapsedTime = Time.unscaledTime - initTime;

		if (duration > 0 && !closing && elapsedTime > duration) {
			InternalClose();
		}
	}

	private void InternalClose() {
        // The guard means repeated Hide calls or Update frames start only one close tween.
        if (!closing) {
            closing = true;
    		GoTween closeTween = Go.to(rectTransform, 
                ANIMATION_DURATION, 
                new GoTweenConfig()
                    .vector2Prop("anchoredPosition", this.initialPosition)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
			);
            closeTween.easeType = GoEaseType.BackOut;
            closeTween.setOnCompleteHandler(OnClose);
        }
	}

    private void OnClose(AbstractGoTween tween) {
        Object.Destroy(this.gameObject);
    }

    private void OnDestroy() {
		// Resumes only when Init paused, pairing with TryPause.
		TryResume();

        EventManager.DispatchEvent(this, "AppViewEvent.MESSAGE_PANEL_CLOSE", new Dictionary<string, object>() { { "id", id } });
    }

    public virtual void OnPointerDown() {
        // All four must hold: minimum time elapsed, dismissible, not already closing, and not
        // still sliding in.
        if (Time.unscaledTime - initTime > AppModel.Instance.AdminModel.minTimeForMessageDismissal && dismissible && !closing && ! isAnimating)
            Hide();
    }
}
