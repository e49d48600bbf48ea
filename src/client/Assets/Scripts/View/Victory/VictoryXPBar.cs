/*
 * Animates the victory XP bar. Init stores the BattleVictory, shows the previous level and sets
 * the fill to the previous progress. Play then runs two tweens side by side: one counts currentXP
 * up to the XP earned, with a looping counter sound, and a chain fills the bar. The chain fills
 * the bar once per level gained, bumping the level text each time, then fills up to the final
 * progress. When the chain ends, OnLevelUpTrigger or OnComplete is invoked. Init must run before
 * Play, and both callbacks must be assigned.
 */
using UnityEngine;
using System;
using Pellabex.UI;
using UnityEngine.UI;

public class VictoryXPBar : MonoBehaviour
{
    private const float XP_ANIMATION_DURATION = 0.5f;

    /// <summary>
    /// Set only by Play when at least one level was gained. It selects which callback fires at the
    /// end.
    /// </summary>
    public bool levelUp { get; private set; }
    public bool animationComplete { get; private set; }

    [SerializeField] private Text textLevel;
    [SerializeField] private Text textXP;
    [SerializeField] private Transform levelFill;
    [SerializeField] private ParticleSystem levelUpParticleSystem;

    public Action OnComplete;
    public Action OnLevelUpTrigger;

    public float currentXP { get; set; }

    private AudioSource counterAudioSource;
    private int tempUserLevel;
    private BattleVictory battleVictory;

    private GoTween xPTween;
    private GoTweenChain levelTweenChain;

    [SerializeField] private float xpAnimationDuration = XP_ANIMATION_DURATION;

    /// <summary>
    /// Also checks isPlaying, because StopCounterAudio leaves the field set after returning the
    /// source to AudioManager, which must not happen twice.
    /// </summary>
    private void OnDestroy()
    {
        if (counterAudioSource != null && counterAudioSource.isPlaying)
        {
            StopCounterAudio();
        }
        if (xPTween != null)
        {
            xPTween.destroy();
        }
        if (levelTweenChain != null)
        {
            levelTweenChain.destroy();
        }
    }

    public void Play()
    {
        User user = AppModel.Instance._User;
        textXP.gameObject.SetActive(true);

        int initialUserLevel = battleVictory.PreviousUserLevel;
        int initialUserXP = battleVictory.PreviousUserXP;
        int finalUserLevel = user.Level;
        int finalUserXP = user.XP;
        int levelsGained = finalUserLevel - initialUserLevel;

        // Progress is clamped to [0, 1] so the fill scale never leaves the bar.
        float initialProgress = Mathf.Max(Mathf.Min(StaticModelUtils.GetUserLevelProgress(initialUserLevel, initialUserXP), 1f), 0f);
        float finalProgress = Mathf.Max(Mathf.Min(StaticModelUtils.GetUserLevelProgress(finalUserLevel, finalUserXP), 1f), 0f);

        // The counter lasts one step per level gained plus the final step, matching the length of
        // the fill chain. For example, 2 levels at 0.5 gives 1.5 seconds.
        xPTween = Go.to(this, (levelsGained + 1) * xpAnimationDuration,
            new GoTweenConfig().floatProp("currentXP", battleVictory._Mission._Mission.xPEarned));
        xPTween.setOnInitHandler(OnXPTweenInit);
        xPTween.setOnUpdateHandler(OnXPTweenUpdate);
        xPTween.setOnCompleteHandler(OnXPTweenComplete);

        levelTweenChain = new GoTweenChain();
        if (levelsGained > 0)
        {
            levelUp = true;
            // Repeats the fill to full scale once per level gained, and each repeat starts from
            // customData through OnLevelFillTweenInit. Each iteration end bumps the level text.
            GoTween tweenToComplete = Go.to(levelFill, xpAnimationDuration,
                new GoTweenConfig().vector3Prop("localScale", Vector3.one).setIterations(levelsGained));
            tweenToComplete.setOnInitHandler(OnLevelFillTweenInit);
            tweenToComplete.setonIterationEndHandler(OnLevelFillTweenIterationEnd);
            tweenToComplete.customData = initialProgress;

            levelTweenChain.append(tweenToComplete);
        }

        GoTween tweenToFinal = Go.to(levelFill, xpAnimationDuration,
            new GoTweenConfig().vector3Prop("localScale", new Vector3(finalProgress, 1f, 1f)));
        tweenToFinal.setOnInitHandler(OnLevelFillTweenInit);
        // After level-ups the final fill starts from empty. Without any level-up it continues from
        // the previous progress. This must stay a float, because OnLevelFillTweenInit unboxes it
        // as one.
        tweenToFinal.customData = levelsGained > 0 ? 0f : initialProgress; // This handles the special case if no level up happen

        levelTweenChain.append(tweenToFinal);
        levelTweenChain.setOnCompleteHandler(OnLevelTweenChainComplete);
        levelTweenChain.play();

    }

    public void Init(BattleVictory battleVictory)
    {
        this.battleVictory = battleVictory;

        int initialUserLevel = battleVictory.PreviousUserLevel;
        int initialUserXP = battleVictory.PreviousUserXP;

        float initialProgress = Mathf.Max(Mathf.Min(StaticModelUtils.GetUserLevelProgress(initialUserLevel, initialUserXP), 1f), 0f);

        textLevel.text = initialUserLevel.ToString();
        // Shows whatever currentXP holds before Play, 0 unless it was set.
        textXP.text = string.Format("XP: +{0}", Mathf.CeilToInt(currentXP));
        tempUserLevel = initialUserLevel;

        levelFill.transform.localScale = new Vector3(initialProgress, 1f, 1f);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        cg.alphaTo(0.3f, 1f);
    }

    private void OnXPTweenInit(AbstractGoTween tween)
    {
        // The looping counter sound starts only when effect audio is enabled. Otherwise
        // counterAudioSource stays null and StopCounterAudio does nothing.
        if (AudioManager.Instance.IsAudioEnabledForLevel(AudioManager.EnabledAudioLevel.EFFECTS))
        {
            AudioClip animationSound = AudioManager.Instance.GetOrLoadClip("sfx_counter");
            counterAudioSource = AudioManager.Instance.GetAudioSourceInstance();
            counterAudioSource.clip = animationSound;
            counterAudioSource.loop = true;
            counterAudioSource.Play();
        }
    }

    private void OnXPTweenUpdate(AbstractGoTween tween)
    {
        textXP.text = string.Format("XP: +{0}", Mathf.CeilToInt(currentXP));
    }

    private void OnXPTweenComplete(AbstractGoTween tween)
    {
        StopCounterAudio();
        textXP.text = string.Format("XP: +{0}", Mathf.CeilToInt(currentXP));
    }

    private void OnLevelFillTweenInit(AbstractGoTween tween)
    {
        ((tween as GoTween).target as Transform).localScale = new Vector3((float)tween.customData, 1f, 1f);
    }

    /// <summary>
    /// Runs once per fill iteration, so with 2 levels gained, level 3 becomes 4 and then 5, with
    /// particles each time.
    /// </summary>
    private void OnLevelFillTweenIterationEnd(AbstractGoTween tween)
    {
        tempUserLevel++;
        textLevel.text = tempUserLevel.ToString();
        levelUpParticleSystem.Play(true);
        PlatformSocialManager.IncrementEvent("YOUR_PLAY_GAMES_EVENT_ID", 1);
    }

    private void OnLevelTweenChainComplete(AbstractGoTween tween)
    {
        tween.destroy();
        animationComplete = true;

        if (levelUp)
        {
            // Invoking an unassigned callback here throws NullReferenceException.
            OnLevelUpTrigger();
        }
        else
        {
            OnComplete();
        }
    }

    /// <summary>
    /// Stops the looped counter sound and hands the source back to AudioManager's pool.
    /// </summary>
    private void StopCounterAudio()
    {
        if (counterAudioSource != null)
        {
            counterAudioSource.Stop();
            AudioManager.Instance.ReturnAudioSourceInstance(counterAudioSource);
        }
    }
}
