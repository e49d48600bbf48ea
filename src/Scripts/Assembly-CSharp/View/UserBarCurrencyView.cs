/*
 * Drives one currency display in the user bar: a label showing the amount and an icon that can act
 * as a shop button. Reveal plays an intro in which the icon swells and then settles, with the
 * label appearing and particles firing between the two steps. SetValue updates the label and
 * pulses the icon on later changes. Enable and Disable gate the icon button on tutorial progress
 * and the current app state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserBarCurrencyView : MonoBehaviour {
	
#region Inspector Settings
	[SerializeField]
	private Text labelText;
	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private ParticleSystem fireworksParticleSystem;
	[SerializeField]
	private ScaleAnimationSetting outAnimationSetting;
	[SerializeField]
	private AnimationSetting inAnimationSetting;
	[SerializeField]
	private ScaleAnimationSetting valueChangeAnimationSetting;

#endregion
	
#region Data
	/// <summary>
	/// int.MinValue marks that no value has been set yet, so the first SetValue is never animated.
	/// </summary>
	private int currentValue = int.MinValue;

#endregion

#region Initialisation
	private void Awake()
	{
		// Kept hidden until the reveal turns it on.
		fireworksParticleSystem.gameObject.SetActive(false);
	}

#endregion

#region Reveal Animation
	public void Reveal()
	{
		labelText.gameObject.SetActive(false);
		iconImage.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
		
		var outTween = iconImage.transform.scaleTo(outAnimationSetting.duration, outAnimationSetting.targetScale);
		outTween.easeType = outAnimationSetting.easeType;
		// Runs between the two chained tweens, when the icon reaches its outer scale.
		outTween.setOnCompleteHandler(OnOutAnimationComplete);
		var inTween1 = iconImage.transform.scaleTo(inAnimationSetting.duration, Vector3.one);
		inTween1.easeType = inAnimationSetting.easeType;
		
		var tweenChain = new GoTweenChain();
		tweenChain.append(outTween);
		tweenChain.append(inTween1);
		tweenChain.play();
	}
	
	private void OnOutAnimationComplete(AbstractGoTween tween)
	{
		labelText.gameObject.SetActive(true);
		fireworksParticleSystem.gameObject.SetActive(true);
		fireworksParticleSystem.Play(true);
	}

#endregion

#region Show/Hide
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

#endregion
	
#region State Management
	public void Disable()
	{
		var button = iconImage.GetComponent< Button >();
		
		if (button != null)
		{
			ViewUtils.SetButtonInteractable(button, false, false);
		}
	}

	public void Enable()
	{
		var button = iconImage.GetComponent<Button>();
		
		if (button != null)
		{
			var user = AppModel.Instance._User;
			
			// The icon is interactive only with a user present, the tutorial complete and a scene
			// other than the shop, the same conditions OnIconButtonClick checks before loading the
			// shop.
			if (user != null && user.TutorialComplete && App.Instance.State != AppState.SHOP_SCENE)
			{
				ViewUtils.SetButtonInteractable(button, true, false);
			}
			else
			{
				ViewUtils.SetButtonInteractable(button, false, false);
			}
		}
	}
	
	public void SetValue(int num, bool animated = true)
	{
		// Skips repeated values so an unchanged amount does not restart the pulse.
		if (currentValue == num)
		{
			return;
		}
		
		labelText.text = num.ToKiloFormat();
		
		if (currentValue != int.MinValue && animated)
		{
			var tween = new GoTweenConfig();
			// PingPong with two iterations scales the icon to the target scale and then back to
			// where it started.
			tween.loopType = GoLoopType.PingPong;
			tween.iterations = 2;
			tween.scale(valueChangeAnimationSetting.targetScale);
			tween.easeType = valueChangeAnimationSetting.easeType;
			Go.to(iconImage.transform, valueChangeAnimationSetting.duration, tween);
		}
		
		currentValue = num;
	}

#endregion
	
#region Callback Handlers
	public void OnIconButtonClick()
	{
		if (AppModel.Instance._User.TutorialComplete && App.Instance.State != AppState.SHOP_SCENE)
		{
			App.Instance.TryLoadSceneRequestDispatch(Scene.SHOP);
		}
	}

#endregion
}
