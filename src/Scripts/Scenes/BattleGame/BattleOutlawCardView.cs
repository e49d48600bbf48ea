/*
 * Drives one outlaw's mini card in battle: portrait and element art, an animated attack counter,
 * bounce, lunge, highlight and victory motion, ability modifier icons and touch input. Init must
 * run first, since most other methods use the RectTransform, element and text baselines it caches.
 * On release the card sends a tap event, unless a force touch during that press already sent an
 * active-ability event. When created with an element icon, the card pops the icon while a grid
 * item of its own element is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleOutlawCardView : MonoBehaviour
{
    static readonly Vector2 OUTLAW_TEXTURE_SIZE = new Vector2(82f, 94f);
    static readonly Vector3 HIGHLIGHT_SCALE = new Vector3(1.25f, 1.25f, 1f);

    public CanvasGroup canvasGroup;
    public Image background;
    public Image outlaw;
    public Image foreground;
    public Image elementIcon;
    public Text textAttack;
    public Image abilityAttackUpIcon;
    public Image abilityAttackDownIcon;
    public Image abilityDefenseUpIcon;
    public Image abilityDefenseDownIcon;
    public Image abilityRecoveryUpIcon;
    public Image abilityRecoveryDownIcon;
    public GameObject activeAbilityReadyGlow;
    /// <summary>
    /// Show tweens this property by the name "CanvasGroupAlpha", so the property must keep that
    /// name.
    /// </summary>
    public float CanvasGroupAlpha { get { return canvasGroup.alpha; } set { canvasGroup.alpha = value; } }
    public AnimationSetting attackTextAnimationSetting;
    public ScaleAnimationSetting comboAttackTextAnimationSetting;
    public AnimationSetting attackInAnimationSetting;
    public AnimationSetting attackOutAnimationSetting;
    public Vector3 attackAnimationOffset;
    public float bounceAnimationVerticalOffset;
    public GoEaseType TextInEase;
    public GoEaseType TextOutEase;

    public int Index { get; private set; }

    float _currentAttack;
    /// <summary>
    /// Go tweens this property by the name "currentAttack", so renaming it breaks both counter
    /// animations.
    /// </summary>
    public float currentAttack { get { return _currentAttack; } set { _currentAttack = value; } }
   

    SMElement element;

    bool showElementIcon;
    RectTransform rectTransform;
    /// <summary>
    /// SetBounce or GetAttackTween sets these lazily and later animations reuse them, so the card
    /// returns to the captured spot rather than to wherever it currently is.
    /// </summary>
    Vector2? initialAnchoredPosition;
    Vector3? initialLocalPosition;
    Vector3 initialTextPosition;
    int initialOutlawAttackTextFontSize;

    GoTween hightlightTween;
    GameObject hightlightGO;
    GoTweenChain victoryTween;
    /// <summary>
    /// Press state for the force-touch check; hasForceTouched lets the ability event fire once per
    /// press and suppresses the tap on release.
    /// </summary>
    bool isDown = false;
    bool hasForceTouched = false;
    /// <summary>
    /// Gates pointer input, force touch and icon showing; OnItemUp ignores it, so an icon shown
    /// before Disable can still hide.
    /// </summary>
    bool _enabled = true;

    public void Init(int index, string outlawAssetId, SMElement element, float portraitZoom, int[] portraitReg, bool showElementIcon)
    {
        Index = index;
        this.element = element;
        this.showElementIcon = showElementIcon;

        rectTransform = GetComponent<RectTransform>();

        textAttack.color = new Color(element.colorR, element.colorG, element.colorB);
        initialOutlawAttackTextFontSize = textAttack.fontSize;

        string backgroundImage = element._minicardBackgroundImage.Id;
        string foregroundImage = element._minicardForegroundImage.Id;
        outlaw.sprite = TokenAssetManager.LoadOutlawSprite(outlawAssetId, 0.2f, portraitZoom, portraitReg, OUTLAW_TEXTURE_SIZE);
        outlaw.GetComponent<RectTransform>().sizeDelta = OUTLAW_TEXTURE_SIZE;
        background.sprite = TokenAssetManager.LoadAsset<Sprite>(backgroundImage);
        foreground.sprite = TokenAssetManager.LoadAsset<Sprite>(foregroundImage);
        elementIcon.sprite = TokenAssetManager.LoadAsset<Sprite>(element._gameBoardImage.Id);

        initialTextPosition = textAttack.gameObject.transform.localPosition;

        if (showElementIcon)
        {
            // Listeners are added only in this branch, and OnDestroy removes them under the same
            // flag.
            EventManager.AddListener("GridViewEvent.ITEM_DOWN", OnItemDown);
            EventManager.AddListener("GridViewEvent.ITEM_UP", OnItemUp);

            // A zero-duration fade makes the icon invisible before it is activated, so it appears
            // only through ShowElement.
            elementIcon.CrossFadeAlpha(0f, 0f, true);
            elementIcon.gameObject.SetActive(true);
        }
        else
        {
            GameObject.Destroy(elementIcon.gameObject);
        }
    }

    public AbstractGoTween SetTextAttack(int attack)
    {
        textAttack.gameObject.SetActive(true);
        textAttack.transform.localScale = Vector3.one;

        // Counts from whatever currentAttack holds up to the new value, so a second call continues
        // from the previous count until ClearTextAttack resets it to zero.
        GoTween defaultAnimation = Go.to(this, attackTextAnimationSetting.duration, new GoTweenConfig().floatProp("currentAttack", attack));
        defaultAnimation.easeType = attackTextAnimationSetting.easeType;
        defaultAnimation.setOnUpdateHandler(OnSetTextAttackTweenUpdate);
        defaultAnimation.setOnCompleteHandler(OnSetTextAttackTweenComplete);
        return defaultAnimation;
    }

    public GoTweenFlow SetComboTextAttack(int attack, int combo)
    {
        textAttack.gameObject.SetActive(true);

        // When both the count and the bobbing have finished, the outer flow's completion snaps the
        // text back to its saved position.
        GoTweenFlow tweenFlow = new GoTweenFlow(new GoTweenCollectionConfig().onComplete(ResetTextTransform));

        // The count lasts longer as the combo grows: with a duration of 0.2 s and combo 3 the
        // number counts for 0.6 s.
        GoTween defaultAnimation = Go.to(this, comboAttackTextAnimationSetting.duration * combo, new GoTweenConfig()
            .floatProp("currentAttack", attack)
            .setEaseType(comboAttackTextAnimationSetting.easeType)
            .onUpdate(OnSetTextAttackTweenUpdate)
            .onComplete(OnSetTextAttackTweenComplete));

        // Each iteration lifts the text 10 units in the first half-duration and drops it back in
        // the second, once per combo step, so combo 3 bobs three times alongside the count.
        GoTweenFlow comboAnimation = new GoTweenFlow(new GoTweenCollectionConfig().setIterations(combo));
        GoTween comboAnimStart = Go.to(textAttack.gameObject.transform, comboAttackTextAnimationSetting.duration * 0.5f, new GoTweenConfig()
            .localPosition(initialTextPosition + new Vector3(0f, 10f, 0f))
            .setEaseType(GoEaseType.BackInOut));
        GoTween comboAnimEnd = Go.to(textAttack.gameObject.transform, comboAttackTextAnimationSetting.duration * 0.5f, new GoTweenConfig()
            .localPosition(initialTextPosition)
            .setEaseType(GoEaseType.BackOut));
        comboAnimation.insert(0, comboAnimStart);
        comboAnimation.insert(comboAttackTextAnimationSetting.duration * 0.5f, comboAnimEnd);
        comboAnimation.play();

        tweenFlow.insert(0, defaultAnimation);
        tweenFlow.insert(0, comboAnimation);
        tweenFlow.play();
        return tweenFlow;
    }

    void ResetTextTransform(AbstractGoTween obj)
    {
        textAttack.gameObject.transform.localPosition = initialTextPosition;
    }

    public AbstractGoTween SetBounce()
    {
        if (initialAnchoredPosition == null)
        {
            initialLocalPosition = rectTransform.localPosition;
            initialAnchoredPosition = rectTransform.anchoredPosition;
        }
        // The target is the captured anchored position plus the vertical offset; PingPong with 2
        // iterations goes up and back, taking the attack-in duration in total.
        Vector2 bounceEndAnchoredPosition = initialAnchoredPosition.Value;
        bounceEndAnchoredPosition.y += bounceAnimationVerticalOffset;
        GoTween defaultAnimation = Go.to(rectTransform, attackInAnimationSetting.duration / 2f, new GoTweenConfig().vector2Prop("anchoredPosition", bounceEndAnchoredPosition).setIterations(2, GoLoopType.PingPong));
        return defaultAnimation;
    }

    void OnSetTextAttackTweenUpdate(AbstractGoTween tween)
    {
        // Rounds the tweened value up and formats it with group separators, e.g. 1234.2 becomes
        // 1235, shown as "1,235" in a culture that uses commas.
        textAttack.text = Mathf.CeilToInt(currentAttack).ToString("n0");
    }

    void OnSetTextAttackTweenComplete(AbstractGoTween tween)
    {
        if (initialAnchoredPosition != null)
        {
            GetComponent<RectTransform>().anchoredPosition = initialAnchoredPosition.Value;
        }

        textAttack.text = Mathf.CeilToInt(currentAttack).ToString("n0");
        tween.destroy();
    }

    public void ClearTextAttack()
    {
        textAttack.gameObject.SetActive(false);
        textAttack.text = string.Empty;
        textAttack.fontSize = initialOutlawAttackTextFontSize;
        currentAttack = 0f;
    }

    public GoTweenChain GetAttackTween(Vector3 targetPosition)
    {
        // Direction uses world positions with z dropped; after normalising, Scale multiplies it
        // per axis by attackAnimationOffset. For a target straight to the right and an offset of
        // (40, 30, 0), the lunge is (40, 0, 0). If card and target coincide, Normalize yields zero
        // and the card stays put.
        var offsetX = targetPosition.x - transform.position.x;
        var offsetY = targetPosition.y - transform.position.y;
        Vector3 offset = new Vector3(offsetX, offsetY, 0f);
        offset.Normalize();
        offset.Scale(attackAnimationOffset);

        // Both tweens use this baseline, so every attack lunges out from and returns to the same
        // spot.
        if (initialLocalPosition == null)
        {
            initialLocalPosition = rectTransform.localPosition;
        }

        GoTween attackInTween = rectTransform.localPositionTo(attackInAnimationSetting.duration, initialLocalPosition.Value + offset);
        attackInTween.easeType = attackInAnimationSetting.easeType;
        attackInTween.setOnInitHandler(OnAttackInit);
        GoTween attackOutTween = rectTransform.localPositionTo(attackOutAnimationSetting.duration, initialLocalPosition.Value);
        attackOutTween.easeType = attackOutAnimationSetting.easeType;

        GoTweenChain tweenChain = new GoTweenChain();
        tweenChain.append(attackInTween).append(attackOutTween);

        return tweenChain;
    }

    void OnAttackInit(AbstractGoTween tween)
    {
        ClearTextAttack();
    }

    public void UpdateAbilityAttributes(BattleOutlaw outlaw)
    {
        // Each modifier shows its up icon when positive and its down icon when negative; zero
        // hides both.
        abilityAttackUpIcon.gameObject.SetActive(outlaw._Outlaw.AttackModifier > 0);
        abilityAttackDownIcon.gameObject.SetActive(outlaw._Outlaw.AttackModifier < 0);
        abilityDefenseUpIcon.gameObject.SetActive(outlaw._Outlaw.DefenseModifier > 0);
        abilityDefenseDownIcon.gameObject.SetActive(outlaw._Outlaw.DefenseModifier < 0);
        abilityRecoveryUpIcon.gameObject.SetActive(outlaw._Outlaw.RecoveryModifier > 0);
        abilityRecoveryDownIcon.gameObject.SetActive(outlaw._Outlaw.RecoveryModifier < 0);
        activeAbilityReadyGlow.SetActive(outlaw.IsActiveAbilityCharged);
    }

    public void Disable()
    {
        _enabled = false;
    }

    public void Enable()
    {
        _enabled = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        // Alpha is zeroed before activation so the card fades in over 1 s rather than appearing at
        // full opacity.
        CanvasGroupAlpha = 0f;
        Go.to(this, 1f, new GoTweenConfig().floatProp("CanvasGroupAlpha", 1f));
        gameObject.SetActive(true);
    }

    public void StartHightlightAnimation()
    {
        // Stopping first keeps at most one scale tween and one effect instance per card.
        StopHightlightAnimation();

        // Scales to 1.25 and back indefinitely, 0.5 s each way, on unscaled time, so it keeps
        // pulsing when the time scale is reduced or zero.
        hightlightTween = Go.to(rectTransform, 0.5f, new GoTweenConfig().vector3Prop("localScale", HIGHLIGHT_SCALE).setIterations(-1, GoLoopType.PingPong).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        hightlightTween.easeType = GoEaseType.QuadOut;

        hightlightGO = GameObjectUtils.InstantiatePrefab("Battle/BattleCardHighlightEffect", "BattleCardHighlightEffect", transform);

        // The particles take the element colour, except for this element id, which keeps the
        // prefab's own colour.
        if (element.Id != "element_volt")
        {
            hightlightGO.GetComponent<ParticleSystem>().startColor = new Color(element.colorR, element.colorG, element.colorB);
        }
    }

    public void StopHightlightAnimation()
    {
        if (hightlightTween != null)
        {
            rectTransform.localScale = Vector3.one;
            hightlightTween.destroy();
            hightlightTween = null;
        }

        if (hightlightGO != null)
        {
            GameObject.Destroy(hightlightGO);
            hightlightGO = null;
        }
    }

    public void StartVictoryAnimation()
    {
        victoryTween = new GoTweenChain(new GoTweenCollectionConfig().setIterations(-1));

        // Both the jump target and the return point are read now, so the card bobs 50 units above
        // the position it held when the animation started.
        GoTween jumpInTween = Go.to(rectTransform, 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", rectTransform.anchoredPosition + new Vector2(0f, 50f)).setEaseType(GoEaseType.QuadOut));
        GoTween jumpOutTween = Go.to(rectTransform, 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", rectTransform.anchoredPosition).setEaseType(GoEaseType.QuadIn));

        victoryTween.appendDelay(UnityEngine.Random.value * 0.5f); // To make it look more asynchronous
        victoryTween.append(jumpInTween);
        victoryTween.append(jumpOutTween);
        victoryTween.autoRemoveOnComplete = true;
        victoryTween.play();
    }

    void ShowElement()
    {
        // Pops the icon from zero to half scale while fading it in, both over 0.1 s; HideElement
        // reverses this.
        elementIcon.transform.localScale = new Vector3(0, 0, 1);
        elementIcon.CrossFadeAlpha(1f, 0.1f, true);
        Go.to(elementIcon.transform, 0.1f, new GoTweenConfig().scale(new Vector3(0.5f, 0.5f, 1f)));
    }

    void HideElement()
    {
        elementIcon.CrossFadeAlpha(0f, 0.1f, true);
        Go.to(elementIcon.transform, 0.1f, new GoTweenConfig().scale(new Vector3(0f, 0f, 1f)));
    }

    void OnDestroy()
    {
        if (showElementIcon)
        {
            EventManager.RemoveListener("GridViewEvent.ITEM_DOWN", OnItemDown);
            EventManager.RemoveListener("GridViewEvent.ITEM_UP", OnItemUp);
        }

        StopHightlightAnimation();

        if (victoryTween != null)
        {
            victoryTween.destroy();
            victoryTween = null;
        }
    }

    void OnItemDown(object source, Dictionary<string, object> data)
    {
        GridItemView item = source as GridItemView;
        // The icon appears only for an element item that matches this card's element, and only
        // while dragging and the card are both enabled.
        if (GridView.IsDragEnabled && _enabled && (item.item is GridElementItem) && (item.item as GridElementItem).Element.Id == element.Id)
        {
            ShowElement();
        }
    }

    void OnItemUp(object source, Dictionary<string, object> data)
    {
        GridItemView item = source as GridItemView;
        if ((item.item is GridElementItem) && (item.item as GridElementItem).Element.Id == element.Id)
        {
            HideElement();
        }
    }

    private void Update()
    {
        // Polled each frame while the card is held; once the force-touch manager reports a force
        // touch, the active-ability event fires a single time for this press.
        if (GridView.IsDragEnabled && _enabled && isDown)
        {
            if (!hasForceTouched && ForceTouchManager.instance.Enabled && ForceTouchManager.instance.HasForceTouch)
            {
                hasForceTouched = true;

                EventManager.DispatchEvent(this, "BattleViewEvent.RUN_ACTIVE_ABILITY");
            }
        }
    }

    public void OnPointerDown()
    {
        if (_enabled)
        {
            isDown = true;
        }
    }

    public void OnPointerUp()
    {
        if (_enabled)
        {
            // A release sends a tap only if no force touch fired during this press; both flags are
            // then reset for the next press.
            if (!hasForceTouched)
            {
                EventManager.DispatchEvent(this, "BattleViewEvent.OUTLAW_TAP");
            }

            isDown = false;
            hasForceTouched = false;
        }
    }
}
