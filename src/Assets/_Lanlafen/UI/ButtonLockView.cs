/*
 * Shows a hint under a locked button. The label starts invisible, and a tap with a non-empty hint
 * makes it fully opaque and then fades it out over three seconds while a tween moves it 50 units
 * up from its current local position. Awake clears the text and Start builds the tween, so taps
 * depend on both having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLockView : MonoBehaviour
{

    private const float TEXT_TWEEN_DURATION = 3;
   public Text unlockLabel;

   private GoTween textTween;
   private GoTweenConfig textTweenConfig;

   private string unlockText;

    public string UnlockText
    {

        set
        {
            unlockText = value;
            unlockLabel.text = unlockText;
        }
    }


    void Awake()
    {
        UnlockText = string.Empty;
    }

    void Start()
    {
        InitTextTween();
        // A zero duration hides the label at once, so nothing shows before the first tap.
        unlockLabel.CrossFadeAlpha(0f, 0, true);
    }

    void InitTextTween()
    {
        textTweenConfig = new GoTweenConfig();
        textTweenConfig.localPosition(new Vector2(0f, 50f), true);
        textTween = new GoTween(unlockLabel.gameObject.transform, TEXT_TWEEN_DURATION, textTweenConfig);
    }

    public void OnButtonLockClick()
    {
        // An empty hint, as set in Awake, makes the tap do nothing.
        if (unlockText.Length>0)
        {
            //Text
            unlockLabel.CrossFadeAlpha(1, 0, false);
            unlockLabel.CrossFadeAlpha(0f, TEXT_TWEEN_DURATION, false);

            //Tween
            textTween.play();
        }
        

    }
}
