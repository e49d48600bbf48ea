/*
 * Drives the visual for one match-grid cell. It picks the sprite and flash sprite from the item's
 * type, tweens the scale while dragging, falling in and being matched, and attaches pooled
 * particle effects. Init must run whenever an instance is reused, because it clears leftover
 * tweens, colors and effects. The destroy sequence is a tween chain whose first step can pause
 * itself and add the view to a static list shared by all views. A static flag decides whether
 * matched items wait there flashing until ResumeDestroyAnimationOnMatchedItems plays them all on.
 * Mouse presses are sent out as events carrying the item's string form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridItemView : MonoBehaviour
{
	private const float BOUNCE_OFFSET = 5f;

	private static readonly Vector3 SCALE = new Vector3(0.64f, 0.64f, 1f);

	private static readonly Vector3 FLASH_SCALE = new Vector3(0.76f, 0.76f, 1f);

	private static readonly Vector3 DRAG_SCALE = new Vector3(0.76f, 0.76f, 1f);

	private static readonly Vector3 DROP_SCALE = new Vector3(0.3f, 0.3f, 1f);

	/// <summary>
	/// Views whose destroy chain is paused on its first step. The list is shared by every instance
	/// and emptied by ResumeDestroyAnimationOnMatchedItems.
	/// </summary>
	private static List<GridItemView> destroyingItems = new List<GridItemView>();

	/// <summary>
	/// Read when each destroy chain starts its first step, not when the chain is built.
	/// </summary>
	private static bool startFlashAnimationOnMatchedItems = false;

	/// <summary>
	/// The three color steps of the destroy flash on the overlay renderer: to white, to
	/// WHITE_CLEAR, then back to white.
	/// </summary>
	private static GoTweenConfig destroyAnimationTweenConfig0 = new GoTweenConfig().colorProp("color", Color.white, false);

	private static GoTweenConfig destroyAnimationTweenConfig1 = new GoTweenConfig().colorProp("color", ColorUtils.WHITE_CLEAR, false);

	private static GoTweenConfig destroyAnimationTweenConfig2 = new GoTweenConfig().colorProp("color", Color.white, false);

	public SpriteRenderer spriteRenderer;

	public SpriteRenderer flashSpriteRenderer;

	public SpriteRendererWrapper flashSpriteRendererWrapper;

	public int column;

	public int row;

	public GridItem item;

	private PooledParticleSystem effectParticleSystem;

	private GoTweenChain destroyTween;

	private GoTween scaleTween;

	private GoTween flashTween;

	private GoTween flashScaleTween;

	/// <summary>
	/// Destroys any running tweens first so they cannot overwrite the scale and colors set below.
	/// Bombs also get an idle particle effect.
	/// </summary>
	public void Init(GridItem item)
	{
		this.item = item;
		if (scaleTween != null)
		{
			scaleTween.destroy();
			scaleTween = null;
		}
		if (flashTween != null)
		{
			flashTween.destroy();
			flashTween = null;
		}
		if (flashScaleTween != null)
		{
			flashScaleTween.destroy();
			flashScaleTween = null;
		}
		spriteRenderer.color = Color.white;
		flashSpriteRenderer.color = Color.clear;
		ReleaseEffectParticleSystem();
		UpdateAsset();
		base.transform.localScale = SCALE;
		if (item is GridBombItem)
		{
			SetParticleSystem("Battle/BattleGridItemEffectBombIdle", "BattleGridItemEffectBombIdle");
		}
	}

	/// <summary>
	/// Replaces any current effect. The effect is parented to this transform, centred on it, then
	/// moved one unit along its own negative z.
	/// </summary>
	public void SetParticleSystem(string path, string name)
	{
		if (effectParticleSystem != null)
		{
			ReleaseEffectParticleSystem();
		}
		effectParticleSystem = ParticleSystemPool.Instance.GetParticleSystem(path, base.transform, ParticlePoolGroupType.Battle);
		effectParticleSystem.transform.localPosition = Vector3.zero;
		effectParticleSystem.transform.Translate(0f, 0f, -1f);
	}

	public void SetIndexes(int column, int row)
	{
		this.column = column;
		this.row = row;
	}

	/// <summary>
	/// Both tweens run from the given values back to the current ones, so the caller must place the
	/// view at its final position and scale first. Scale recovers in a third of the drop time: a
	/// dropTime of 0.6 gives 0.2 seconds.
	/// </summary>
	public GoTweenFlow FallIn(float fallHeight, float dropTime, GoEaseType moveEaseType, GoEaseType scaleEaseType)
	{
		GoTweenFlow goTweenFlow = new GoTweenFlow();
		GoTween moveTween = base.transform.positionFrom(dropTime, new Vector3(base.transform.position.x, fallHeight, base.transform.position.z));
		moveTween.easeType = moveEaseType;
		GoTween dropScaleTween = base.transform.scaleFrom(dropTime / 3f, DROP_SCALE);
		dropScaleTween.easeType = scaleEaseType;
		goTweenFlow.insert(0f, moveTween);
		goTweenFlow.insert(0f, dropScaleTween);
		return goTweenFlow;
	}

	/// <summary>
	/// Drag feedback. The looping flash is paused rather than destroyed so ScaleDown can resume it,
	/// and the sprite becomes 60% opaque.
	/// </summary>
	public void ScaleUp()
	{
		if (flashScaleTween != null)
		{
			flashScaleTween.pause();
		}
		if (scaleTween != null)
		{
			scaleTween.destroy();
		}
		scaleTween = base.transform.scaleTo(0.25f, DRAG_SCALE);
		scaleTween.easeType = GoEaseType.QuadOut;
		spriteRenderer.color = new Color(1f, 1f, 1f, 0.6f);
	}

	public void ScaleDown()
	{
		if (flashScaleTween != null)
		{
			flashScaleTween.play();
		}
		if (scaleTween != null)
		{
			scaleTween.destroy();
		}
		scaleTween = base.transform.scaleTo(0.25f, SCALE);
		scaleTween.easeType = GoEaseType.QuadOut;
		spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// Stops the flash loop so it cannot fight the destroy scale. The chain lasts 0.1 + 0.1 + 0.15
	/// + 0.1 delay = 0.45 seconds. It is kept in destroyTween so the pause in
	/// OnDestroyAnimationInit and a later resume act on this chain.
	/// </summary>
	public GoTweenChain GetDestroyAnimation()
	{
		StopFlashAnimation();
		GoTweenChain goTweenChain = new GoTweenChain();
		GoTween goTween = Go.to(flashSpriteRendererWrapper, 0.1f, destroyAnimationTweenConfig0);
		GoTween goTween2 = Go.to(flashSpriteRendererWrapper, 0.1f, destroyAnimationTweenConfig1);
		GoTween goTween3 = Go.to(flashSpriteRendererWrapper, 0.15f, destroyAnimationTweenConfig2);
		goTweenChain.append(goTween);
		goTweenChain.append(goTween2);
		goTweenChain.append(goTween3);
		goTweenChain.appendDelay(0.1f);
		goTween.setOnInitHandler(OnDestroyAnimationInit);
		goTween3.setOnCompleteHandler(OnDestroyAnimationComplete);
		destroyTween = goTweenChain;
		return goTweenChain;
	}

	private void OnDestroyAnimationInit(AbstractGoTween tween)
	{
		if (scaleTween != null)
		{
			scaleTween.destroy();
			scaleTween = null;
		}
		// This scale tween is not stored, so nothing in the class cancels it.
		base.transform.scaleTo(0.35f, FLASH_SCALE).easeType = GoEaseType.QuadOut;
		if (startFlashAnimationOnMatchedItems)
		{
			if (!destroyingItems.Contains(this))
			{
				destroyingItems.Add(this);
			}
			// Holds the chain at its first step until ResumeDestroyAnimation plays it.
			destroyTween.pause();
			spriteRenderer.color = Color.white;
			flashSpriteRenderer.color = ColorUtils.WHITE_CLEAR;
			StartFlashAnimation();
		}
	}

	/// <summary>
	/// Picks the effect by type. Element items use their element's suffix, heal items use "Heal"
	/// and bombs use the explode effect; other types get none. Both renderers are then hidden, so
	/// only the effect stays visible.
	/// </summary>
	private void OnDestroyAnimationComplete(AbstractGoTween tween)
	{
		if (destroyingItems.Contains(this))
		{
			destroyingItems.Remove(this);
		}
		string effectSuffix = "Heal";
		if (item._Type == GridItemType.ELEMENT)
		{
			effectSuffix = GameObjectUtils.GetPrefabSuffixForElement((item as GridElementItem).Element);
		}
		if (item._Type == GridItemType.ELEMENT || item._Type == GridItemType.HEAL)
		{
			SetParticleSystem(string.Format("Battle/BattleGridItemEffect{0}", effectSuffix), "BattleGridItemEffect");
		}
		else if (item._Type == GridItemType.BOMB)
		{
			SetParticleSystem("Battle/BattleGridBombExplodeEffect", "BattleGridBombEffect");
		}
		spriteRenderer.color = ColorUtils.WHITE_CLEAR;
		flashSpriteRenderer.color = ColorUtils.WHITE_CLEAR;
	}

	/// <summary>
	/// Swaps the item in place. Any type that is not an element, bombs included, gets the "Heal"
	/// effect. Unlike Init, this leaves the colors and the scale tween as they are.
	/// </summary>
	public void Convert(GridItem item)
	{
		StopFlashAnimation();
		this.item = item;
		string effectSuffix = "Heal";
		if (item._Type == GridItemType.ELEMENT)
		{
			effectSuffix = GameObjectUtils.GetPrefabSuffixForElement((item as GridElementItem).Element);
		}
		SetParticleSystem(string.Format("Battle/BattleGridItemEffect{0}", effectSuffix), "BattleGridItemEffect");
		UpdateAsset();
	}

	public static void SetStartFlashAnimationOnMatchedItems(bool _startFlashAnimationOnMatchedItems)
	{
		startFlashAnimationOnMatchedItems = _startFlashAnimationOnMatchedItems;
	}

	public static void ResumeDestroyAnimationOnMatchedItems()
	{
		foreach (GridItemView destroyingItem in destroyingItems)
		{
			destroyingItem.ResumeDestroyAnimation();
		}
		// Clearing after the loop means each paused view is resumed only once.
		destroyingItems.Clear();
	}

	private void ResumeDestroyAnimation()
	{
		if (destroyTween != null)
		{
			destroyTween.play();
		}
	}

	public void StartFlashAnimation()
	{
		// Starts only if no flash loop is running and the item is not a heal. The loop ping-pongs
		// between the current scale and FLASH_SCALE without end. Because it ignores the time
		// scale, it keeps moving when game time is slowed or stopped.
		if (flashScaleTween == null && item._Type != GridItemType.HEAL)
		{
			flashScaleTween = Go.to(base.transform, 0.5f, new GoTweenConfig().vector3Prop("localScale", FLASH_SCALE).setIterations(-1, GoLoopType.PingPong).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		}
	}

	public void StopFlashAnimation()
	{
		StopFlashScaleAnimation();
	}

	private void StopFlashScaleAnimation()
	{
		if (flashScaleTween != null)
		{
			// Destroying the loop leaves the scale wherever it stopped, so the resting scale is
			// set back.
			base.transform.localScale = SCALE;
			flashScaleTween.destroy();
			flashScaleTween = null;
		}
	}

	public void Release()
	{
		ReleaseEffectParticleSystem();
	}

	private void ReleaseEffectParticleSystem()
	{
		if (effectParticleSystem != null)
		{
			effectParticleSystem.Release();
			effectParticleSystem = null;
		}
	}

	private void UpdateAsset()
	{
		// Every type other than element and bomb uses "board_heal". The flash sprite id is the
		// base id plus "_flash".
		string id = "board_heal";
		switch (item._Type)
		{
		case GridItemType.ELEMENT:
			id = (item as GridElementItem).Element._gameBoardImage.Id;
			break;
		case GridItemType.BOMB:
			id = (item as GridBombItem).Element._gameBoardBombImage.Id;
			break;
		}
		Sprite sprite = TokenAssetManager.LoadAsset<Sprite>(id, true);
		Sprite flashSprite = TokenAssetManager.LoadAsset<Sprite>(id + "_flash", true);
		spriteRenderer.sprite = sprite;
		flashSpriteRenderer.sprite = flashSprite;
	}

	private void OnMouseDown()
	{
		// Sends the item's string form, not the item object itself.
		EventManager.DispatchEvent(this, "GridViewEvent.ITEM_DOWN", new Dictionary<string, object>
		{
			{
				"item",
				item.ToString()
			}
		});
	}

	private void OnMouseUp()
	{
		EventManager.DispatchEvent(this, "GridViewEvent.ITEM_UP", new Dictionary<string, object>
		{
			{
				"item",
				item.ToString()
			}
		});
	}

	private void OnDestroy()
	{
		StopFlashAnimation();
		ReleaseEffectParticleSystem();
	}
}
