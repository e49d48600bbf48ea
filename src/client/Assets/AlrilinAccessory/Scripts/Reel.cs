/*
 * Animates one slot-machine reel made of several images over a shared icon list. Init fills the
 * images with consecutive icons from a random start and prepares a looping spin sound. Spin plays
 * a short wind-up chain. OnMoveTweenComplete then repeatedly drops the reel 100 units, snaps it
 * back and shifts every image by one icon, with step duration and blur following a sine curve over
 * spinTime. After spinTime, once the third image is due to show endIndex, the reel settles with a
 * bounce and clears isSpinning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Reel : MonoBehaviour
{

    [SerializeField]
    GameObject reel;
    [SerializeField]
    GameObject winHighlight;
    [SerializeField]
    List<Image> displayedIcons = new List<Image>();
    [SerializeField]
    float minSpeed = 0.08f;
    [SerializeField]
    float maxSpeed = 0.5f;
    [SerializeField]
    float minBlur = 0.1f;
    [SerializeField]
    float maxBlur = 0.25f;
    List<Sprite> icons = new List<Sprite>();
    float spinTime = 4f;

    public bool isSpinning { get; private set; }

    DateTime endSpinTime;
    int endIndex;
    int[] currentImagePointers;
    GoTween moveReel;
    Vector3 originalPosition;
    float timeStarted;
    AudioSource spinLoopAudioSource;

    public void Init(float spinTime, List<Sprite> icons)
    {
        this.icons = icons;
        // An empty icon list or no images returns early, leaving spinTime, the pointers and the
        // audio source unset.
        if (icons.Count == 0 || displayedIcons.Count == 0)
        {
            Debug.Log("Slot machine display not set up. Exiting.");
            return;
        }
        this.spinTime = spinTime;
        currentImagePointers = new int[displayedIcons.Count];
        winHighlight.SetActive(false);

        int randIndex = Mathf.RoundToInt(UnityEngine.Random.Range(0, icons.Count-1));
        // Each pointer holds the icon after the one shown, wrapping: with 5 icons and start 3,
        // three images show 3, 4 and 0, and the pointers become 4, 0 and 1.
        for (int i = 0; i < currentImagePointers.Length; i++)
        {
            displayedIcons[i].sprite = icons[randIndex];
            // A material copy per image keeps the _BlurY value set in UpdateIcons from reaching
            // other images.
            displayedIcons[i].material = new Material(displayedIcons[i].material);
            randIndex++;
            if (randIndex == icons.Count)
            {
                randIndex = 0;
            }
            currentImagePointers[i] = randIndex;
        }

        AudioClip clip = AudioManager.Instance.GetOrLoadClip("sfx_counter");
        spinLoopAudioSource = AudioManager.Instance.GetAudioSourceInstance();
        spinLoopAudioSource.clip = clip;
        spinLoopAudioSource.loop = true;
    }

    public void Spin(int endIndex)
    {
        isSpinning = true;
        originalPosition = reel.transform.position;
        this.endIndex = endIndex;
        GoTweenConfig config1 = new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, 30f), true).setEaseType(GoEaseType.Linear);
        GoTweenConfig config2 = new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, -10f), true).setEaseType(GoEaseType.ExpoIn);
        GoTweenConfig config3 = new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, -100f), true).setEaseType(GoEaseType.Linear);
        GoTween attackTween = new GoTween(reel.transform, 0.1f, config1);
        GoTween bounceTween = new GoTween(reel.transform, 0.1f, config2);
        moveReel = new GoTween(reel.transform, 0.1f, config3);
        endSpinTime = DateTime.Now.AddSeconds(spinTime);
        GoTweenChain tweenChain = new GoTweenChain();
        tweenChain.setOnCompleteHandler((tween) => OnMoveTweenComplete(tween));
        // The step loop starts only when this chain completes, after about 0.4 s of wind-up from
        // three 0.1 s tweens and a 0.1 s delay.
        tweenChain.append(attackTween).appendDelay(0.1f).append(bounceTween).append(moveReel);
        tweenChain.play();
        timeStarted = Time.time;
    }

    void OnMoveTweenComplete(AbstractGoTween tween)
    {
        if (isSpinning)
        {
            if (!spinLoopAudioSource.isPlaying)
            {
                spinLoopAudioSource.Play();
            }
            float timeDuration = Time.time - timeStarted;
            // The scale is 0 at the start, 1 at the midpoint and 0 again from spinTime on. With
            // spinTime 4 and 1 s elapsed, it is about 0.707, giving a step of about 0.377 s and a
            // blur of about 0.206. Max guards against a small negative from rounding.
            float timing = Mathf.Sin(Mathf.Min(timeDuration, spinTime) * Mathf.PI / spinTime);
            float speedDurationScale = Mathf.Max(timing, 0f);
            float animDuration = Mathf.Lerp(minSpeed, maxSpeed, speedDurationScale);
            float blur = Mathf.Lerp(minBlur, maxBlur, speedDurationScale);
            // Stopping needs both the deadline and pointer 2 equal to endIndex, so it can take up
            // to icons.Count - 1 extra steps. The check needs at least three images.
            if (DateTime.Now >= endSpinTime && currentImagePointers[2] == endIndex)
            {
                // Zero blur leaves the final icons sharp, and image 2 now shows icons[endIndex].
                UpdateIcons(0f);
                reel.transform.position = originalPosition;
                spinLoopAudioSource.Stop();
                AudioManager.Instance.PlayEffect("sfx_coffin_appear", false);
                // The integer Range gives an offset from -5 to 4. The bounce's completion is what
                // clears isSpinning.
                Vector3 randomOffset = new Vector3(0f, UnityEngine.Random.Range(-5, 5), 0.0F);
                GoTweenConfig config3 = new GoTweenConfig().vector2Prop("anchoredPosition", randomOffset, true);
                config3.onComplete(OnReelTweenComplete);
                config3.setEaseType(GoEaseType.BounceOut);
                Go.to(reel.transform, 0.4f, config3);
                return;
            }
            else
            {
                UpdateIcons(blur);
            }
            // Snapping back before each drop while the icons shift makes the motion look
            // continuous. Each new tween re-enters this method when it completes.
            reel.transform.position = originalPosition;
            moveReel = new GoTween(reel.transform, animDuration, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, -100f), true).setEaseType(GoEaseType.Linear));
            moveReel.setOnCompleteHandler((tween2) => OnMoveTweenComplete(tween2));
            Go.addTween(moveReel);
        }
    }

    public void Reset()
    {
        winHighlight.SetActive(false);
    }

    void OnReelTweenComplete(AbstractGoTween tween)
    {
        isSpinning = false;
    }

    void UpdateIcons(float blur)
    {
        for (int i = 0; i < displayedIcons.Count; i++)
        {
            int currentImagePointer = currentImagePointers[i];
            displayedIcons[i].sprite = icons[currentImagePointer];
            displayedIcons[i].materialForRendering.SetFloat("_BlurY", blur);
            // Pointers step backwards with wrap, so 0 becomes icons.Count - 1.
            currentImagePointers[i] = currentImagePointer > 0 ? currentImagePointer - 1 : icons.Count - 1;
        }
    }

    public void HighLightWin(int winningIndex)
    {
        // Lights only when the winner matches the endIndex passed to the latest Spin.
        if (winningIndex == endIndex)
        {
            winHighlight.SetActive(true);
        }
    }

    void OnDestroy()
    {
        // Each release is null-checked because Init may have returned early or Spin may never have
        // run.
        if (reel != null)
        {
            Go.killAllTweensWithTarget(reel.transform);
        }

        if (moveReel != null)
        {
            moveReel.destroy();
        }

        if (spinLoopAudioSource != null)
        {
            spinLoopAudioSource.Stop();
        }
    }
}
