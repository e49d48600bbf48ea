/*
 * A tappable pack that, when pressed, plays the action sound and queues the pack-reveal sound half
 * a second later.
 */
using UnityEngine;

public class VictoryPackView : MonoBehaviour {
	public System.Action OnComplete;

	public void Init() {

	}

	private void OnMouseDown() {
		AudioManager.Instance.PlayEffect("sfx_action", false);
		AudioManager.Instance.Execute(new PlayDelayed(AudioChannel.Effects, "sfx_pack_reveal", 0.5f));
	}

	private void OnMouseUp() {
	}
}
