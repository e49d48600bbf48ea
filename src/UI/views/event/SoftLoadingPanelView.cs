/*
 * A loading overlay that shows a message, an optional progress bar and an optional random tip over
 * a rotating inner background. A row of bullets fills one by one and then empties. Init stores the
 * flags; with a dark background it fades the background in and starts the animation after half a
 * second, otherwise it starts at once. Each rotation step's completion handler advances the bullet
 * state and schedules the next step, so the loop runs until the panel is destroyed. Hide stops the
 * animation, hides the parts and destroys the panel, after a half-second fade when the background
 * is dark.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoftLoadingPanelView : MonoBehaviour
{
	private const float SPINNER_ROTATION_SPEED = -0.5F;
	
	public Image background;
	public Text textContent;
	public Text textTip;
	public Image innerBackground;
	public RectTransform innerBackgroundRectTransform;
	public Image[] bulletImages;
	public GameObject progressGO;
	public Transform progressFill;

	/// <summary>
	/// Shared by all instances and built once from the SMTip static model. If the model is missing
	/// or empty it stays null, so the next instance's Start tries again.
	/// </summary>
	private static string[] tips;

	private bool darkBackground;
	private bool showProgress;
	private bool showTips;
	private int animationIndex;
	private bool charging = true;
	private Coroutine delayedStartAnimationCoroutine;
	private GoTweenChain tweenChain;
	private GoTween barTween;
	private bool destroyed;
	
	private void Start()
	{
		if (tips == null)
		{
			Dictionary<string, SMTip> tipsDictionary = AppModel.Instance.GetStaticModel<SMTip>();

			if (tipsDictionary != null)
			{
				int tipsCount = tipsDictionary.Count;

				if (tipsCount > 0)
				{
					tips = new string[tipsCount];

					int tipsIndex = 0;

					foreach (SMTip tip in tipsDictionary.Values)
					{
						tips[tipsIndex] = LocalisationManager.Get(tip._locale.Id);
						tipsIndex++;
					}
				}
			}
		}

		for (int i = 0; i < bulletImages.Length; i++)
		{
			bulletImages[i].enabled = false;
		}

		// The progress bar starts empty; SetProgress scales its x toward the requested fill.
		progressFill.localScale = new Vector3(0, 1, 1);
	}

	public void Init(string contentText, bool darkBackground, bool showProgress, bool showTips)
	{
		this.darkBackground = darkBackground;
		this.showProgress = showProgress;
		this.showTips = showTips;
		SetContentText(contentText);
		if (darkBackground)
		{
			background.CrossFadeAlpha(0, 0, false);
			background.CrossFadeAlpha(1, 0.5f, false);
			delayedStartAnimationCoroutine = StartCoroutine(DelayedStartAnimation());
		}
		else
		{
			background.enabled = false;
			StartAnimation();
		}
	}

	public void SetContentText(string contentText)
	{
		// Falls back to the localised "soft_loading" text and then to a literal, so the label is
		// never left empty.
		if (string.IsNullOrEmpty(contentText))
		{
			contentText = LocalisationManager.Get("soft_loading");
			
			if (string.IsNullOrEmpty(contentText))
			{
				contentText = "LOADING";
			}
		}

		textContent.text = contentText;
	}

	/// <summary>
	/// Values above 1 are clamped to 1; other values pass through unchanged. Any bar tween still
	/// running is destroyed before a new 0.5 s linear one starts.
	/// </summary>
	public void SetProgress(float fill)
	{
		DestroyBarTween();
		
		if (fill > 1)
		{
			fill = 1;
		}

		barTween = progressFill.scaleTo(0.5f, new Vector3(fill, 1, 1), false);
		barTween.easeType = GoEaseType.Linear;
		barTween.autoRemoveOnComplete = true;
	}

	private void DestroyBarTween()
	{
		if (barTween != null)
		{
			barTween.destroy();
		}
	}

	private IEnumerator DelayedStartAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		StartAnimation();
	}

	private void StartAnimation()
	{
		if (innerBackground != null)
		{
			if (!string.IsNullOrEmpty(textContent.text))
			{
				textContent.gameObject.SetActive(true);
			}
			innerBackground.gameObject.SetActive(true);

			if (showProgress)
			{
				progressGO.SetActive(true);
			}
			if (showTips)
			{
				textTip.gameObject.SetActive(true);
			}

			Animate();
		}
	}
	
	public void Hide()
	{
		if (delayedStartAnimationCoroutine != null)
		{
			StopCoroutine(delayedStartAnimationCoroutine);
		}

		if (innerBackgroundRectTransform != null)
		{
			Go.killAllTweensWithTarget(innerBackgroundRectTransform);
		}

		textContent.gameObject.SetActive(false);
		textTip.gameObject.SetActive(false);
		innerBackground.gameObject.SetActive(false);
		progressGO.SetActive(false);

		if (darkBackground)
		{
			background.CrossFadeAlpha(0, 0.5f, false);
			// The wait runs on CoroutineManager rather than on this component. The panel is
			// destroyed once the 0.5 s fade has finished.
			CoroutineManager.Instance.ExternalStartCoroutine(DelayedDestroy());
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Animate()
	{
		if (innerBackgroundRectTransform != null)
		{
			// While charging, each step waits 0.5 s and then turns 60 degrees over 0.25 to 0.5 s.
			// While emptying, it waits 0.1 s and turns over 0.15 s.
			float tweenTime = charging ? 0.25f + UnityEngine.Random.value * 0.25f : 0.15f;
			float delayTime = charging ? 0.5f : 0.1f;
			tweenChain = new GoTweenChain();
			GoTween goTween = innerBackgroundRectTransform.localRotationTo(tweenTime, new Vector3(0, 0, innerBackgroundRectTransform.eulerAngles.z - 60), false);
			goTween.easeType = GoEaseType.BackOut;
			tweenChain.appendDelay(delayTime);
			tweenChain.append(goTween);
			tweenChain.setOnCompleteHandler(OnAnimationComplete);
			tweenChain.play();
		}
	}

	private void OnAnimationComplete(AbstractGoTween tween)
	{
		tween.destroy();

		// The chain's handler can still run after OnDestroy, and this check stops it from
		// scheduling another step.
		if (destroyed)
		{
			return;
		}

		// In one cycle, charging steps at index 0 to 4 light bullets 0 to 4, and step 5 only
		// pauses. The index then returns to 0 and the direction flips, and emptying hides bullets
		// 0 to 4 in the same order. bulletImages therefore needs at least five entries. A tip is
		// picked once per cycle, at charging index 1.
		if (charging)
		{
			if (animationIndex == 1 && showTips)
			{
				ShowRandomTip();
			}
			
			if (animationIndex < 5)
			{
				Image image = bulletImages[animationIndex];
				image.CrossFadeAlpha(0, 0, false);
				image.CrossFadeAlpha(1, 0.15f, false);
				image.enabled = true;
			}

			animationIndex++;
			
			if (animationIndex == 6)
			{
				animationIndex = 0;
				charging = false;
			}
		}
		else
		{
			if (animationIndex < 5)
			{
				Image image = bulletImages[animationIndex];
				image.enabled = false;
			}

			animationIndex++;

			if (animationIndex == 6)
			{
				animationIndex = 0;
				charging = true;
			}
		}
		
		Animate();
	}
	
	private IEnumerator DelayedDestroy()
	{
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}

	private void ShowRandomTip()
	{
		if (tips != null &&
			tips.Length > 0)
		{
			textTip.text = tips[Mathf.FloorToInt(UnityEngine.Random.value * tips.Length)];
		}
	}

	private void OnDestroy()
	{
		if (delayedStartAnimationCoroutine != null)
		{
			StopCoroutine(delayedStartAnimationCoroutine);
		}

		DestroyBarTween();
		
		if (tweenChain != null)
		{
			tweenChain.destroy();
		}

		// Read by OnAnimationComplete, which then stops the rotation loop.
		destroyed = true;
	}
}
