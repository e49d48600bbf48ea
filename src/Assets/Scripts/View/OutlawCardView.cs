/*
 * Draws one outlaw card as stacked portrait, background and foreground images, with level text,
 * in-use and captured badges, an info button and a "new" indicator, and turns pointer input into
 * tap and hold events. OnPointerDown records the press time, Update fires the hold event once a
 * force touch is seen or HOLD_DOWN_TIME has passed, and that hold sets a flag so the click that
 * follows sends no tap. A click without a hold sends the mission tap event with the associated
 * mission as sender, or tapEvent with this card as sender. Disable only stops input handling;
 * ShowDisabled only greys the visuals.
 */
using System;
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OutlawCardView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Used both as the size the portrait sprite is requested at and as the portrait
    /// RectTransform's sizeDelta, so the sprite and its rect match.
    /// </summary>
    public static readonly Vector2 OUTLAW_TEXTURE_SIZE = new Vector2(81, 90);

    /// <summary>
    /// Seconds a press must last, when force touch is off, before Update dispatches the hold event.
    /// </summary>
    private const float HOLD_DOWN_TIME = 0.5f;
    private const float DOWN_THRESHOLD_DISTANCE = 15f;

    /// <summary>
    /// Tint ShowDisabled applies to the background and portrait; ShowEnabled sets them back to
    /// white.
    /// </summary>
    private static readonly Color DISABLED_COLOR = Color.gray;

    public Image background;
    public Image outlaw;
    public Image foreground;
    public Image inUseIcon;
    public Image leaderInUseIcon;
    public Image warOutlawCaught;
    public Text textExtra0;
    public Text textExtra1;

    public Button infoButton;
    public RoosterView newOutlawIndicator;

    public AnimationSetting infoButtonAnimationInSetting;
    public AnimationSetting infoButtonAnimationOutSetting;

    /// <summary>
    /// NonSerialized keeps Unity from storing an Inspector value here, so the initializer applies
    /// unless code overwrites it, as the evolution tree item does.
    /// </summary>
    [NonSerialized]
    public string holdEvent = "AppViewEvent.OUTLAW_CARD_HOLD";
    [NonSerialized]
    public string tapEvent = "AppViewEvent.OUTLAW_CARD_TAP";
    /// <summary>
    /// Records which side is showing; Flip compares it with the requested side and animates only on
    /// a change.
    /// </summary>
    [NonSerialized]
    public bool isFlippedToBackSide;

    public GameObject       flipSide;
    public RectTransform    rectTransform;

    /// <summary>
    /// Opaque payload that event listeners can read back from the sender card.
    /// </summary>
    public object CustomData { get; private set; }
    public bool IsShowEnabled { get { return _isShowEnabled; } }

    /// <summary>
    /// True only between a press and its release, click or dispatched hold; Update polls it for
    /// hold detection.
    /// </summary>
    private bool isDown = false;
    /// <summary>
    /// Set when a hold fires so the click raised by the same press skips the tap event.
    /// </summary>
    private bool hold = false;
    private float pointerDownTime = 0;
    /// <summary>
    /// Gates only the pointer callbacks; the visual state is handled separately by ShowDisabled and
    /// ShowEnabled.
    /// </summary>
    private bool _enabled = true;
    private int level = 0;
    /// <summary>
    /// When set, a tap is dispatched with this object as sender under the mission tap event instead
    /// of tapEvent.
    /// </summary>
    private object _mission;
    private bool _isShowEnabled = true;

    /// <summary>
    /// Loads the portrait with its zoom and registration values at OUTLAW_TEXTURE_SIZE, and loads
    /// the two frame sprites by asset id.
    /// </summary>
    public void Init(
        string outlawAssetId, 
        string backgroundAssetId,
        string foregroundAssetId, 
        float portraitZoom, 
        int[] portraitReg)
    {
        outlaw.sprite = TokenAssetManager.LoadOutlawSprite(outlawAssetId, 1f, portraitZoom, portraitReg, OUTLAW_TEXTURE_SIZE);
        outlaw.GetComponent<RectTransform>().sizeDelta = OUTLAW_TEXTURE_SIZE;
        background.sprite = TokenAssetManager.LoadAsset<Sprite>(backgroundAssetId, false);
        foreground.sprite = TokenAssetManager.LoadAsset<Sprite>(foregroundAssetId, false);
    }

    /// <summary>
    /// Same layout as the id-based Init, for sprites the caller has already loaded.
    /// </summary>
    public void Init(
        Sprite outlawSprite,
        Sprite backgroundSprite,
        Sprite foregroundSprite)
    {
        outlaw.sprite = outlawSprite;
        outlaw.GetComponent<RectTransform>().sizeDelta = OUTLAW_TEXTURE_SIZE;
        background.sprite = backgroundSprite;
        foreground.sprite = foregroundSprite;
    }

    /// <summary>
    /// Stores the level so IncreaseTextLevel can count up from it, and shows textExtra0, replacing
    /// any text SetTextExtra0 put there.
    /// </summary>
    public void SetTextLevel(int level)
    {
        this.level = level;
        textExtra0.text = LocalisationManager.Format("outlaw_card_level", level);
        textExtra0.gameObject.SetActive(true);
    }

    public void IncreaseTextLevel()
    {
        level ++;
        SetTextLevel(level);

        // Scales to 1.1 over 0.15 s, then ping-pongs back over another 0.15 s, a short pulse that
        // ends at the starting scale.
        Go.to(
            textExtra0.transform, 
            0.15f, 
            new GoTweenConfig()
            .vector3Prop("localScale",  new Vector3(1.1f, 1.1f, 1f))
            .setIterations(2, GoLoopType.PingPong));
    }

    /// <summary>
    /// Animates only when the side changes; asking for the side already shown returns at once.
    /// Example: front showing and Flip(false) hides the front layers and shows flipSide at the
    /// midpoint.
    /// </summary>
    public void Flip(bool toFrontSide)
    {
        Action<AbstractGoTween> onHalfComplete;

        if (!isFlippedToBackSide && !toFrontSide)
        {
            onHalfComplete = (AbstractGoTween t) =>
            {
                this.outlaw.gameObject.SetActive(false);
                this.background.gameObject.SetActive(false);
                this.foreground.gameObject.SetActive(false);
                this.textExtra0.gameObject.SetActive(false);
                this.flipSide.gameObject.SetActive(true);
            };
        }
        else if (isFlippedToBackSide && toFrontSide)
        {
            onHalfComplete = (AbstractGoTween t) =>
            {
                this.outlaw.gameObject.SetActive(true);
                this.background.gameObject.SetActive(true);
                this.foreground.gameObject.SetActive(true);
                this.textExtra0.gameObject.SetActive(true);
                this.flipSide.gameObject.SetActive(false);
            };
        }
        else
        {
            return;
        }

        // Set before the animation runs, so a second call for the same side during the flip
        // returns early instead of queuing another flip.
        isFlippedToBackSide = !toFrontSide;

        Vector3 cachedScale = this.transform.localScale;

        // Squashes x to zero over 0.08 s; the layer swap runs on completion, when the card is
        // edge-on and the swap can't be seen.
        GoTween tweenHalf = this.transform.scaleTo(0.08f, new Vector3(0, cachedScale.y, cachedScale.z));
        tweenHalf.easeType = GoEaseType.SineOut;
        tweenHalf.setOnCompleteHandler(onHalfComplete);


        GoTween tweenHalf2 = this.transform.scaleTo(0.08f, cachedScale);
        tweenHalf2.easeType = GoEaseType.SineIn;

        // Plays both halves in order, about 0.16 s in all, and the chain is destroyed when it
        // completes.
        GoTweenChain chain = new GoTweenChain();
        chain.setOnCompleteHandler(OnFlipComplete);
        chain.append(tweenHalf);
        chain.append(tweenHalf2);
        chain.play();
    }

    private void OnFlipComplete(AbstractGoTween obj)
    {
        obj.destroy();
    }

    public void SetTextExtra1(string extraText1)
    {
        this.textExtra1.text = extraText1;
    }

    public void SetTextExtra0(string extraText)
    {
        this.textExtra0.text = extraText;
    }

    public void HideInUseIcon()
    {
        this.leaderInUseIcon.gameObject.SetActive(false);
        this.inUseIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves exactly one of the two badges active: the leader badge for a squad leader, otherwise
    /// the plain one.
    /// </summary>
    public void ShowInUseIcon(bool isSquadLeader)
    {
        if (isSquadLeader)
        {
            this.leaderInUseIcon.gameObject.SetActive(true);
            this.inUseIcon.gameObject.SetActive(false);
        }
        else
        {
            this.leaderInUseIcon.gameObject.SetActive(false);
            this.inUseIcon.gameObject.SetActive(true);
        }
    }

    public void ShowCapturedIcon()
    {
        this.warOutlawCaught.gameObject.SetActive(true);
    }

    /// <summary>
    /// Visual only; taps and holds still fire unless Disable is also called.
    /// </summary>
    public void ShowDisabled()
    {
        _isShowEnabled = false;
        background.color = DISABLED_COLOR;
        outlaw.color = DISABLED_COLOR;
    }

    public void ShowEnabled()
    {
        _isShowEnabled = true;
        background.color = Color.white;
        outlaw.color = Color.white;
    }

    public void SetCustomData(object customData)
    {
        this.CustomData = customData;
    }

    public void SetAssociatedMission(object mission)
    {
        _mission = mission;
    }

    public void Disable()
    {
        _enabled = false;
    }

    public void Enable()
    {
        _enabled = true;
    }

    /// <summary>
    /// With force touch enabled, elapsed time is ignored and a hold fires only on a force touch;
    /// otherwise it fires once the press reaches HOLD_DOWN_TIME.
    /// </summary>
    void Update()
    {
        if (isDown == true)
        {
            if (ForceTouchManager.instance.Enabled)
            {
                if (ForceTouchManager.instance.HasForceTouch)
                {
                    DispatchHoldEvent();
                }
            }
            else
            {
                if (Time.time - pointerDownTime >= HOLD_DOWN_TIME)
                {
                    DispatchHoldEvent();
                }
            }
        }
    }

    private void DispatchHoldEvent()
    {
        // Clearing isDown makes the hold fire once per press; setting hold makes the later click
        // skip the tap.
        isDown = false;
        hold = true;

        EventManager.DispatchEvent(this, holdEvent, null);
        HideNewIcon();
    }

    /// <summary>
    /// Places the button on the requested side by flipping the sign of its anchored x, e.g. x = 40
    /// with onRightSide false becomes -40, then grows it from zero to full scale with the
    /// in-animation settings.
    /// </summary>
    public void ShowInfoIcon(bool onRightSide)
    {
        if (infoButton != null)
        {
            RectTransform infoButtonRectTransform = infoButton.GetComponent<RectTransform>();

            // Mirror position horizontally if necessary, based on need
            if (!onRightSide && infoButtonRectTransform.anchoredPosition.x > 0f
                || onRightSide && infoButtonRectTransform.anchoredPosition.x < 0f)
            {
                infoButtonRectTransform.SetAnchoredPosition(-infoButtonRectTransform.anchoredPosition.x);
            }

            infoButton.gameObject.SetActive(true);
            infoButtonRectTransform.localScale = Vector3.zero;

            var tween = infoButtonRectTransform.scaleTo(
                infoButtonAnimationInSetting.duration,
                Vector3.one);
            
            tween.easeType = infoButtonAnimationInSetting.easeType;
        }
    }

    /// <summary>
    /// Shrinks the button to zero, then deactivates it and destroys the tween once it finishes.
    /// </summary>
    public void HideInfoIcon()
    {
        if (infoButton != null)
        {
            RectTransform infoButtonRectTransform = infoButton.GetComponent<RectTransform>();

            var tween = infoButtonRectTransform.scaleTo(
                infoButtonAnimationOutSetting.duration,
                Vector3.zero);

            tween.easeType = infoButtonAnimationOutSetting.easeType;

            tween.setOnCompleteHandler((t) =>
            {
                infoButton.gameObject.SetActive(false);
                t.destroy();
            });
        }
    }

    public void ShowNewIcon()
    {
        if (newOutlawIndicator != null)
        {
            newOutlawIndicator.SetExclamation();
        }
    }

    public void HideNewIcon()
    {
        if (newOutlawIndicator != null)
        {
            newOutlawIndicator.Hide();
        }
    }

    #region input handling

    /// <summary>
    /// Clears hold at the start of each press so a hold from an earlier press can't swallow this
    /// tap.
    /// </summary>
    public void OnPointerDown (PointerEventData eventData)
    {
        if (_enabled)
        {
            isDown = true;
            hold = false;

            pointerDownTime = Time.time;
        }
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        if (_enabled)
        {
            isDown = false;
        }
    }

    /// <summary>
    /// Also clears isDown, so Update can't fire a hold after the click has been handled.
    /// </summary>
    public void OnPointerClick (PointerEventData eventData)
    {
        if (_enabled)
        {
            isDown = false;

            if (hold == false)
            {
                if (_mission != null)
                {
                    EventManager.DispatchEvent(_mission, "AreaViewEvent.MISSION_TAP", null);
                }
                else
                {
                    EventManager.DispatchEvent(this, tapEvent, null);
                }
                HideNewIcon();
            }
        }
    }

    /// <summary>
    /// Sends the same event as a long press, so listeners treat the info button and a hold alike;
    /// unlike a hold, it leaves the hold flag and the new indicator unchanged.
    /// </summary>
    public void OnInfoButtonClick()
    {
        EventManager.DispatchEvent(this, holdEvent, null);
    }

    #endregion
}
