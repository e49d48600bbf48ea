/*
 * Drives the on-screen battle presentation. It builds the background from environment data, spawns
 * outlaw card views and enemy views into containers keyed by index, and animates HP, healed
 * totals, resource counters, attacks and damage numbers with GoKit tweens. Init must run first,
 * because it stores the environment and creates the shared static damage-text pool and the looping
 * heart-beat chain. Several methods return their tweens so callers can chain or wait on them, and
 * completion handlers return pooled objects and clear the sound flags. Reset ends an enemy wave by
 * flying coffins to the counter and destroying the enemy views, and OnDestroy releases the pool
 * and the heart chain.
 */
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Opencoding.Console;

public class BattleView : MonoBehaviour
{
	    public GameObject background;
    public RectTransform machineRectTransform;
	    public Transform barTransform;
	    public RectTransform hPFill;
	    public RectTransform heartIcon;
	    public GameObject timerGO;
	    public Text textTime;
	    public Transform outlawCardContainer;
	    public Transform enemyOutlawContainer;

    /// <summary>
    /// Card and enemy views keyed by the index passed to their Add methods. Adding the same index
    /// again replaces the dictionary entry but leaves the earlier GameObject in the scene.
    /// </summary>
    private Dictionary<int, BattleOutlawCardView> outlawCardViews = new Dictionary<int, BattleOutlawCardView>();
    private Dictionary<int, BattleEnemyOutlawView> enemyOutlawViews = new Dictionary<int, BattleEnemyOutlawView>();
    /// <summary>
    /// Holds each attack particle object created by AddAttack and AddMultipleAttack.
    /// </summary>
    private Stack<GameObject> attackObjects = new Stack<GameObject>();

	/// <summary>
	/// True while any enemy view reports that it is animating. With no enemy views, for example
	/// right after Reset clears them, it is false.
	/// </summary>
	public bool IsAnimating
	{
		get
		{
            foreach (BattleEnemyOutlawView view in enemyOutlawViews.Values)
            {
                if (view.isAnimating)
                {
                    return true;
                }
            }
            return false;
        }
    }

	    private const float INFO_ANIMATION_DURATION = 1.0f;
    private const float HP_ANIMATION_DURATION = 0.5f;
    private const float SET_TEXT_HEALED_HP_ANIMATION_DURATION = 0.35f;
    private const float DAMAGE_ANIMATION_DURATION = 1.0f;

	    public Transform attackContainer;
	    public UnityEngine.UI.Button menuButton;
	    public GameObject healedHPPanel;
	    public RectTransform healedHPPanelRectTransform;
	    public Text textHealedHP;
	    public ParticleSystem healthParticles;
	    public RectTransform oilIconRectTransform;
	    public Text textOil;
	    public RectTransform cobaltIconRectTransform;
	    public Text textCobalt;
	    public RectTransform coffinIconRectTransform;
	    public Text textCoffin;
	    public BattleAudioPlayer battleAudioPlayer;

    private BattleDragPointerView dragPointerView;
    /// <summary>
    /// fullHP is the denominator for the health percentage and the damage-text scale, and it is set
    /// only by SetInitialHP. lastHP is the previous value SetHP compares against to find the
    /// damage.
    /// </summary>
    private int fullHP;
    private int lastHP;
    /// <summary>
    /// Looping heart-beat chain built by InitHeartAnim. It is played when health becomes low and
    /// paused when health recovers.
    /// </summary>
    private GoTweenChain heartBeatAnim;
    private GoTween heartIconExpand;
    private GoTween heartIconRecede;
    private GoTween heartIconExpand2;
    private GoTween heartIconRecede2;

	    public AnimatingTextValue textHP;
    public Camera underCamera;
	    public BattleComboCounterView battleComboCounterView;

    /// <summary>
    /// The heart beat starts below 30% of fullHP. For example, fullHP 1000 and hP 299 gives 0.299,
    /// which counts as low.
    /// </summary>
    private const float LOW_HEALTH_WARNING_PERCENT = 0.3f;

    private float DEFAULT_HEART_ICON_SCALE = 1.1875f;
    private float ENLARGED_HEART_ICON_SCALE = 1.8f;
    private float HEART_BEAT_TIME = 0.15f;

    /// <summary>
    /// Records whether the previous SetHP was under the threshold, so the low-health and
    /// good-health events fire once per transition rather than on every update.
    /// </summary>
    private bool lastTurnHadLowHealth = false;
    public AnimationSetting energyGatherAnimationSetting;
	    public AnimationSetting attackAnimationSetting;
	    public AnimationSetting multipleAttackAnimationSetting;

    /// <summary>
    /// Guard flags so only one start sound plays while simple or multiple attacks overlap. The
    /// completion handlers clear them.
    /// </summary>
    bool isPlayingSimpleAttackSound;
    bool isPlayingMultipleAttackSound;

	    public Vector3 energyGatherCurveOffset;
	    public Vector3 attackParticleFactor;
	    public CanvasGroup hitCanvasGroup;

    /// <summary>
    /// Shake magnitude used by GetDamageTween on the machine transform.
    /// </summary>
    private static readonly Vector3 DAMAGE_ANIMATION_MAGNITUDE = new Vector3(5.0f, 5.0f, 1.0f);

	    /// <summary>
	    /// Running coffin total. Each coffin flight that completes in Reset increments it, and
	    /// SetTextCoffin overwrites it.
	    /// </summary>
	    private int coffinCount;
	    /// <summary>
	    /// Resting scale of the coffin icon. SetTextCoffin pulses the icon only when it is at
	    /// exactly this scale.
	    /// </summary>
	    private static readonly Vector3 COFFIN_ICON_SCALE = new Vector3(0.8f, 0.8f, 1f);
	    private SMEnvironment environment;

    static public Vector2 VerticalCameraOffset
    {
        get;
        set;
    }

    /// <summary>
    /// Static, so every BattleView instance shares it. Each Init replaces it, and OnDestroy clears
    /// it and sets it to null.
    /// </summary>
    static public ObjectPool<GameObject> DamageTextPool
    {
        get;
        private set;
    }

    public void Init(SMEnvironment environment)
    {
        this.environment = environment;

        // Clears any pool left by a previous instance before replacing it, so that pool's text
        // objects are released first.
        if (DamageTextPool != null)
        {
            DamageTextPool.Clear();
        }

        DamageTextPool = new ObjectPool<GameObject>(new GameObjectFactory("Prefabs/Battle/BattleEnemyOutlawText"));

        InitBackground();

        InitHeartAnim();
    }

    /// <summary>
    /// Loads the environment's background sprite by asset id and sizes the RectTransform to the
    /// sprite's pixel rect. Entries 2 and 3 of backgroundCoords are then used as the x and y scale,
    /// while entries 0 and 1 are offsets consumed by SetBackgroundPosition.
    /// </summary>
    private void InitBackground()
    {
        var image = background.GetComponent<UnityEngine.UI.Image>();
        image.sprite = TokenAssetManager.LoadAsset<Sprite>(environment._backgroundImage.Id);
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);


        float[] values = environment.backgroundCoords;
        image.transform.localScale = new Vector3(values[2], values[3], 1);
    }

    /// <summary>
    /// Converts the screen point into this view's local space through underCamera and sets the
    /// background's y to that local y plus backgroundCoords[1]. The x value is added to the current
    /// x rather than assigned, so each call shifts it again; with an offset of 20, two calls move x
    /// by 40.
    /// </summary>
    public void SetBackgroundPosition(Vector3 screenPos)
    {
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), new Vector2(screenPos.x, screenPos.y), underCamera, out localPos);

        float[] values = environment.backgroundCoords;
        RectTransform backgroundRect = background.GetComponent<RectTransform>();
        Vector2 backgroundPos = backgroundRect.anchoredPosition;
        backgroundPos.x += values[0];
        backgroundPos.y = localPos.y + values[1];

        backgroundRect.anchoredPosition = backgroundPos;
    }

    /// <summary>
    /// Builds one cycle of four 0.15 s steps (expand to 1.8, recede to 1.3, expand to 1.8, recede
    /// to the default 1.1875) followed by a 0.5 s pause, so a cycle lasts 1.1 s. An iteration count
    /// of -1 repeats the cycle indefinitely. PlayHeartIconAnim starts it.
    /// </summary>
    private void InitHeartAnim()
    {
        var heartAnimConfig = new GoTweenCollectionConfig();
        heartAnimConfig.setIterations(-1);
        heartBeatAnim = new GoTweenChain(heartAnimConfig);

        heartIconExpand = heartIcon.scaleTo(HEART_BEAT_TIME, new Vector3(ENLARGED_HEART_ICON_SCALE, ENLARGED_HEART_ICON_SCALE));
        heartIconRecede = heartIcon.scaleTo(HEART_BEAT_TIME, new Vector3(1.3f, 1.3f));
        heartIconExpand2 = heartIcon.scaleTo(HEART_BEAT_TIME, new Vector3(ENLARGED_HEART_ICON_SCALE, ENLARGED_HEART_ICON_SCALE));
        heartIconRecede2 = heartIcon.scaleTo(HEART_BEAT_TIME, new Vector3(DEFAULT_HEART_ICON_SCALE, DEFAULT_HEART_ICON_SCALE));

        heartBeatAnim.append(heartIconExpand);
        heartBeatAnim.append(heartIconRecede);
        heartBeatAnim.append(heartIconExpand2);
        heartBeatAnim.append(heartIconRecede2);
        heartBeatAnim.appendDelay(0.5f);

        lastTurnHadLowHealth = false;
    }

	    public float enemyAttackStartTimeOffset = 0.1f;
    /// <summary>
    /// Each enemy view holding a coffin sends that coffin to the coffin counter: it is shrunk to
    /// 0.2, rotated half a turn and moved over 0.5 s. Coffins start 0.2 s apart from 0.1 s, so the
    /// third starts at 0.5 s. Every enemy view is then hidden and destroyed and the dictionary is
    /// cleared, whether or not it had a coffin.
    /// </summary>
    public void Reset(bool showTimer)
    {
        if(!showTimer)
            DestroyTimer();

        GoTweenFlow coffinTweenFlow = new GoTweenFlow();
        coffinTweenFlow.autoRemoveOnComplete = true;
        float insertTime = 0.1f;
        foreach (BattleEnemyOutlawView outlawView in enemyOutlawViews.Values)
        {
            if (outlawView.HasCoffin)
            {
                Image coffin = outlawView.coffin;

                coffin.GetComponent<BattleCoffinView>().StopAnimation();
                // SetParent with worldPositionStays false would move the coffin, so its world
                // position is saved first and restored afterwards to keep it where it was on
                // screen.
                Vector3 currPos = coffin.rectTransform.position;
                coffin.rectTransform.SetParent(gameObject.transform, false);
                coffin.rectTransform.position = currPos;

                GoTween positionTween = coffin.rectTransform.positionTo(0.5f, coffinIconRectTransform.position);
                positionTween.customData = coffin.gameObject;
                positionTween.easeType = GoEaseType.QuintOut;
                // The begin handler plays the travel sound. The complete handler increments the
                // counter and destroys the coffin object stored in customData.
                positionTween.setOnBeginHandler(OnCoffinAnimateBegin);
                positionTween.setOnCompleteHandler(OnCoffinAnimateComplete);

                GoTween scaleTween = coffin.rectTransform.scaleTo(0.5f, 0.2f);
                scaleTween.easeType = GoEaseType.QuadOut;
                GoTween rotationTween = coffin.rectTransform.localRotationTo(0.5f, new Vector3(0f, 0f, -180f));

                coffinTweenFlow.insert(insertTime, scaleTween);
                coffinTweenFlow.insert(insertTime, positionTween);
                coffinTweenFlow.insert(insertTime, rotationTween);

                insertTime += 0.2f;
            }

            outlawView.HideAndDestroy();
        }
        enemyOutlawViews.Clear();

        // When no coffins were inserted, the flow's duration stays zero, so the flow is destroyed
        // instead of played.
        if (coffinTweenFlow.duration == 0f)
        {
            coffinTweenFlow.destroy();
        }
        else
        {
            coffinTweenFlow.play();
        }
    }

    private void OnCoffinAnimateBegin(AbstractGoTween tween)
    {
        AudioManager.Instance.PlayEffect("sfx_coffin_travel", false);
    }

    /// <summary>
    /// Each arriving coffin adds one to the count and pulses the icon through SetTextCoffin.
    /// </summary>
    private void OnCoffinAnimateComplete(AbstractGoTween tween)
    {
        coffinCount++;
        SetTextCoffin(coffinCount);

        GameObject.Destroy(tween.customData as GameObject);
    }

    public void DestroyTimer()
    {
        GameObject.Destroy(timerGO);
    }

    public void DisplayTextInfo(string text0, string text1)
    {
        var textInfoGO = GameObjectUtils.InstantiatePrefab("Battle/BattleTextInfo", "BattleTextInfo", transform);
        var textInfoView = textInfoGO.GetComponent<BattleTextInfoView>();
        textInfoView.Init(text0, text1);
    }

    /// <summary>
    /// Formats a number of seconds as m:ss. For example, 125 gives minute 2 and second 5, which
    /// shows "2:05". Minutes are not padded, so 600 shows "10:00".
    /// </summary>
    public void SetTextTime(int pendingTime)
    {
        int minute = pendingTime / 60;
        int second = pendingTime % 60;
        string minuteString = minute.ToString();
        string secondString = second > 9 ? second.ToString() : string.Format("0{0}", second.ToString());
        textTime.text = string.Format("{0}:{1}", minuteString, secondString);
    }

    /// <summary>
    /// Sets the baseline. Call this before SetHP, since SetHP compares against lastHP and the
    /// low-health check divides by fullHP.
    /// </summary>
    public void SetInitialHP(int hP)
    {
        textHP.SetValue(hP);
        fullHP = hP;
        lastHP = hP;
    }

    /// <summary>
    /// Animates the number and the fill bar over 0.5 s. fill becomes the bar's x scale and comes
    /// from the caller rather than from hP. A drop spawns a damage number for the difference; for
    /// example, 800 to 650 shows "-150". A rise spawns nothing.
    /// </summary>
    public void SetHP(int hP, float fill)
    {
        textHP.AnimateTo(hP, HP_ANIMATION_DURATION);
        hPFill.scaleTo(HP_ANIMATION_DURATION, new Vector3(fill, 1f, 1f));

        CheckForLowHealth(hP);

        if (hP < lastHP)
        {
            int damage = lastHP - hP;
            AddDamageText(damage);
        }
        lastHP = hP;
    }

    void AddDamageText(int damage)
    {
        GameObject textGO = DamageTextPool.Get();
        // A pooled object that has been destroyed compares equal to null under Unity's object
        // equality, so it is skipped.
        if (textGO.gameObject.Equals(null))
        {
            return;
        }

        RectTransform rectTransform = textGO.GetComponent<RectTransform>();
        textGO.SetActive(true);

        textGO.transform.SetParent(machineRectTransform);
        rectTransform.anchoredPosition = new Vector2(0f, 230f);
        // Size grows with the share of full HP lost, starting from 0.7. For example, 150 damage
        // out of 1000 gives 0.7 + 0.15 × 0.75 = 0.8125.
        float scale = 0.7f + ((float)damage / (float)fullHP * 0.75f);
        textGO.transform.localScale = new Vector3(scale, scale, 1f);

        GoTweenFlow tweenFlow = new GoTweenFlow();
        tweenFlow.customData = textGO;
        tweenFlow.setOnCompleteHandler(OnDamateTextAnimationComplete);

        Text text = textGO.GetComponent<Text>();
        // Starts with alpha 0 so that routine0 can fade it in. Both tweens build their targets
        // from this colour, changing only alpha.
        text.color = new Color(0.925f, 0.48f, 0.98f, 0f);
        // The "n0" format adds group separators and drops decimals, so 1500 becomes "-1,500" in a
        // culture that groups with commas.
        text.text = "-" + damage.ToString("n0");
        GoTween routine0 = Go.to(text, 0.3f, new GoTweenConfig().colorProp("color", new Color(text.color.r, text.color.g, text.color.b, 1f)));
        routine0.easeType = GoEaseType.QuadIn;
        GoTween routine1 = Go.to(text, 0.7f, new GoTweenConfig().colorProp("color", new Color(text.color.r, text.color.g, text.color.b, 0f)));
        routine1.easeType = GoEaseType.QuadOut;
        // Drifts to a random x in [-50, 50] and downward by 30·scale² plus up to 15 more. The
        // duration 2/scale makes larger numbers move faster; at scale 0.8125 the move takes about
        // 2.46 s and drops about 19.8 plus the random part.
        GoTween routine2 = Go.to(rectTransform, 2f / scale, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(UnityEngine.Random.Range(-50f, 50f), rectTransform.anchoredPosition.y - (30f * scale * scale + UnityEngine.Random.value * 15f))));
        routine2.easeType = GoEaseType.QuintOut;

        // Fade-in and movement start together, and fade-out starts at 1.5 s and lasts 0.7 s. The
        // flow therefore completes when the longer of the movement and the fade-out ends.
        tweenFlow.insert(0.0f, routine0);
        tweenFlow.insert(0.0f, routine2);
        tweenFlow.insert(1.5f, routine1);
        tweenFlow.play();
    }

    /// <summary>
    /// Returns the text object to the pool unless it was destroyed in the meantime, then destroys
    /// the finished flow.
    /// </summary>
    void OnDamateTextAnimationComplete(AbstractGoTween tween)
    {
        if (tween.customData != null && !tween.customData.Equals(null))
        {
            DamageTextPool.Return(tween.customData as GameObject);
        }
        tween.destroy();
    }


    private void CheckForLowHealth(int hP)
    {
        if (GetHealthPercentage(hP) < LOW_HEALTH_WARNING_PERCENT)
        {
            //If it just became low health
            if (!lastTurnHadLowHealth)
            {
                //play animation
                PlayHeartIconAnim();
                EventManager.DispatchEvent(this, "BattleEvent.LOW_HEALTH", null);
            }

            lastTurnHadLowHealth = true;
        }
        else
        {
            //If it is was low health last turn
            if (lastTurnHadLowHealth)
            {
                //stop animation
                lastTurnHadLowHealth = false;
                heartBeatAnim.pause();
                // Pausing can leave the heart mid-beat, so its scale is snapped back to the
                // default.
                heartIcon.localScale = new Vector3(DEFAULT_HEART_ICON_SCALE, DEFAULT_HEART_ICON_SCALE);
                EventManager.DispatchEvent(this, "BattleEvent.GOOD_HEALTH", null);
            }
        }
    }

    /// <summary>
    /// If fullHP is zero, the float division yields infinity or NaN, and neither compares below the
    /// threshold.
    /// </summary>
    private float GetHealthPercentage(int hP)
    {
        return (float)hP / (float)fullHP;
    }

    private void PlayHeartIconAnim()
    {
        heartBeatAnim.play();
    }

	    /// <summary>
	    /// SetTextHealedHP tweens this through floatProp, which reads and writes it by name, so
	    /// renaming the property breaks the tween.
	    /// </summary>
	    public float currentHealedHP { get; set; }
    /// <summary>
    /// Bobs the panel up 10 units and back with two 0.175 s ping-pong iterations, and counts
    /// currentHealedHP from its present value up to healedHP over 0.35 s. The original position
    /// travels in customData so the completion handler can restore it. The count tween is returned
    /// for callers to wait on.
    /// </summary>
    public GoTween SetTextHealedHP(int healedHP)
    {
        healedHPPanel.SetActive(true);

        var originalPos = healedHPPanelRectTransform.anchoredPosition;
        var updatedPos = originalPos;
        updatedPos.y += 10f;
        Go.to(healedHPPanelRectTransform, 0.175f, new GoTweenConfig().vector2Prop("anchoredPosition", updatedPos).setIterations(2, GoLoopType.PingPong));

        GoTween resultTween = Go.to(this, SET_TEXT_HEALED_HP_ANIMATION_DURATION, new GoTweenConfig().floatProp("currentHealedHP", (float)healedHP));
        resultTween.setOnUpdateHandler(OnSetTextHealedHPTweenUpdate);
        resultTween.setOnCompleteHandler(OnSetTextHealedHPTweenComplete);
        resultTween.customData = originalPos;

        return resultTween;
    }

    private void OnSetTextHealedHPTweenUpdate(AbstractGoTween tween)
    {
        // Rounds up, so a partly counted 12.1 shows 13 and any value above zero never shows 0.
        this.textHealedHP.text = Mathf.CeilToInt(currentHealedHP).ToString();
    }

    private void OnSetTextHealedHPTweenComplete(AbstractGoTween tween)
    {
        healedHPPanelRectTransform.anchoredPosition = (Vector2)tween.customData;
        textHealedHP.text = Mathf.CeilToInt(currentHealedHP).ToString();
        tween.destroy();
    }

    /// <summary>
    /// Setting currentHealedHP back to 0 makes the next SetTextHealedHP count up from zero rather
    /// than from the last total.
    /// </summary>
    public void ClearTextHealedHP()
    {
        healedHPPanel.SetActive(false);
        textHealedHP.text = string.Empty;
        currentHealedHP = 0f;
    }

    public void SetTextOil(int oil)
    {
        // Pulses only when the icon is at its resting scale of 1. Calls made during a pulse just
        // update the text instead of restarting the pulse from an enlarged scale.
        if (oilIconRectTransform.localScale == Vector3.one)
        {
            // Restart tween
            Go.killAllTweensWithTarget(oilIconRectTransform);
            Go.to(oilIconRectTransform, 0.25f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.5f, 1.5f, 1f)).setIterations(2, GoLoopType.PingPong));
        }
        textOil.text = oil.ToString();
    }

    /// <summary>
    /// The body is empty, so cobalt values passed here change nothing on screen.
    /// </summary>
    public void SetTextCobalt(int cobalt)
    {
    }

    public void SetTextCoffin(int coffinCount)
    {
        if (coffinIconRectTransform.localScale == COFFIN_ICON_SCALE)
        {
            // Restart tween
            Go.killAllTweensWithTarget(coffinIconRectTransform);
            Go.to(coffinIconRectTransform, 0.25f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.5f, 1.5f, 1f)).setIterations(2, GoLoopType.PingPong));
        }
        textCoffin.text = coffinCount.ToString();
        this.coffinCount = coffinCount;
    }

    /// <summary>
    /// Instantiates a card under outlawCardContainer, named with its index, and registers it.
    /// GetOutlawCardView throws KeyNotFoundException for an index that was never added.
    /// </summary>
    public void AddOutlawCardView(int index, string outlawAssetId, SMElement element, float portraitZoom, int[] portraitReg, bool showElementIcon)
    {
        GameObject outlawCardGO = GameObjectUtils.InstantiatePrefab("Battle/BattleOutlawCard", string.Format("BattleOutlawCard_{0}", index), outlawCardContainer);
        BattleOutlawCardView outlawCardView = outlawCardGO.GetComponent<BattleOutlawCardView>();
        outlawCardView.Init(index, outlawAssetId, element, portraitZoom, portraitReg,showElementIcon);
        outlawCardViews[index] = outlawCardView;
    }

    public BattleOutlawCardView GetOutlawCardView(int index)
    {
        return outlawCardViews[index];
    }

    /// <summary>
    /// The placeholder card is not registered in outlawCardViews, so show, hide, highlight and
    /// victory calls never reach it.
    /// </summary>
    public void AddEmptyOutlawCardView()
    {
        GameObject emptyOutlawCardGO = GameObjectUtils.InstantiatePrefab("Shared/SharedEmptyOutlawCard", "SharedEmptyOutlawCard", outlawCardContainer);
    }

    public void ShowOutlawCardViews()
    {
        foreach (BattleOutlawCardView outlawView in outlawCardViews.Values)
        {
            outlawView.Show();
        }
    }

    public void HideOutlawCardViews()
    {
        foreach (BattleOutlawCardView outlawView in outlawCardViews.Values)
        {
            outlawView.Hide();
        }
    }

    public void StartCardViewHighlightByIndex(int index)
    {
        // Indices at or beyond the card count are ignored. This check lines up with the dictionary
        // keys when cards were added with consecutive indices from 0.
        if (outlawCardViews.Count > index)
            outlawCardViews[index].StartHightlightAnimation();
    }

    public void StopCardViewHighlightByIndex(int index)
    {
        if (outlawCardViews.Count > index)
            outlawCardViews[index].StopHightlightAnimation();
    }

    public void AddEnemyOutlawView(int index, string outlawAssetId, string hPFillImageId, string coffinAssetId, Color elementColor, int[] imageReg, float scaleFactor, string deadDissolveEffect, float deadDissolveEffectDuration, string deadExplosionEffect, bool isWarOutlaw, bool isTournamentOutlaw)
    {
        GameObject enemyOutlawGO = GameObjectUtils.InstantiatePrefab("Battle/BattleEnemyOutlaw", string.Format("BattleEnemyOutlaw{0}", index), enemyOutlawContainer);
        BattleEnemyOutlawView enemyOutlawView = enemyOutlawGO.GetComponent<BattleEnemyOutlawView>();
        enemyOutlawView.Init(index, outlawAssetId, hPFillImageId, coffinAssetId, elementColor, imageReg, scaleFactor, deadDissolveEffect, deadDissolveEffectDuration, deadExplosionEffect, isWarOutlaw, isTournamentOutlaw);
        enemyOutlawViews[index] = enemyOutlawView;
    }

    public BattleEnemyOutlawView GetEnemyOutlawView(int index)
    {
        return enemyOutlawViews[index];
    }

    /// <summary>
    /// Selects only the view whose Index equals index and deselects every other view. An index that
    /// matches no view deselects them all.
    /// </summary>
    public void UpdateSelectedEnemyOutlawView(int index)
    {
		foreach(BattleEnemyOutlawView enemyOlaw in enemyOutlawViews.Values)
        {
			enemyOlaw.SetSelected(enemyOlaw.Index == index);
		}
    }

    /// <summary>
    /// The source point is in background-camera world space, and projecting it to the screen and
    /// back through the main camera puts it in main-camera world space. The path is a three-point
    /// spline whose middle point uses the source's x and the target's y, shifted by
    /// energyGatherCurveOffset. The object stays inactive until the tween's init handler enables
    /// it.
    /// </summary>
    public GoTween AddEnergyGather(Vector3 fromPosition, Vector3 toPosition, SMElement element)
    {
        fromPosition.z = 0f;
        fromPosition = BattleSceneRoot.instance.backgroundCamera.WorldToScreenPoint(fromPosition);
        fromPosition = BattleSceneRoot.instance.mainCamera.ScreenToWorldPoint(fromPosition);

        toPosition.z = 0f;

        Vector3 midPosition = new Vector3(fromPosition.x, toPosition.y);
        midPosition += energyGatherCurveOffset;

        PooledParticleSystem energyGatherPooledParticleSystem = ParticleSystemPool.Instance.GetParticleSystem(string.Format("Battle/BattleEnergyGather{0}", GameObjectUtils.GetPrefabSuffixForElement(element)), attackContainer, ParticlePoolGroupType.Battle);

        GameObject energyGatherGO = energyGatherPooledParticleSystem.gameObject;
        energyGatherGO.SetActive(false);
        energyGatherGO.transform.position = fromPosition;
        GoSpline spline = new GoSpline(new List<Vector3>(){fromPosition, midPosition, toPosition});

        GoTween tween = Go.to(energyGatherGO.transform, energyGatherAnimationSetting.duration, new GoTweenConfig().positionPath(spline));
        // The lambda reads customData, which is assigned a few lines below. It runs only when the
        // tween initialises, by which time customData is already set.
        tween.setOnInitHandler((AbstractGoTween t) =>
        {
            var customData = tween.customData as Dictionary<string, object>;
            var sourceGameObject = customData["source"] as GameObject;
            sourceGameObject.SetActive(true);
        });
        tween.easeType = energyGatherAnimationSetting.easeType;
        tween.customData = new Dictionary<string, object>() {{ "source", energyGatherGO }};

        return tween;
    }

    /// <summary>
    /// Activates the object but stops emission, so it is ready for a later
    /// SetEnabledHealthParticleSystem(true).
    /// </summary>
    public void InitialiseHealthParticles()
    {
        this.healthParticles.gameObject.SetActive(true);
        SetEnabledHealthParticleSystem(false);
    }

    public void SetEnabledHealthParticleSystem(bool enabled)
    {
        if (enabled)
        {
            this.healthParticles.Play();
        }
        else
        {
            this.healthParticles.Stop();
        }
    }

    /// <summary>
    /// Uses the same three-point spline shape as energy gather, but the positions are used as
    /// given, and the middle point is offset in proportion to the from-to difference. For example,
    /// from (0,0) to (4,2) with a factor of (0.5,0.5) gives a middle point of (0,2) + (-2,-1) =
    /// (-2,1).
    /// </summary>
    public GoTween AddAttack(Vector3 fromPosition, Vector3 toPosition, SMElement element)
    {
        fromPosition.z = 0f;

        toPosition.z = 0f;

        Vector3 midPosition = new Vector3(fromPosition.x, toPosition.y);
        midPosition += new Vector3((fromPosition.x - toPosition.x) * attackParticleFactor.x, (fromPosition.y - toPosition.y) * attackParticleFactor.y);

        PooledParticleSystem attackPooledParticleSystem = ParticleSystemPool.Instance.GetParticleSystem(string.Format("Battle/BattleAttack{0}", GameObjectUtils.GetPrefabSuffixForElement(element)), attackContainer, ParticlePoolGroupType.Battle);
        GameObject attackGO = attackPooledParticleSystem.gameObject;

        attackGO.SetActive(false);
        attackGO.transform.position = fromPosition;
        GoSpline spline = new GoSpline(new List<Vector3>(){fromPosition, midPosition, toPosition});

        GoTween tween = Go.to(attackGO.transform, attackAnimationSetting.duration, new GoTweenConfig().positionPath(spline));
        tween.customData = attackGO;
        tween.easeType = attackAnimationSetting.easeType;
        tween.setOnInitHandler(OnSimpleAttackInit);
        tween.setOnCompleteHandler(OnSimpleAttackComplete);

        attackObjects.Push(attackGO);

        return tween;
    }

    /// <summary>
    /// Places the effect at the enemy container's height. It then tweens the effect's scale to its
    /// current scale, so the tween serves as a timer of multipleAttackAnimationSetting.duration
    /// whose completion stops the effect. The start sound plays once per overlapping group.
    /// </summary>
    public GoTween AddMultipleAttack(SMElement element)
    {
        PooledParticleSystem attackPooledParticleSystem = ParticleSystemPool.Instance.GetParticleSystem(string.Format("Battle/BattleMultipleAttack{0}", GameObjectUtils.GetPrefabSuffixForElement(element)), attackContainer, ParticlePoolGroupType.Battle);
        GameObject attackGO = attackPooledParticleSystem.gameObject;

        Vector3 position = attackGO.transform.position;
        position.y = enemyOutlawContainer.transform.position.y;
        attackGO.transform.position = position;

        GoTween tween = attackGO.transform.scaleTo(multipleAttackAnimationSetting.duration, attackGO.transform.localScale);
        tween.easeType = multipleAttackAnimationSetting.easeType;
        tween.customData = attackGO;
        tween.setOnCompleteHandler(OnMultipleAttackComplete);

        attackObjects.Push(attackGO);

        if (!isPlayingMultipleAttackSound)
        {
            isPlayingMultipleAttackSound = true;
            AudioManager.Instance.Execute(new PlayRandomFromList(AudioChannel.Effects, battleAudioPlayer.sfxMultipleAttacks, false));
        }

        return tween;
    }

    /// <summary>
    /// Enables the object when the movement begins, and plays the start sound only if no simple
    /// attack has already played one.
    /// </summary>
    private void OnSimpleAttackInit(AbstractGoTween tween)
    {
        GameObject attackGO = tween.customData as GameObject;

        attackGO.SetActive(true);

        if (!isPlayingSimpleAttackSound)
        {
            isPlayingSimpleAttackSound = true;
            AudioManager.Instance.PlayEffect(battleAudioPlayer.sfxSimpleAttack, false);
        }
    }

    /// <summary>
    /// Plays a random hit sound on each arrival, then clears the flag so the next attack can play a
    /// start sound again.
    /// </summary>
    private void OnSimpleAttackComplete(AbstractGoTween tween)
    {
        AudioManager.Instance.Execute(new PlayRandomFromList(AudioChannel.Effects, battleAudioPlayer.sfxSimpleAttacks, false));
        isPlayingSimpleAttackSound = false;
        OnAttackComplete(tween);
    }

    private void OnMultipleAttackComplete(AbstractGoTween tween)
    {
        isPlayingMultipleAttackSound = false;
        OnAttackComplete(tween);
    }

    /// <summary>
    /// Stops the pooled particle system instead of destroying the object, so the pool can reuse it,
    /// then destroys the finished tween.
    /// </summary>
    private void OnAttackComplete(AbstractGoTween tween)
    {
        var getGo = tween.customData as GameObject;

        PooledParticleSystem pooledComponent = getGo.GetComponent<PooledParticleSystem>();
        pooledComponent.Stop();
        tween.destroy();
    }

    /// <summary>
    /// Builds a 1 s scale shake of the machine and returns it so the caller controls its timing.
    /// </summary>
    public GoTween GetDamageTween()
    {
        var damageTween = machineRectTransform.shake(DAMAGE_ANIMATION_DURATION, DAMAGE_ANIMATION_MAGNITUDE, GoShakeType.Scale, 1);
        return damageTween;
    }

    public void ShowHitEffect()
    {
        hitCanvasGroup.gameObject.SetActive(true);
        hitCanvasGroup.alpha = 1.0f;
        // Fades the hit overlay from 1 to 0 over 0.5 s through HitCanvasGroupAlpha, accessed by
        // name, then hides the group on completion.
        GoTween hitEffectTween = Go.to(this, 0.5f, new GoTweenConfig().floatProp("HitCanvasGroupAlpha", 0.0f));
        hitEffectTween.setOnCompleteHandler(OnHitEffectTweenComplete);
    }

    private void OnHitEffectTweenComplete(AbstractGoTween tween)
    {
        hitCanvasGroup.gameObject.SetActive(false);
    }

	    public float HitCanvasGroupAlpha
    {
        get
        {
            return hitCanvasGroup.alpha;
        }
        set
        {
            hitCanvasGroup.alpha = value;
        }
    }

    public void ShowActiveAbilityPopUp(int index, bool isActive, string name, string description, int turnLeft)
    {
        var activeAbilityPopUpGO = GameObjectUtils.InstantiatePrefab("Battle/BattleActiveAbilityPopUp", "BattleActiveAbilityPopUp", gameObject.transform);
        BattleActiveAbilityPopUpView activeAbilityPopUpView = activeAbilityPopUpGO.GetComponent<BattleActiveAbilityPopUpView>();
        activeAbilityPopUpView.Init(index, isActive, name, description, turnLeft.ToString());
    }

    public void ShowDefeatPanel()
    {
        var defeatPanel = GameObjectUtils.InstantiatePrefab("Battle/BattleDefeatPanel", "BattleDefeatPanel", gameObject.transform);
        var view = defeatPanel.GetComponent<BattleDefeatPanelView>();
        // Passes the continue cost from the admin model as a string alongside the localised title.
        view.Init(LocalisationManager.Get("battle_defeat"), AppModel.Instance.AdminModel.battleContinueCobaltCost.ToString());
    }

    public void HideMenuButton()
    {
        menuButton.gameObject.SetActive(false);
    }

    public void HideOilUI()
    {
        oilIconRectTransform.gameObject.SetActive(false);
        textOil.gameObject.SetActive(false);
    }

    public void HideCoffinUI()
    {
        coffinIconRectTransform.gameObject.SetActive(false);
        textCoffin.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reuses the existing pointer if there is one, otherwise instantiates one. After
    /// HideDragPointer destroys the object, Unity's null comparison treats dragPointerView as null,
    /// so the next call creates a new pointer.
    /// </summary>
    public void ShowDragPointer(List<Vector3> positions)
    {
        if (dragPointerView != null)
        {
            dragPointerView.Init(positions);
        }
        else
        {
            GameObject dragPointerGo = GameObjectUtils.InstantiatePrefab("Battle/BattleDragPointer", "BattleDragPointer", this.transform);
            dragPointerView = dragPointerGo.GetComponent<BattleDragPointerView>();
            dragPointerView.Init(positions);
        }
    }

    public void HideDragPointer()
    {
        if (dragPointerView != null)
        {
            GameObject.Destroy(dragPointerView.gameObject);
        }
    }


    private void Update()
    {
        // On Android, Unity reports the device back button as Escape. The back action is forwarded
        // only while the menu button is interactable.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuButton.interactable)
            {
                NativeOSUtils.TryDispatchDeviceBackButtonClick();
            }
        }
    }

    /// <summary>
    /// Clears the static pool and sets it to null so no other view keeps using objects from this
    /// battle, then destroys the heart-beat chain.
    /// </summary>
    public void OnDestroy()
    {
        if (DamageTextPool != null)
        {
            DamageTextPool.Clear();
            DamageTextPool = null;
        }

        if (heartBeatAnim != null)
        {
            heartBeatAnim.destroy();
        }
    }

    public VideoReplayActions videoRecordButton;

    #region multiplier

    /// <summary>
    /// The combo counter is visible only from a multiplier of 2 upward, but the value is passed on
    /// in every case.
    /// </summary>
    public void SetComboMultiplier(int multiplier)
    {
        if (multiplier >= 2) battleComboCounterView.Show();
        else battleComboCounterView.Hide();

        battleComboCounterView.SetComboMultiplier(multiplier);
    }

    public void ClearMultiplier()
    {
        battleComboCounterView.Hide();
    }

    public void SetComboMultiplierPercent(float percent)
    {
        battleComboCounterView.SetComboMultiplierPercent(percent);
    }

    public GoTweenFlow DrainComboMultiplierPercent(int combo)
    {
        return battleComboCounterView.DrainComboMultiplierPercent(combo);
    }
    #endregion

    /// <summary>
    /// Starts the victory animation on every registered card and places the victory prefab under
    /// the machine transform. ShowGameOver instead places its prefab under the machine's parent.
    /// </summary>
    public void ShowVictory()
    {
        foreach (BattleOutlawCardView view in outlawCardViews.Values)
        {
            view.StartVictoryAnimation();
        }

        GameObjectUtils.InstantiatePrefab("Battle/BattleVictory", "BattleVictory", machineRectTransform.transform);
    }

    public void ShowGameOver()
    {
        GameObjectUtils.InstantiatePrefab("Battle/BattleGameOver", "BattleGameOver", machineRectTransform.parent);
    }
}
