/*
 * Base for reward views: it records that a reward was revealed and notifies any OnReveal
 * subscriber.
 */
using UnityEngine;

public class VictoryRewardView : MonoBehaviour {

	public delegate void RevealDelegate(VictoryRewardView source);
	public event RevealDelegate OnReveal;
	public bool Revealed { get; protected set; }

	public virtual void Reveal() {
		Revealed = true;
		if (OnReveal != null) {
			OnReveal(this);
		}
	}
}
