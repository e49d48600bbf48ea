/*
 * Shows one bonus level as a two-segment totaliser pipe with an on/off lamp, and animates the pipe
 * toward a target ratio. A ratio from 0 to 1 is split across the pipes: the lower image covers 0
 * to 0.5, the upper 0.5 to 1, and the lamp is on from 0.5 up. SetProgress jumps straight to a
 * ratio, while UpdateProgress returns a tween for the caller to chain and play, whose completion
 * callback re-syncs the lamp.
 */
using Pellabex.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class GuildBonusItemViewBase : MonoBehaviour
{

    #region Exposed to editor
    [SerializeField]
    private Image totaliserPipeImageUpper;
    [SerializeField]
    private Image totaliserPipeImageLower;
    [SerializeField]
    private Image onImage;
    [SerializeField]
    private Image offImage;

    [SerializeField]
    private Text textLevel;
    [SerializeField]
    private Text textName;
    [SerializeField]
    private Text textDescription;
    #endregion

    #region Private variables
    /// <summary>
    /// Tracks the lamp; it starts false, so an early TurnOff does nothing and the on/off images
    /// keep their editor state until the first TurnOn.
    /// </summary>
    private bool isOn;
    #endregion

    #region Public properties

    public int Level { get; private set; }
    public bool IsReached { get; private set; }

    public float Progress
    {
        // Inverts SetProgress by averaging the two fills: lower 1 and upper 0.5 give 0.75.
        get { return (totaliserPipeImageUpper.fillAmount + totaliserPipeImageLower.fillAmount)/2f; }
    }
    #endregion

    #region Unity methods
    void Awake()
    {
        // With isOn still false this only zeroes the two fills.
        SetProgress(0);
    }
    #endregion

    #region Setup, création and initialization methodes
    public virtual void Init(int level, string levelText, string name, string description, bool reached)
    {
        Level = level;
        IsReached = reached;
        SetTextLevel(levelText);
        SetTextName(name);
        SetTextDescription(description);
    }

    void SetTextLevel(string levelText)
    {
        textLevel.text = levelText;
    }

    void SetTextName(string name)
    {
        textName.text = name;
    }

    void SetTextDescription(string description)
    {
        textDescription.text = description;
    }
    #endregion

    #region Public Methods
    public virtual void Disable()
    {
    }

    public virtual void Enable()
    {
    }

    public void SetProgress(float ratio)
    {
        // Example: ratio 0.75 gives lower Clamp01(1.5) = 1 and upper Clamp01(0.5) = 0.5; ratio
        // 0.25 gives lower 0.5 and upper 0.
        totaliserPipeImageLower.fillAmount = Mathf.Clamp01(ratio*2);
        totaliserPipeImageUpper.fillAmount = Mathf.Clamp01(ratio*2f-1f);

        // The lamp marks the halfway point, where the lower pipe is full.
        if (ratio >= 0.5f)
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    protected virtual void TurnOff()
    {
        if (!isOn)
        {
            return;
        }
        isOn = false;

        offImage.gameObject.SetActive(true);
        onImage.gameObject.SetActive(false);
    }

    protected virtual void TurnOn()
    {
        if (isOn)
        {
            return;
        }
        isOn = true;

        offImage.gameObject.SetActive(false);
        onImage.gameObject.SetActive(true);
    }

    public bool CanUpdateProgress(float targetRatio)
    {
        // A 0.001 tolerance keeps float rounding between fills and targets from starting needless
        // tweens.
        return Math.Abs(targetRatio - Progress) > 0.001f;
    }

    public AbstractGoTween UpdateProgress(float duration, float targetRatio)
    {
        // At or past halfway only the upper pipe moves; the target is mapped to upper fill by
        // ratio*2-1.
        if (Progress >= 0.5f)
        {
            //Just update to the next segment
            GoTween tween = totaliserPipeImageUpper.fillTo(duration, targetRatio * 2 - 1);
            tween.setOnCompleteHandler(OnUpgradeComplete);
            return tween;
        }

        if( targetRatio > 0.5f )
        {
            //We need to first fill the lower part of the element up, then the upper part
            GoTweenChain tweenChain = new GoTweenChain();
            // Crossing halfway splits the duration by how much each pipe must fill. Example: lower
            // at 0.4, target 0.8, duration 4 give 0.6 and 0.6, so 2 each.
            float fillLower = 1 - totaliserPipeImageLower.fillAmount;
            float fillUpper = targetRatio * 2f - 1f;

            float totalFill = fillLower + fillUpper;
            float lowerDuration = (fillLower / totalFill) * duration;
            float upperDuration = (fillUpper / totalFill) * duration;

            GoTween lowerTween = totaliserPipeImageLower.fillTo(lowerDuration, 1);
            // The completion hook sits on the lower tween, so the lamp and stamp sound fire once
            // the lower pipe is full, before the upper part runs.
            lowerTween.setOnCompleteHandler(OnUpgradeComplete);
            tweenChain.append(lowerTween);
            // Emptied now, when the chain is built, so the upper tween starts from 0.
            totaliserPipeImageUpper.fillAmount = 0;
            tweenChain.append(totaliserPipeImageUpper.fillTo(upperDuration, fillUpper));
            return tweenChain;
        }
        //We're lower than 0.5 and staying lower than 0.5, just update the lower part
        GoTween tween2 = totaliserPipeImageLower.fillTo(duration, targetRatio*2f);
        tween2.setOnCompleteHandler(OnUpgradeComplete);
        return tween2;
    }

    private void OnUpgradeComplete(AbstractGoTween obj)
    {
        // The stamp sound plays only on an off-to-on change, not when the lamp is already lit.
        if (Progress >= 0.5f)
        {
            if (!isOn)
            {
                AudioManager.Instance.PlayEffect("sfx_stamp", false);
            }
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    public void SetReached(bool levelReached)
    {
        // Only the flag changes; pipes and lamp are untouched.
        IsReached = levelReached;
    }
    #endregion
}
