/*
 * Drives a 3D reward can that spins in place and, when tapped or opened, plays a reveal. The can
 * rotates back to its start orientation with elastic easing, rattles left and right five times,
 * swells by 10 percent and then dispatches MachineViewEvent.CAN_DROP_TAP. Appear scales the can in
 * from zero, and only after that can the reveal start and the pooled back glow be added. OnDestroy
 * returns the glow and stops the can's tweens. Subclasses can override Start, OnDestroy,
 * DetonateCan and AddBackGlow.
 */
using UnityEngine;

public class CanView : MonoBehaviour {
  private const float RETURN_DURATION = 0.15f;
  private const float SHAKE_DURATION = 0.05f;

  public CanType canType;

  private GoTweenChain rattleTweenChain;
  /// <summary>
  /// The orientation that every reveal rotation returns to or shakes around by 10 degrees.
  /// </summary>
  private Vector3 START_ROTATION = new Vector3(270f, 90f, 0f);

  /// <summary>
  /// Set when the scale-in ends; until then taps and Open are ignored.
  /// </summary>
  protected bool isAppearAnimationComplete;
  protected bool isAnimationComplete;
  /// <summary>
  /// Set when the reveal starts; from then on Update stops the spin and further taps are ignored.
  /// </summary>
  protected bool isRevealAnimationPlaying;

  protected PooledParticleSystem backGlowParticleSystem;

  public event System.Action InFinalPosition;
  public event System.Action<CanView> AppearAnimationComplete;

  //Properties
  public string ContentType {
    get;
    private set;
  }

  public string Content {
    get;
    private set;
  }

  public bool IsInFinalPosition {
    get {
      return this.isAnimationComplete;
    }
  }

  public bool Hidden {
    get;
    set;
  }

  //Core methods
  protected virtual void OnDestroy() {
    this.ReleaseBackGlow();
    this.DestroyShakeTweenChain();
    Go.killAllTweensWithTarget(this.transform);
  }

  protected void ReleaseBackGlow() {
    if (this.backGlowParticleSystem != null) {
      this.backGlowParticleSystem.Release();
    }
  }

  /// <summary>
  /// Turns 1 degree per frame around world up, so the spin speed depends on the frame rate.
  /// </summary>
  void Update() {
    if (!this.isRevealAnimationPlaying) {
      transform.Rotate(Vector3.up, 1f, Space.World);
    }
  }

  /// <summary>
  /// Mouse events need a collider on the can; the guard matches Open.
  /// </summary>
  void OnMouseDown() {
    if (!this.isRevealAnimationPlaying && this.isAppearAnimationComplete) {
      this.PlayReturnAnimation();
    }
  }

  protected virtual void Start() {
  }

  // Custom methods
  public void Init(bool appearImmediately) {
    this.gameObject.SetActive(true);

    if (appearImmediately) {
      this.Hidden = false;
      Appear();
    } else {
      this.Hidden = true;
      this.gameObject.GetComponent<MeshRenderer>().enabled = false;
    }
  }

  public void Appear() {
    this.Hidden = false;
    this.gameObject.GetComponent<MeshRenderer>().enabled = true;

    // Scales the can from zero up to its current scale over 0.4 s; the completion handler then
    // enables reveals and adds the glow.
    GoTween rotateTween = this.transform.scaleFrom(0.4f, Vector3.zero);
    rotateTween.easeType = GoEaseType.QuadOut;
    rotateTween.setOnCompleteHandler((t) => {
      this.isAppearAnimationComplete = true;
      if (this.AppearAnimationComplete != null) {
        this.AppearAnimationComplete(this);
      }
      AddBackGlow();
    });
  }

  public void Open() {
    if (!this.isRevealAnimationPlaying && this.isAppearAnimationComplete) {
      this.PlayReturnAnimation();
    }
  }

  public void AddContent(string type, string amount) {
    this.ContentType = type;
    this.Content = amount;
  }

  private void PlayReturnAnimation() {
    this.isRevealAnimationPlaying = true;

    Go.to(this.gameObject.transform, 0.75f, new GoTweenConfig()
          .localRotation(new Vector3(this.START_ROTATION.x, this.START_ROTATION.y, 0f))
          .setEaseType(GoEaseType.ElasticOut)
          .onComplete(this.PlayShakeAnimation));
  }

  private void PlayShakeAnimation(AbstractGoTween tween) {
    tween.destroy();

    AudioManager.Instance.PlayEffect("sfx_victory_shake_can");

    // One iteration turns left and then right, 0.05 s each, and it runs five times, so the rattle
    // lasts about 0.5 s before the can detonates.
    GoTweenCollectionConfig goTweenCollectionConfig = new GoTweenCollectionConfig()
        .onComplete(this.OnShakeTweenComplete)
        .setIterations(5, GoLoopType.RestartFromBeginning);

    this.rattleTweenChain = new GoTweenChain(goTweenCollectionConfig);

    GoTween animationLeft = Go.to(this.gameObject.transform, CanView.SHAKE_DURATION, new GoTweenConfig().localRotation(new Vector3(this.START_ROTATION.x + 10, this.START_ROTATION.y + 10, 0f)));

    GoTween animationRight = Go.to(this.gameObject.transform, CanView.SHAKE_DURATION, new GoTweenConfig().localRotation(new Vector3(this.START_ROTATION.x - 10, this.START_ROTATION.y - 10, 0f)));

    this.rattleTweenChain.append(animationLeft);
    this.rattleTweenChain.append(animationRight);

    this.rattleTweenChain.play();
  }

  private void OnShakeTweenComplete(AbstractGoTween tween) {
    tween.destroy();
    this.DetonateCan();
  }

  protected virtual void DetonateCan() {
    // Over 0.15 s the can grows to 1.1 times its current scale and rotates back to the start
    // orientation; DestroyCan only dispatches the event and does not destroy the object.
    Go.to(this.gameObject.transform, RETURN_DURATION, new GoTweenConfig()
          .scale(new Vector3(
              this.transform.localScale.x * 1.1f,
              this.transform.localScale.y * 1.1f,
              this.transform.localScale.z * 1.1f
              ))
          .localRotation(new Vector3(this.START_ROTATION.x, this.START_ROTATION.y, 0f))
          .setEaseType(GoEaseType.SineIn)
          .onComplete(this.DestroyCan));
  }

  private void DestroyCan(AbstractGoTween tween) {
    tween.destroy();
    EventManager.DispatchEvent(this, "MachineViewEvent.CAN_DROP_TAP");
  }

  private void DestroyShakeTweenChain() {
    if (this.rattleTweenChain != null) {
      this.rattleTweenChain.destroy();
    }
  }

  protected void OnInFinalPosition() {
    if (this.InFinalPosition != null) {
      this.InFinalPosition();
    }
  }

  protected virtual void AddBackGlow() {
    this.backGlowParticleSystem = ParticleSystemPool.Instance.GetParticleSystem("Shared/CanBackGlow", this.transform.parent, ParticlePoolGroupType.VictoryPanel);
    this.backGlowParticleSystem.gameObject.SetLayerRecursively(this.gameObject.layer);
    // The glow is spawned under the can's parent, on the can's layer, and placed 1 unit further
    // along z.
    this.backGlowParticleSystem.transform.position = this.transform.position + new Vector3(0f, 0f, 1f);

    // A hidden can keeps its glow inactive.
    if (this.Hidden) {
      this.backGlowParticleSystem.gameObject.SetActive(false);
    }
  }
}
