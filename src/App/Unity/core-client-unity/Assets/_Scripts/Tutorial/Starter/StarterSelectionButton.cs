/*
 * Shows one starter-outlaw choice: it loads the background and element sprites, and for
 * left-aligned starters mirrors the element image and name across the X axis and aligns the name
 * lower-left. A click reports back the index given in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StarterSelectionButton : MonoBehaviour {
	public Image backgroundImage;
	public Image elementImage;
	public Text textName;

	private int index;
	private Action<int> onOutlawSelected;

	public void Init(int index, SMStarterOutlaw starterOutlaw, Action<int> outlawSelectedCallback) {
		this.index = index;
		onOutlawSelected = outlawSelectedCallback;

		InitBackgroundImage(starterOutlaw);
		InitElementImage(starterOutlaw);
		InitOutlawName(starterOutlaw, starterOutlaw._outlaw._nameKey.Id);
	}

	private void InitBackgroundImage(SMStarterOutlaw starterOutlaw) {
		backgroundImage.sprite = TokenAssetManager.LoadAsset<Sprite>(starterOutlaw._backgroundImage.Id);
	}

	private void InitElementImage(SMStarterOutlaw starterOutlaw) {
		elementImage.sprite = TokenAssetManager.LoadAsset<Sprite>(starterOutlaw._outlaw._element._largeImage.Id);
		elementImage.GetComponent<RectTransform>().sizeDelta = new Vector2(elementImage.sprite.rect.width, elementImage.sprite.rect.height);
		if (starterOutlaw.isLeftAligned) {
			Mirror(elementImage.rectTransform);
		}
	}

	private void InitOutlawName(SMStarterOutlaw starterOutlaw, string nameKey) {
		textName.alignment = starterOutlaw.isLeftAligned ? TextAnchor.LowerLeft : TextAnchor.LowerRight;
		textName.text = LocalisationManager.Get(nameKey);
		if (starterOutlaw.isLeftAligned) {
			Mirror(textName.rectTransform);
		}
	}

	/// <summary>
	/// Negates only the anchored X. For example, an anchored X of 120 becomes -120, while Y is
	/// unchanged.
	/// </summary>
	private void Mirror(RectTransform rectTransform) {
		Vector2 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.x *= -1f;
		rectTransform.anchoredPosition = anchoredPosition;
	}

	public void Disable() {
		ViewUtils.SetButtonInteractable(GetComponent<Button>(), false);
	}

	/// <summary>
	/// Does nothing when no callback was supplied.
	/// </summary>
	public void OnClick() {
		if (onOutlawSelected != null) {
			onOutlawSelected(index);
		}
	}
}
