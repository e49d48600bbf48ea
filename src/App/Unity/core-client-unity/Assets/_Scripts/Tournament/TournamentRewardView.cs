/*
 * Draws one reward tier in the tournament track: score, reward names, first reward icon, and a
 * progress bubble and pipe whose heights are fractions of their designed size. Init records those
 * full sizes, then collapses both to zero height. The final heights are set at once when not
 * animated, or are tweened later by the chain from GetInitTween. The link graphic appears once
 * progress0 reaches exactly 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentRewardView : MonoBehaviour {
	public enum TIER_POSITION
	{
	    TOP,
	    BOTTOM,
	    MIDDLE
	}

	public const float FILL_DURATION = 0.5f;

	public Text textScore;
	public Text textContent;
	public GameObject goldenBackground;
	public Image icon;
	public RectTransform bubble;
	public RectTransform pipe;
	public GameObject link;

	/// <summary>
	/// position, progress0 and progress1 are stored by Init for GetInitTween to use. Which graphic
	/// each progress value drives depends on the position.
	/// </summary>
	private TIER_POSITION position;
	private float progress0;
	private float progress1;

	/// <summary>
	/// Full designed sizes captured in Init before zeroing. Init must run only once, or it would
	/// capture the zeroed heights.
	/// </summary>
	private Vector2 bubbleSizeDelta;
	private Vector2 pipeSizeDelta;

	public void Init(SMTournamentReward reward, TIER_POSITION position, float progress0, float progress1, bool animated) {
		this.position = position;
		this.progress0 = progress0;
		this.progress1 = progress1;

		// Score
		textScore.text = reward.score.ToString();

		//Content
		textContent.text = GetTextContent(reward);

		// Golden background
		goldenBackground.SetActive(position == TIER_POSITION.TOP);

		// Icon
		if (reward._reward != null && reward._reward.Length > 0) {
			SMGiftItem giftItem = reward._reward[0];
			if (giftItem._image != null) {
				icon.sprite = TokenAssetManager.LoadAsset<Sprite>(giftItem._image.Id);
				// The icon is sized to the sprite's own pixel rect.
				icon.GetComponent<RectTransform>().sizeDelta = new Vector2(icon.sprite.rect.width, icon.sprite.rect.height);
			}
			else {
				icon.gameObject.SetActive(false);
			}
		}
		else {
			icon.gameObject.SetActive(false);
		}

		// Link
		link.SetActive(false);

		// Graphics with zero progress are hidden. BOTTOM ties progress0 to the bubble and
		// progress1 to the pipe, while TOP reverses this. MIDDLE has only a pipe, which is hidden
		// when both progress values are zero.
		switch (position) {
		case TIER_POSITION.BOTTOM:
			if (progress0 == 0f) {
				bubble.gameObject.SetActive(false);
			}
			if (progress1 == 0f) {
				pipe.gameObject.SetActive(false);
			}
			break;
	    case TIER_POSITION.MIDDLE:
			if (progress0 == 0f && progress1 == 0f) {
				pipe.gameObject.SetActive(false);
			}
			break;
		case TIER_POSITION.TOP:
			if (progress0 == 0f) {
				pipe.gameObject.SetActive(false);
			}
			if (progress1 == 0f) {
				bubble.gameObject.SetActive(false);
			}
			break;
		}

		if (bubble != null) {
			bubbleSizeDelta = bubble.sizeDelta;
			bubble.sizeDelta = new Vector2(bubbleSizeDelta.x, 0f);	
		}

		pipeSizeDelta = pipe.sizeDelta;
		pipe.sizeDelta = new Vector2(pipeSizeDelta.x, 0f);

		if (animated == false) {
			switch (position) {
			case TIER_POSITION.BOTTOM:
				bubble.sizeDelta = new Vector2(bubbleSizeDelta.x, bubbleSizeDelta.y * progress0);
				pipe.sizeDelta = new Vector2(pipeSizeDelta.x, pipeSizeDelta.y * progress1);
				break;
			case TIER_POSITION.MIDDLE:
				// A middle pipe is always at least half full. For example, progress1 0.4 gives 0.5
				// + 0.2, which is 0.7 of full height.
				pipe.sizeDelta = new Vector2(pipeSizeDelta.x, pipeSizeDelta.y * (0.5f + progress1 / 2f));
				break;
			case TIER_POSITION.TOP:
				pipe.sizeDelta = new Vector2(pipeSizeDelta.x, pipeSizeDelta.y * progress0);
				bubble.sizeDelta = new Vector2(bubbleSizeDelta.x, bubbleSizeDelta.y * progress1);
				break;
			}

			link.SetActive(progress0 == 1f);
		}
	}

	/// <summary>
	/// Joins the localised names of every reward item with newlines, with no trailing newline.
	/// Returns an empty string when the reward list is null.
	/// </summary>
	public string GetTextContent(SMTournamentReward reward) {
		string textContent = string.Empty;
		if (reward._reward != null) {
			for (int i = 0; i < reward._reward.Length; ++i) {
				textContent += LocalisationManager.Get(reward._reward[i]._nameKey.Id);
				if (i != reward._reward.Length - 1) {
					textContent += "\n";
				}
			}
		}
		return textContent;
	}

	/// <summary>
	/// Builds a two-step chain that runs in order, filling the first graphic and then the second,
	/// 0.5 s each. For MIDDLE, both steps act on the pipe: first up to half times progress0, then
	/// up to 0.5 + progress1/2. Must be called after Init, which stores the full sizes.
	/// </summary>
	public AbstractGoTween GetInitTween() {
		GoTweenChain chain = new GoTweenChain();

		GoTween tween0 = null;
		GoTween tween1 = null;
		switch (position) {
		case TIER_POSITION.BOTTOM:
			tween0 = Go.to(bubble, FILL_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(bubbleSizeDelta.x, bubbleSizeDelta.y * progress0)).setEaseType(GoEaseType.QuadOut));
			tween1 = Go.to(pipe, FILL_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(pipeSizeDelta.x, pipeSizeDelta.y * progress1)).setEaseType(GoEaseType.QuadOut));
			break;
		case TIER_POSITION.MIDDLE:
			tween0 = Go.to(pipe, FILL_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(pipeSizeDelta.x, pipeSizeDelta.y / 2f * progress0)).setEaseType(GoEaseType.QuadOut));
			tween1 = Go.to(pipe, FILL_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(pipeSizeDelta.x, pipeSizeDelta.y * (0.5f + progress1 / 2f))).setEaseType(GoEaseType.QuadOut));
			break;
		case TIER_POSITION.TOP:
			tween0 = Go.to(pipe, FILL_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(pipeSizeDelta.x, pipeSizeDelta.y * progress0)).setEaseType(GoEaseType.QuadOut));
			tween1 = Go.to(bubble, FILL_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(bubbleSizeDelta.x, bubbleSizeDelta.y * progress1)).setEaseType(GoEaseType.QuadOut));
			break;
		}

		// The handler is set on the chain, so it runs after both steps, not after the first.
		chain.setOnCompleteHandler(OnTween0Complete);
		chain.append(tween0);
		chain.append(tween1);
		return chain;
	}

	private void OnTween0Complete(AbstractGoTween tween) {
		AudioManager.Instance.PlayEffect("sfx_stamp");
		link.SetActive(progress0 == 1f);
	}
}
