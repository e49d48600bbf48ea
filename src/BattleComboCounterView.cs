/*
 * Drives the battle combo counter: it slides a container in and out, shows the multiplier as "Nx"
 * with a scale pulse, grows the flame particles with the multiplier on high-end devices, and
 * animates a "+N%" bonus up and later drains it to zero. The public percent property is the state
 * the Go tweens animate by name, and each update handler rewrites percentText from it. Show and
 * Hide share the hidden flag so each whoosh sound plays only on a real change of state, and
 * finishing a hide resets percent to 0. Draining uses a looping pooled audio source that is
 * fetched once, reused, and returned in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleComboCounterView : MonoBehaviour {

    [SerializeField]
    private Text counterText;
    [SerializeField]
    private Text percentText;
    [SerializeField]
    private ParticleSystem flameParticleSystem;
    [SerializeField]
    private GameObject flameParticleContainer;
    [SerializeField]
    private GameObject lowEndBackgroundPanel;
    [SerializeField]
    private GameObject uiContainer;
    [SerializeField]
    private ScaleAnimationSetting counterTextAnimationSetting;
    [SerializeField]
    private AnimationSetting showPositionAnimationSetting;
    [SerializeField]
    private AnimationSetting hidePositionAnimationSetting;
    [SerializeField]
    private Vector3 hidePositionOffset;
    [SerializeField]
    private ScaleAnimationSetting percentDrainAnimationSetting;
    [SerializeField]
    private float minParticleStartSize = 100f;
    [SerializeField]
    private float maxParticleStartSize = 300f;
    [SerializeField]
    private float particleStartSizeIncrement = 50f;

    /// <summary>
    /// Tweens reach this property through the string "percent", so renaming it breaks them without
    /// any compile error.
    /// </summary>
    public int percent { get; set; }
    private int multiplier;
    private bool useSimpleBackground;
    private RectTransform uiContainerRectTransform;
    /// <summary>
    /// Starts true, so the first Show plays the whoosh-in sound and a Hide before any Show stays
    /// silent.
    /// </summary>
    private bool hidden = true;
    private Vector3 initialScale;
    private AudioSource drainAudioSource;

    private void Awake() {
        // Both branches stop and clear the flame, so it stays idle until Show plays it.
        useSimpleBackground = !PlatformUtils.IsHighEndDevice();
        if(useSimpleBackground) {
            lowEndBackgroundPanel.SetActive(true);
            flameParticleContainer.SetActive(false);
            flameParticleSystem.Stop(true);
            flameParticleSystem.Clear(true);
        }
        else {
            lowEndBackgroundPanel.SetActive(false);
            flameParticleContainer.SetActive(true);
            flameParticleSystem.Stop(true);
            flameParticleSystem.Clear(true);
        }

        uiContainerRectTransform = uiContainer.GetComponent<RectTransform>();
        // The panel starts at the hidden offset, and Show slides it to the zero position.
        uiContainerRectTransform.anchoredPosition = hidePositionOffset;
        // Kept so the drain can restore the counter's scale once its looping scale tween ends.
        initialScale = counterText.transform.localScale;
    }

    private void OnDestroy() {
        if(drainAudioSource != null) {
            AudioManager.Instance.ReturnAudioSourceInstance(drainAudioSource);
        }
    }

    /// <summary>
    /// value is a fraction added to the current percent: with percent 10 and value 0.25 the text
    /// counts up to "+35%". The scale tween and the count tween both start at time 0 in one flow
    /// and last the same duration.
    /// </summary>
    public void SetComboMultiplierPercent(float value) {
        percentText.gameObject.SetActive(true);
        // Shows the current value at once, before the first tween update.
        SetPercentText();
        GoTweenConfig textAnimationConfig = new GoTweenConfig()
            .setIterations(2, GoLoopType.PingPong)
            .scale(counterTextAnimationSetting.targetScale, true);
        GoTween textScaleTween = Go.to(percentText.rectTransform, counterTextAnimationSetting.duration, textAnimationConfig);
        textScaleTween.easeType = counterTextAnimationSetting.easeType;


        GoTween textValueTween = Go.to(this, counterTextAnimationSetting.duration, new GoTweenConfig().intProp("percent", percent + (int)(value * 100f)));
        textValueTween.easeType = counterTextAnimationSetting.easeType;
        textValueTween.setOnUpdateHandler(OnTextTweenUpdate);

        GoTweenFlow flow = new GoTweenFlow();
        flow.insert(0f, textScaleTween);
        flow.insert(0f, textValueTween);
        flow.setOnCompleteHandler(OnAnimationComplete);
        flow.play();
    }

    /// <summary>
    /// The flame size is set on every call, but the pulse plays only when the multiplier is above
    /// 2.
    /// </summary>
    public void SetComboMultiplier(int multiplierValue) {
        multiplier = multiplierValue;
        SetMultiplierText();
        if(!useSimpleBackground) {
            SetParticleSize();
        }
        if(multiplierValue > 2) {
            AnimateMultiplierText();
        }
    }

    public void Hide() {
        if(!useSimpleBackground) {
            flameParticleSystem.Stop(true);
        }
        // Slides back to the same offset set in Awake, and OnHideComplete then zeroes the percent.
        Vector3 targetPosition = hidePositionOffset;
        GoTween tween = uiContainerRectTransform.anchoredPositionTo(hidePositionAnimationSetting.duration, targetPosition);
        tween.setOnCompleteHandler(OnHideComplete);
        tween.easeType = hidePositionAnimationSetting.easeType;
        if(!hidden) {
            AudioManager.Instance.PlayEffect("sfx_combo_whoosh_out");
        }
        hidden = true;
    }

    public void Show() {
        if(!useSimpleBackground) {
            flameParticleSystem.Play(true);
        }
        gameObject.SetActive(true);
        percentText.gameObject.SetActive(false);
        Vector3 targetPosition = Vector3.zero;
        GoTween tween = uiContainerRectTransform.anchoredPositionTo(showPositionAnimationSetting.duration, targetPosition);
        tween.easeType = showPositionAnimationSetting.easeType;
        tween.setOnCompleteHandler(OnAnimationComplete);
        if(hidden) {
            AudioManager.Instance.PlayEffect("sfx_combo_whoosh_in");
        }
        hidden = false;
    }

    private void AnimateMultiplierText() {
        GoTweenConfig config = new GoTweenConfig()
            .setIterations(2, GoLoopType.PingPong)
            .scale(counterTextAnimationSetting.targetScale, true);
        GoTween scaleTween = Go.to(counterText.rectTransform, counterTextAnimationSetting.duration, config);
        scaleTween.easeType = counterTextAnimationSetting.easeType;
        scaleTween.setOnCompleteHandler(OnAnimationComplete);
        scaleTween.play();
    }

    private void SetParticleSize() {
        // With the defaults, a multiplier of 4 gives (4 - 2) * 50 + 100 = 200. Multipliers of 2 or
        // less are clamped up to 100, and 6 or more are clamped down to 300.
        float startSize = ((multiplier - 2) * particleStartSizeIncrement) + minParticleStartSize;
        startSize = Mathf.Clamp(startSize, minParticleStartSize, maxParticleStartSize);
        flameParticleSystem.startSize = startSize;
    }

    private void SetMultiplierText() {
        counterText.text = string.Format("{0}x", multiplier);
    }

    private void SetPercentText() {
        percentText.text = string.Format("+{0}%", percent);
    }

    /// <summary>
    /// Both tweens scale with combo: percent runs to 0 over duration * combo while the counter's
    /// scale tween restarts combo times, so there is one pulse per combo step. With a duration of
    /// 0.2 and a combo of 5, this gives a 1 second drain and 5 pulses. The flow is returned so the
    /// caller can track it.
    /// </summary>
    public GoTweenFlow DrainComboMultiplierPercent(int combo) {
        bool playAudio = AudioManager.Instance.IsAudioEnabledForLevel(AudioManager.EnabledAudioLevel.EFFECTS);
        if(playAudio) {
            // The looping source is fetched only once and reused by later drains. When effects
            // audio is off, no source is fetched and nothing plays.
            if(drainAudioSource == null) {
                AudioClip clip = AudioManager.Instance.GetOrLoadClip("sfx_combo_counter_loop");
                drainAudioSource = AudioManager.Instance.GetAudioSourceInstance();
                drainAudioSource.clip = clip;
                drainAudioSource.loop = true;
            }
            drainAudioSource.Play();
        }

        GoTweenCollectionConfig flowConfig = new GoTweenCollectionConfig();
        flowConfig.onUpdate(OnDrainUpdate);
        flowConfig.onComplete(OnFlowAnimationComplete);
        GoTweenFlow flow = new GoTweenFlow(flowConfig);

        GoTween textDrainTween = Go.to(this, percentDrainAnimationSetting.duration * combo, new GoTweenConfig()
            .intProp("percent", 0)
        );
        textDrainTween.easeType = percentDrainAnimationSetting.easeType;
        GoTween animateTween = Go.to(counterText.transform, percentDrainAnimationSetting.duration, new GoTweenConfig()
            .scale(percentDrainAnimationSetting.targetScale, false)
            .setIterations(combo, GoLoopType.RestartFromBeginning)
            .setEaseType(percentDrainAnimationSetting.easeType)
        );
        flow.insert(0f, textDrainTween);
        flow.insert(0f, animateTween);
        flow.play();
        return flow;
    }

    /// <summary>
    /// The restarting scale loop can end at the target scale, so the counter is put back to its
    /// Awake scale. The loop sound is also stopped here.
    /// </summary>
    private void OnFlowAnimationComplete(AbstractGoTween tween) {
        tween.destroy();
        counterText.transform.localScale = initialScale;
        if(drainAudioSource != null) {
            drainAudioSource.Stop();
        }
    }

    /// <summary>
    /// Resets the bonus only after the slide-out ends, so the label never visibly drops to +0%
    /// while it is still on screen.
    /// </summary>
    private void OnHideComplete(AbstractGoTween tween) {
        percent = 0;
        SetPercentText();
        tween.destroy();
    }

    private void OnTextTweenUpdate(AbstractGoTween tween) {
        SetPercentText();
    }

    private void OnDrainUpdate(AbstractGoTween tween) {
        SetPercentText();
    }

    private void OnAnimationComplete(AbstractGoTween tween) {
        tween.destroy();
    }
}
