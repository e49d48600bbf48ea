/*
 * Shows an oil reward as a "+N" label. On reveal it activates itself and pops in from zero to full
 * scale over 0.3 seconds.
 */
using UnityEngine;
using Pellabex.Framework;
using UnityEngine.UI;

public class VictoryOilView : MonoBehaviour {

	[SerializeField] private Text amountText;

	public void SetOilAmount(int amount) {
		amountText.text = "+" + amount;
	}

	public void Reveal() {
		gameObject.SetActive(true);

		transform.localScale = Vector3.zero;

		GoTween tween = transform.scaleTo(0.3f, Vector3.one);
		tween.easeType = GoEaseType.BackOut;
		tween.setOnCompleteHandler(OnScaleTweenComplete);
	}

	private void OnScaleTweenComplete(AbstractGoTween tween) {
		// The tween is destroyed once it finishes.
		tween.destroy();
	}
}
