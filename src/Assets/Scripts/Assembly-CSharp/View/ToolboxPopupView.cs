/*
 * Shows a context menu over a chosen UI object. The object is lifted into this popup above a
 * fading blackout, and a vertical column of option buttons flies out beside it. Init builds the
 * buttons from prefab definitions, and SetTargetObject and SetContainer supply the object and the
 * area the column must stay inside. CalculationPosition then measures, places and animates
 * everything in. A button press or blackout press dispatches an event through EventManager and
 * calls Close, which puts the target back where it was, animates the buttons back and destroys the
 * popup once every button has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pellabex.UI;
using Pellabex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ToolboxPopUpView : MonoBehaviour {

#region Nested Types

	/// <summary>
	/// Pairs a button type with the prefab that is instantiated for it; instances are filled in
	/// through the Inspector.
	/// </summary>
	[Serializable]
	public class ButtonDefinition
	{
		public ButtonType type;
		public GameObject prefab;
	}

	public enum ButtonType
	{
		Forge,
		Mutate,
		Sell
	}

	public enum ButtonDirection
	{
		Left,
		Right
	}

#endregion

#region Inspector Settings

	[SerializeField]
	private Image blackout;
	[SerializeField]
	private RectTransform buttonContainer;
	[SerializeField]
	private float offset = 130.0f;
	[SerializeField]
	private AnimationSetting buttonAnimationInSetting;
	[SerializeField]
	private AnimationSetting buttonAnimationOutSetting;
	[SerializeField]
	private float blackoutFadeDuration;
	/// <summary>
	/// Looked up by type in Init: only the first definition with a matching type is used, and a
	/// type with no definition gets no button.
	/// </summary>
	[SerializeField]
	private List<ButtonDefinition> buttonTypes;

#endregion

#region Events

	public string Id { get; private set; }
	public object CustomData { get; set; }

	public Action<ToolboxPopUpView> OnClosing;
	public Action<ToolboxPopUpView> OnClosed;
	public Action<ToolboxPopUpView> OnOpened;

#endregion

#region Data

	/// <summary>
	/// Reset to Left by each CalculationPosition call and switched to Right when the column would
	/// cross the allowed area's left edge.
	/// </summary>
	[NonSerialized]
	public ButtonDirection buttonDirection = ButtonDirection.Left;
	[NonSerialized]
	public GameObject target;

#endregion

#region Properties

	private RectTransform rectTransform;
	/// <summary>
	/// Bounds of the allowed area relative to its root canvas; they stay zero-sized until
	/// SetContainer measures them.
	/// </summary>
	private Bounds containerBounds;
	private Transform targetPreviousParent;
	private int targetSiblingIndex;
	/// <summary>
	/// The point the buttons start from when opening, kept so closing sends them back to that same
	/// point.
	/// </summary>
	private Vector2 sourceAnchoredPosition;
	private List<RectTransform> buttons;
	/// <summary>
	/// Set by the first Close call so later calls return at once while the exit animation runs.
	/// </summary>
	private bool closing;
	private Vector3 targetPreviousScale;
	private Vector3 targetPreviousLocalPosition;

#endregion

#region Initialisation

	private void Awake()
	{
		rectTransform = transform.GetComponent<RectTransform>();
		buttons = new List<RectTransform>();
	}

	/// <summary>
	/// Expects buttonIds to have at least as many entries as buttonTypes, paired by index. Buttons
	/// are added in list order, which becomes their bottom-to-top order in the column. Awake must
	/// have run first so the buttons list exists.
	/// </summary>
	public void Init(string id, List<string> buttonIds, List<ButtonType> buttonTypes)
	{
		Id = id;

		for (int i = 0; i < buttonTypes.Count; i++)
		{
			var buttonType = buttonTypes[i];
			var buttonId = buttonIds[i];
			
			var definition = this.buttonTypes.FirstOrDefault(b => b.type == buttonType);
			
			if (definition != null)
			{
				var button = GameObjectUtils.InstantiatePrefab(definition.prefab, buttonIds[i], buttonContainer);
				
				// Captures the local buttonId rather than the loop index, so each listener reports
				// its own id.
				button.GetComponent< UnityEngine.UI.Button >().onClick.AddListener( delegate { OnButtonClick(buttonId); });
				
				buttons.Add(button.GetComponent<RectTransform>());
			}
		}
	}

	public void SetTargetObject(GameObject targetGameObject)
	{
		this.target = targetGameObject;
	}

	public void SetContainer(GameObject containerGameObject)
	{
		// Measures only while the extents are still zero, so later calls keep the first
		// container's bounds.
		if (containerBounds.extents == Vector3.zero)
		{
			var rootCanvas = GameObjectUtils.GetParentCanvasGameObject(containerGameObject);
			containerBounds = RectTransformUtils.CalculateRelativeRectTransformBounds(rootCanvas.transform, containerGameObject.transform, false);
		}
	}
	
#endregion

#region Scaling

	private void AnimateButtonsIn(Vector2 anchoredPosition)
	{
		sourceAnchoredPosition = anchoredPosition;
		
		if (buttons.Count == 0)
		{
			OnOpenComplete();
			return;
		}
		
		// Centres the column on the container: with 3 buttons and an offset of 130, the slots are
		// at y -130, 0 and 130.
		float yPos = -((buttons.Count - 1) * offset * 0.5f);
		
		for (int i = 0; i < buttons.Count; i++)
		{
			var button = buttons[i];
			// Each button starts collapsed at the source point and grows while moving to its slot.
			button.anchoredPosition = anchoredPosition;
			button.localScale = Vector3.zero;
			
			var tween1 = button.anchoredPositionTo(buttonAnimationInSetting.duration, new Vector2(0.0f, yPos));
			tween1.easeType = buttonAnimationInSetting.easeType;
			var tween2 = button.scaleTo(buttonAnimationInSetting.duration, Vector3.one);
			tween2.easeType = buttonAnimationInSetting.easeType;
			
			var flow = new GoTweenFlow();
			flow.insert(0.0f, tween1);
			flow.insert(0.0f, tween2);
			flow.setOnCompleteHandler(tween => { OnOpenComplete(); tween.destroy(); });
			flow.play();
			
			// Snaps the image fully transparent, then fades it to opaque over the tween's
			// duration.
			button.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, false);
			button.GetComponent<Image>().CrossFadeAlpha(1.0f, buttonAnimationInSetting.duration, false);
			
			yPos += offset;
		}
	}

	private void AnimateButtonsOut()
	{
		if (buttons.Count == 0)
		{
			OnCloseComplete();
			return;
		}
		
		// Counts the flows still running, so OnCloseComplete, which destroys the popup, runs only
		// after the last button finishes.
		int remaining = buttons.Count;
		
		foreach (var button in buttons)
		{
			var tween1 = button.anchoredPositionTo(buttonAnimationOutSetting.duration, sourceAnchoredPosition);
			tween1.easeType = buttonAnimationOutSetting.easeType;
			var tween2 = button.scaleTo(buttonAnimationOutSetting.duration, Vector3.zero);
			tween2.easeType = buttonAnimationOutSetting.easeType;
			
			var flow = new GoTweenFlow();
			flow.insert(0.0f, tween1);
			flow.insert(0.0f, tween2);
			flow.setOnCompleteHandler(tween => { if (--remaining == 0) OnCloseComplete(); tween.destroy(); });
			flow.play();
			
			button.GetComponent<Image>().CrossFadeAlpha(0.0f, buttonAnimationOutSetting.duration, false);
		}
	}

	private void OnOpenComplete()
	{
		if (OnOpened != null)
		{
			OnOpened(this);
		}
	}

	private void OnCloseComplete()
	{
		if (OnClosed != null)
		{
			OnClosed(this);
		}
		
		// Destroys the whole popup, so nothing here should run after OnClosed.
		Dispose();
	}

#endregion

#region Arranging

	/// <summary>
	/// Places the buttons at their final slots at once, using the same spacing as AnimateButtonsIn,
	/// so the container can be measured before the animation starts.
	/// </summary>
	private void ArrangeButtons()
	{
		float yPos = -((buttons.Count - 1) * offset * 0.5f);
		
		for (int i = 0; i < buttons.Count; i++)
		{
			var button = buttons[i];
			var pos = button.anchoredPosition;
			pos.x = 0;
			pos.y = yPos;
			button.anchoredPosition = pos;
			yPos += offset;
		}
	}

#endregion

#region Disposal

	private void Dispose()
	{
		Destroy(gameObject);
	}

#endregion

#region Positioning

	/// <summary>
	/// Requires Init, SetTargetObject and SetContainer to have run first. Saves the target's
	/// parent, sibling index, local position and scale so Close can restore them. It then reparents
	/// the target into this popup so the target draws above the blackout.
	/// </summary>
	public void CalculationPosition()
	{
		ArrangeButtons();
		
		targetPreviousLocalPosition = target.transform.localPosition;
		targetPreviousScale = target.transform.localScale;
		
		targetPreviousParent = target.transform.parent;
		targetSiblingIndex = target.transform.GetSiblingIndex();
		
		var targetRootCanvasGameObject = GameObjectUtils.GetParentCanvasGameObject(target);
		var targetCanvas = targetRootCanvasGameObject.GetComponent<Canvas>();
		var targetRectTransform = target.GetComponent<RectTransform>();
		
		{
			if (targetCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				// Overlay canvases share screen space, so keeping the world position is enough.
				target.transform.SetParent(transform, true);
			}
			else if (targetCanvas.renderMode == RenderMode.ScreenSpaceCamera)
			{
				// A camera canvas needs the target's screen point converted into this popup's
				// local space; the null camera treats this popup's rect as screen-space overlay.
				var screenPoint = RectTransformUtility.WorldToScreenPoint(targetCanvas.worldCamera, target.transform.position);
				Vector2 localPoint;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, null, out localPoint);
				
				target.transform.SetParent(transform, false);
				targetRectTransform.localPosition = localPoint;
			}
		}
		
		var targetRelativeBounds = UnityEngine.RectTransformUtility.CalculateRelativeRectTransformBounds(rectTransform, targetRectTransform);
		// Holds the centre of the target's bounds in popup space.
		var topLeft = new Vector2(targetRelativeBounds.center.x, targetRelativeBounds.center.y);
		
		var offsetVec = new Vector2(offset, 0.0f);
		buttonDirection = ButtonDirection.Left;
		
		// Trial placement one offset to the right of the target, measured against the allowed area
		// below.
		buttonContainer.anchoredPosition = topLeft + offsetVec;
		
		var projectedBounds = Pellabex.Utils.RectTransformUtils.CalculateRelativeRectTransformBounds(rectTransform.root, buttonContainer, true);
		// If the column would cross the area's left edge, the horizontal offset is negated so the
		// column moves to the other side of the target.
		if (containerBounds.min.x > projectedBounds.min.x)
		{
			buttonDirection = ButtonDirection.Right;
			offsetVec.x = -offset;
		}
		
		// Vertically, the offset is shifted by the overflow at the top, or otherwise at the
		// bottom; for example, a column whose top is 40 units above the area's top moves down 40.
		if (containerBounds.max.y < projectedBounds.max.y)
		{
			offsetVec.y -= projectedBounds.max.y - containerBounds.max.y;
		}
		else if (containerBounds.min.y > projectedBounds.min.y)
		{
			offsetVec.y += containerBounds.min.y - projectedBounds.min.y;
		}
		
		buttonContainer.anchoredPosition = topLeft + offsetVec;
		
		blackout.gameObject.SetActive(true);
		blackout.CrossFadeAlpha(0.0f, 0.0f, false);
		blackout.CrossFadeAlpha(1.0f, blackoutFadeDuration, false);
		
		// Passing minus the offset makes the buttons start at the target's centre, relative to the
		// container.
		AnimateButtonsIn(-offsetVec);
	}

#endregion

#region Closing

	public void Close()
	{
		if (closing)
		{
			return;
		}
		
		closing = true;
		
		if (OnClosing != null)
		{
			OnClosing(this);
		}
		
		// Reparents without keeping the world position, then restores the saved local position,
		// scale and sibling order.
		target.transform.SetParent(targetPreviousParent, false);
		target.transform.localPosition = targetPreviousLocalPosition;
		target.transform.localScale = targetPreviousScale;
		target.transform.SetSiblingIndex(targetSiblingIndex);
		
		AnimateButtonsOut();
		
		blackout.CrossFadeAlpha(0.0f, blackoutFadeDuration, false);
	}

#endregion

#region Callback Handlers

	public void OnBlackoutClick()
	{
		EventManager.DispatchEvent(this, "AppViewEvent.CONTEXT_MENU_CANCEL", null);
		Close();
	}
	
	public void OnButtonClick(string id)
	{
		EventManager.DispatchEvent(this, "AppViewEvent.CONTEXT_MENU_OPTION_SELECTED", new Dictionary< string, object >() { { "optionId", id } });
		Close();
	}

#endregion

}
