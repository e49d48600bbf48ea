/*
 * Scales a bar's foreground along x to show a value, either as a percent of 100 or as a fraction
 * of the value given to Init. Init must run first, because it records the full-width scale that
 * every update multiplies. Later Value changes tween to the new width over 0.5 s.
 */
using UnityEngine;

public class DynamicBarView : MonoBehaviour {
  private const float ANIMATION_DURATION = 0.5f;

  public enum Strategy { PERCENT, MAX_VALUE }

  public SpriteRenderer background;
  public SpriteRenderer foreground;

  private Strategy strategy;
  private float initialValue;
  private float internalValue;

  private Vector3 initialForegroundScale;

  //Properties
  public float Value {
    get {
      return this.internalValue;
    }

    set {
      this.internalValue = value;
      this.UpdateForeground(true);
    }
  }

  //Public methods
  public void Init(Strategy strategy, float value) {
    this.strategy = strategy;
    this.initialValue = value;
    this.internalValue = value;
    this.initialForegroundScale = this.foreground.transform.localScale;
    this.UpdateForeground(false);
  }

  //Private methods
  private void UpdateForeground(bool animated) {
    Vector3 newForegroundScale = this.initialForegroundScale;

    switch (this.strategy) {

      case Strategy.MAX_VALUE: {
          // The value is taken relative to the Init value; after Init(200), a value of 50 gives
          // 0.25 of the full width.
          newForegroundScale.x *= this.internalValue / this.initialValue;
          break;
        }

      case Strategy.PERCENT: {
          // A value of 75 gives 0.75 of the full width, whatever was passed to Init.
          newForegroundScale.x *= this.internalValue / 100f;
          break;
        }
    }

    if (!animated) {
      // Init sets the width at once, so the bar starts at the right size without a tween.
      this.foreground.transform.localScale = newForegroundScale;
    } else if (this.foreground != null) {
      GoTween animationScale = this.foreground.transform.scaleTo(ANIMATION_DURATION, newForegroundScale);
      animationScale.easeType = GoEaseType.QuadOut;
    }
  }
}
