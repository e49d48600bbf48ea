/*
 * Shows an integer on the Text component on the same object. SetValue jumps straight to a value,
 * while AnimateTo tweens currentValue with GoKit and rewrites the text on every update.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AnimatingTextValue : MonoBehaviour {
  private Text targetText;
  public float Duration = 1f;

  public int currentValue { get; set; }

  public void Start() {
    targetText = GetComponent<Text>();
    targetText.text = currentValue.ToString();
  }

  public void SetValue(int value) {
    if (targetText != null) {
      targetText.text = value.ToString();
    }

    currentValue = value;
  }

  public void AnimateTo(int targetValue) {
    GoTweenConfig goTweenConfig = new GoTweenConfig();
    // GoKit finds the property by this name string, so renaming currentValue would break the
    // tween.
    goTweenConfig.intProp("currentValue", targetValue);
    goTweenConfig.onUpdate(new System.Action<AbstractGoTween>(OnUpdateHandler));
    Go.to(this, Duration, goTweenConfig);
  }

  private void OnUpdateHandler(AbstractGoTween abstractGoTween) {
    targetText.text = currentValue.ToString();
  }

  public void AnimateTo(int targetValue, float duration) {
    // This overload also changes Duration for every later AnimateTo call.
    Duration = duration;
    AnimateTo(targetValue);
  }
}
