/*
 * Drives the forge side panel for one outlaw card: stat texts, XP bar fills, oil cost, the forge
 * button, and a level-up animation. Callers push values in through the public setters; SetXPFill
 * with animate on runs a tween chain whose per-level callbacks reset the bars and bump the card's
 * level text. When the chain ends, it raises OnLevelUpAnimationComplete and dispatches an
 * XP-fill-complete event. A pooled audio source for the fill sound is taken on first animated fill
 * and handed back to AudioManager on destroy.
 */
using UnityEngine;
using UnityEngine.UI;


using System;

public class ForgePanelView : MonoBehaviour {
    // IBC
    [SerializeField]
    private OutlawCardView outlawCardView;
    [SerializeField]
    private Text attackValueText;
    [SerializeField]
    private Text defenceValueText;
    [SerializeField]
    private Text hpValueText;
    [SerializeField]
    private Text recoveryValueText;

    [SerializeField]
    private Text xpToNextText;
    [SerializeField]
    private Text xpToMaxText;

    [SerializeField]
    private Button forgeButton;

    [SerializeField]
    private Image levelBarImage;
    [SerializeField]
    private Image levelBarPreviewImage;
    [SerializeField]
    private Image levelBarBackgroundImage;

    [SerializeField]
    private Text oilCostText;

    [SerializeField]
    private ParticleSystem forgeLevelUpEffect;

    [SerializeField]
    private ParticleSystem cardFlashEffect;

    public event Action OnLevelUpAnimationComplete;
    private AudioSource xPFillAudioSource;

    private void Start() {
        // The button starts locked and stays so until a caller enables it, e.g. via
        // UpdateForgeButtonState or the DLS EnableForgeButton alias.
        forgeButton.interactable = false;

        float startSize = cardFlashEffect.startSize;
        float ratio = (float)ViewUtils.ScreenWidth / (float)ViewUtils.ScreenHeight;
        // Scales the flash particle size by the screen aspect relative to 2:3, e.g. 1080x1920
        // gives 0.5625 / 0.6667 ≈ 0.84, so particles shrink on tall screens and grow on wide ones.
        float conversionRatio = ratio / (2f / 3f);
        startSize *= conversionRatio;
        cardFlashEffect.startSize = startSize;
    }

    #region Callbacks
    private void OnDestroy() {
        if (xPFillAudioSource != null) {
            // The source came from AudioManager's pool in SetXPFill, so it is given back rather
            // than destroyed with this object.
            AudioManager.Instance.ReturnAudioSourceInstance(xPFillAudioSource);
        }
        // Drops all subscribers so no listener keeps a reference to a destroyed view.
        OnLevelUpAnimationComplete = null;
    }
    #endregion
    #region ForgePanelView members
    public void DisableForgeButton() {
        forgeButton.interactable = false;
    }

    public void EnableForgeButton() {
        forgeButton.interactable = true;
    }

    public void SetOilCost(int amount) {
        oilCostText.text = amount.ToString();
    }

    public void SetLevel(int currentValue, int addedLevel = 0) {
        // Two localisation keys: with pending levels the card shows both the current and added
        // level, otherwise just the current one.
        if (addedLevel > 0) {
            outlawCardView.SetTextExtra1(LocalisationManager.Format("outlaw_forge_level", currentValue, addedLevel));
        }
        else {
            outlawCardView.SetTextExtra1(LocalisationManager.Format("outlaw_card_level", currentValue));
        }
    }

    public void SetAttack(int currentValue, int addedValue = 0) {
        SetStat(attackValueText, currentValue, addedValue);
    }

    public void SetDefence(int currentValue, int addedValue = 0) {
        SetStat(defenceValueText, currentValue, addedValue);
    }

    public void SetHP(int currentValue, int addedValue = 0) {
        SetStat(hpValueText, currentValue, addedValue);
    }

    public void SetRecovery(int currentValue, int addedValue = 0) {
        SetStat(recoveryValueText, currentValue, addedValue);
    }

    private void SetStat(Text text, int currentValue, int addedValue) {
        // For example, current 12 and added 3 show "12 (+3)"; an added value of zero or less shows
        // only "12".
        text.text = addedValue > 0 ? string.Format("{0} (+{1})", currentValue, addedValue) : string.Format("{0}", currentValue);
    }

    public void SetElement(SMElement element) {
        Color barColor = new Color(element.colorR, element.colorG, element.colorB);
        levelBarBackgroundImage.color = barColor;
    }

    public void SetXPBarPreviewFill(float progress) {
        // The preview image shows the projected fill before forging; the real bar is
        // levelBarImage, driven by SetXPFill.
        levelBarPreviewImage.fillAmount = progress;
    }

    public void SetXPFill(int levelUpCount, float progress, bool animate) {
        if (animate) {
            float duration = 3.5f;
            // The 3.5 s total is split evenly over one fill per level gained plus the final
            // partial fill, e.g. 2 level-ups give three segments of about 1.17 s each.
            float eachLevelUpDuration = duration / (1f + levelUpCount);

            GoTweenChain chain = new GoTweenChain();
            chain.autoRemoveOnComplete = true;
            for (int i = 0; i < levelUpCount; ++i) {
                GoTween levelUpTween = levelBarImage.fillTo(eachLevelUpDuration, 1f, false);
                // Each full-bar segment fires OnXPFillTweenComplete, which empties both bars so
                // the next segment fills from zero again.
                levelUpTween.setOnCompleteHandler(OnXPFillTweenComplete);
                chain.append(levelUpTween);
            }
            chain.append(levelBarImage.fillTo(eachLevelUpDuration, progress, false));
            // The extra 1 s pause after the last fill delays the completion callbacks.
            chain.appendDelay(1f);
            chain.setOnCompleteHandler(OnXPFillTweenChainComplete);
            chain.play();

            // The audio source is fetched once and reused on later animations; it is only created
            // when effect audio is enabled.
            if (xPFillAudioSource == null && AudioManager.Instance.IsAudioEnabledForLevel(AudioManager.EnabledAudioLevel.EFFECTS)) {
                var clip = AudioManager.Instance.GetOrLoadClip("sfx_bar_fill");
                xPFillAudioSource = AudioManager.Instance.GetAudioSourceInstance();
                xPFillAudioSource.clip = clip;
            }

            if (AudioManager.Instance.IsAudioEnabledForLevel(AudioManager.EnabledAudioLevel.EFFECTS))
                xPFillAudioSource.Play();
        } else {
            // Without animation the bar jumps to the final progress and no completion event or
            // callback is raised.
            levelBarImage.fillAmount = progress;
        }
    }

    private void OnXPFillTweenComplete(AbstractGoTween tween) {
        forgeLevelUpEffect.transform.position = outlawCardView.transform.position;
        // Stopping and clearing first restarts the burst cleanly when several level-ups follow one
        // another.
        forgeLevelUpEffect.Stop(true);
        forgeLevelUpEffect.Clear(true);
        forgeLevelUpEffect.Play(true);

        outlawCardView.IncreaseTextLevel();

        levelBarPreviewImage.fillAmount = 0;
        levelBarImage.fillAmount = 0;
    }

    private void OnXPFillTweenChainComplete(AbstractGoTween tween) {
        if (OnLevelUpAnimationComplete != null) {
            OnLevelUpAnimationComplete();
        }

        EventManager.DispatchEvent(this, "ForgeViewEvent.XP_FILL_ANIMATION_COMPLETE");
    }

    public void AddOutlaw(
        string imageId,
        string backgroundImageId,
        string foregroundImageId,
        float portraitZoom,
        int[] portraitReg,
        bool isUserOutlawSquad,
        bool isUserOutlawSquadLeader,
        UserOutlaw forgeUserOutlaw) {

        // The card is initialised before the in-use icon, custom data and level text are applied
        // to it.
        outlawCardView.Init(imageId, backgroundImageId, foregroundImageId, portraitZoom, portraitReg);
        if (isUserOutlawSquad) {
            outlawCardView.ShowInUseIcon(isUserOutlawSquadLeader);
        }
        outlawCardView.SetCustomData(forgeUserOutlaw);
        outlawCardView.SetTextLevel(forgeUserOutlaw.Level);
    }

    public void SetXPToNext(int amount) {
        xpToNextText.text = amount.ToString();
    }

    public void SetXPToMax(int amount) {
        xpToMaxText.text = amount.ToString();
    }

    public void SetCustomData(UserOutlaw userOutlaw) {
        outlawCardView.SetCustomData(userOutlaw);
    }

    public void UpdateForgeButtonState(int count) {
        // The button is usable only when the count is positive; zero or negative locks it.
        forgeButton.interactable = count > 0;
    }

    public void Show() {
        // Called by OutlawView once the top bar has finished expanding, so the forge button is
        // locked each time the panel opens.
        DisableForgeButton();
    }
    #endregion
}
