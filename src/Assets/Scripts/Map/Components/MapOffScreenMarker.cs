/*
 * Drives one arrow button that marks a map target lying off screen. Init stores the click callback
 * and turns the arrow to point down for the Below state and up for any other state. Show and Hide
 * fade the required CanvasGroup's alpha over the configured duration, each first destroying any
 * running fade so two tweens never fight. Hide deactivates the object only once its fade
 * completes.
 */
using UnityEngine;
using Pellabex.UI;
using System;

[RequireComponent( typeof(CanvasGroup) )]
public class MapOffScreenMarker : MonoBehaviour 
{
    [SerializeField]
    private UnityEngine.UI.Image arrow;
    [SerializeField]
    private UnityEngine.UI.Button button;
    [SerializeField]
    private AnimationSetting alphaAnimationSettings;

    private Action onClickCallback;

    private CanvasGroup canvasGroup;
    private GoTween alphaTween;
    
    void OnDestroy()
    {
        KillAlphaTween();
        onClickCallback = null;
    }

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Init( MapOffScreenState offScreenState, Action onClickCallback )
    {
        this.onClickCallback = onClickCallback;

        // A 180 degree turn about Z flips the arrow vertically.
        arrow.transform.localRotation = Quaternion.Euler(0, 0, 
                            offScreenState == MapOffScreenState.Below ? 180f : 0f);
    }

    public void Show()
    {
        KillAlphaTween();

        gameObject.SetActive( true );
        // Alpha starts at 0 so each Show fades in from fully transparent.
        canvasGroup.alpha = 0f;

        alphaTween = canvasGroup.alphaTo( alphaAnimationSettings.duration, 1f );
    }

    public void Hide()
    {
        KillAlphaTween();

        alphaTween = canvasGroup.alphaTo( alphaAnimationSettings.duration, 0f );
        alphaTween.setOnCompleteHandler((t) => {
            gameObject.SetActive(false);
        });
    }

    void KillAlphaTween()
    {
        if (alphaTween != null)
        {
            alphaTween.destroy();
        }
    }


    public void OnButtonClick()
    {
        if (onClickCallback != null)
            onClickCallback();
    }
}
