/*
 * Runs an endless drifting background with a lens flare and toggles the bird particles, lens flare
 * and login button. Init places the background at its right-hand start and builds two tween
 * chains. Each chain moves its target across for 20 s and back for 20 s. When a chain completes,
 * its handler destroys it and builds a new one, so the motion loops until OnDestroy destroys both.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainView : MonoBehaviour {

    public Image background;
    public GameObject lensFlare;
	public ParticleSystem birdParticleSystem;
	public Button facebookLoginButton;

	/// <summary>
	/// The background swings between x = −40 and 40; the lens flare uses x = 0.5 and −0.5, so it
	/// moves against the background.
	/// </summary>
	private static readonly Vector3 BG_POSITION_LEFT = new Vector3(-40f, 0f, 0f);
	private static readonly Vector3 BG_POSITION_RIGHT = new Vector3(40f, 0f, 0f);
	private static readonly Vector3 BG_ROTATION_RIGHT = new Vector3(0f, 0f, 2f);
	private static readonly Vector3 BG_ROTATION_LEFT = new Vector3(0f, 0f, 358f);
	private static readonly Vector3 LF_POSITION_LEFT = new Vector3(0.5f, 3.21f, 0f);
	private static readonly Vector3 LF_POSITION_RIGHT = new Vector3(-0.5f, 3.21f, 0f);
	private static readonly float SCROLL_DURATION = 20f;
	/// <summary>
	/// Each tilt runs 1 s shorter than a pass and starts half a second in, ending half a second
	/// before the pass does.
	/// </summary>
	private static readonly float ROTATION_TIME_MARGIN = 1f;

	private GoTweenChain bgTweenChain;
	private GoTweenChain lfTweenChain;

	/// <summary>
	/// Read each time the background chain is rebuilt, so a change shows from the next 40 s cycle.
	/// </summary>
	public bool rotationEnabled;

	void Start()
	{
		Init();
	} 

	public void Init()
	{
		// Only the background start is set; the lens flare starts from wherever it already is.
		background.transform.localPosition = BG_POSITION_RIGHT;

        CreateBackgroundTween();
        CreateLensFlareTween();
    }

    private void CreateBackgroundTween()
    {
		bgTweenChain = new GoTweenChain();

		var tweenFlow = new GoTweenFlow();
		// Despite its name, this tween moves the background to BG_POSITION_LEFT; bgMoveLeft moves
		// it back.
		var bgMoveRight = background.transform.localPositionTo(SCROLL_DURATION, BG_POSITION_LEFT, false);
		bgMoveRight.easeType = GoEaseType.Linear;
		var bgMoveLeft = background.transform.localPositionTo(SCROLL_DURATION, BG_POSITION_RIGHT, false);
		bgMoveLeft.easeType = GoEaseType.Linear;

		if (rotationEnabled)
		{
			var bgRotateRight = background.transform.localRotationTo(SCROLL_DURATION - ROTATION_TIME_MARGIN, BG_ROTATION_RIGHT, false);
			bgMoveRight.easeType = GoEaseType.Linear;
			var bgRotateLeft = background.transform.localRotationTo(SCROLL_DURATION - ROTATION_TIME_MARGIN, BG_ROTATION_LEFT, false);
			bgMoveLeft.easeType = GoEaseType.Linear;
			// Tilts to 2 degrees from 0.5 s to 19.5 s, then to 358 degrees from 20.5 s to 39.5 s.
			tweenFlow.insert(ROTATION_TIME_MARGIN / 2, bgRotateRight);
			tweenFlow.insert(SCROLL_DURATION + (ROTATION_TIME_MARGIN / 2), bgRotateLeft);
		}

		tweenFlow.insert(0f, bgMoveRight);
		// The return starts at 20 s, right as the first pass ends, for a 40 s flow.
		tweenFlow.insert(SCROLL_DURATION, bgMoveLeft);
		bgTweenChain.append(tweenFlow);

		// Set the completion handler and play!
		bgTweenChain.setOnCompleteHandler(OnBGMovementComplete);
		// On completion, OnBGMovementComplete builds and plays a fresh chain, keeping the loop
		// going.
		bgTweenChain.play();
    }

    private void CreateLensFlareTween()
    {
		lfTweenChain = new GoTweenChain();

		var tweenFlow = new GoTweenFlow();
		var lfMoveRight = lensFlare.transform.localPositionTo(SCROLL_DURATION, LF_POSITION_LEFT, false);
		lfMoveRight.easeType = GoEaseType.Linear;
		var lfMoveLeft = lensFlare.transform.localPositionTo(SCROLL_DURATION, LF_POSITION_RIGHT, false);
		lfMoveLeft.easeType = GoEaseType.Linear;

		tweenFlow.insert(0f, lfMoveRight);
		// The lens flare runs the same 20 s out and back as the background, without any tilt.
		tweenFlow.insert(SCROLL_DURATION, lfMoveLeft);
		lfTweenChain.append(tweenFlow);

		// Set the completion handler and play!
		lfTweenChain.setOnCompleteHandler(OnLFMovementComplete);
		lfTweenChain.play();

	}

	private void OnBGMovementComplete(AbstractGoTween tween)
	{
		tween.destroy();
		// Destroys the finished chain before starting a new one, so only one runs per target.
		CreateBackgroundTween();
	}

	private void OnLFMovementComplete(AbstractGoTween tween)
	{
		tween.destroy();
		CreateLensFlareTween();
	}

	private void OnDestroy()
	{
		lfTweenChain.destroy();
		bgTweenChain.destroy();
	}

	public void ShowEffects()
    {
		lensFlare.gameObject.SetActive(true);
		// Passing true also plays and, in HideEffects, stops child particle systems.
		birdParticleSystem.Play(true);
	}

    public void HideEffects()
    {
		lensFlare.gameObject.SetActive(false);
		birdParticleSystem.Stop(true);
		// Clearing after Stop removes birds already in flight, not just new emission.
		birdParticleSystem.Clear(true);
    }

	public void ShowFacebookLoginButton()
	{
		facebookLoginButton.gameObject.SetActive(true);
	}

	public void HideFacebookLoginButton()
	{
		facebookLoginButton.gameObject.SetActive(false);
	}
}
