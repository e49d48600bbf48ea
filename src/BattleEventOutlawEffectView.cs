/*
 * Pops a banner in after a half-second delay with a bounce, holds it for 1.5 seconds, shrinks it
 * over 0.25 seconds, then destroys the tween chain and the object.
 */
using UnityEngine;

public class BattleEventOutlawEffectView : MonoBehaviour {

	public void Init(string text) {
		GoTween scaleInTween = GoKitTweenExtensions.scaleFrom(transform, .5f, Vector3.zero);
		scaleInTween.easeType = GoEaseType.BounceOut;
		GoTween scaleOutTween = GoKitTweenExtensions.scaleTo(transform, .25f, Vector3.zero);
		scaleOutTween.easeType = GoEaseType.QuadOut;
		GoTweenChain tweenChain = new GoTweenChain();
		tweenChain.appendDelay(.5f);
		tweenChain.append(scaleInTween);
		tweenChain.appendDelay(1.5f);
		tweenChain.append(scaleOutTween);
		tweenChain.setOnCompleteHandler(OnTweenChainComplete);
		tweenChain.play();
	}

    private void OnTweenChainComplete(AbstractGoTween tween) {
		tween.destroy();
		Destroy(gameObject);
	}
}
