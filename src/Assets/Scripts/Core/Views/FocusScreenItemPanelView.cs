/*
 * Darkens the screen around a target object and leaves its on-screen rectangle uncovered. Init
 * turns the target's RectTransform, BoxCollider or MeshRenderer into a bounds in screen pixels,
 * pads it, and converts it to a 640-unit-wide virtual canvas. It then sets the offsets of four
 * strips so their inner edges meet that rectangle. Corner and blur images are placed around the
 * hole, and all twelve images fade from 0 to 0.8 alpha over 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Generates a transparent-cut-out in the center of the screen that focuses on an inputted game object.
/// </summary>
public class FocusScreenItemPanelView : MonoBehaviour
{
	private const float FADE_DURATION = 0.3f;
	private const float ALPHA = 0.8f;

	public RectTransform left;
	public RectTransform right;
	public RectTransform top;
	public RectTransform bottom;

	public Image leftImage, rightImage, topImage, bottomImage;
	public Image topLeftCorner, topRightCorner, bottomLeftCorner, bottomRightCorner;
	public Image leftBlur, rightBlur, topBlur, bottomBlur;

	/// <summary>
	/// Init the specified focusedGO, paddingPercentageWidth and paddingPercentageHeight.
	/// </summary>
	/// <param name="focusedGO">Focused go.</param>
	/// <param name="paddingPercentageWidth">Padding percentage width, e.g. 0.1f for 10% more padding.</param>
	/// <param name="paddingPercentageHeight">Padding percentage height.</param>
	public void Init(GameObject focusedGO, float paddingPercentageWidth = 0, float paddingPercentageHeight = 0)
	{
		Bounds goBounds = new Bounds();
		
		// The first matching component wins, checked in this order: RectTransform, then
		// BoxCollider, then MeshRenderer.
		if (focusedGO.GetComponent<RectTransform>() != null)
		{
			RectTransform rectTransform = focusedGO.GetComponent<RectTransform>();

			GameObject parentCanvasGo = GameObjectUtils.GetParentCanvasGameObject(focusedGO);
			Canvas parentCanvas = parentCanvasGo.GetComponent<Canvas>();
			// Overlay canvases take bounds relative to the root as they are, while other render
			// modes go through the camera named MainCamera.
			if (parentCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				goBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(focusedGO.transform.root, focusedGO.transform);
			}
			else
			{
				goBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(parentCanvasGo.transform, focusedGO.transform);
				Vector3 viewportPosition = GameObject.Find("MainCamera").GetComponent<Camera>().WorldToViewportPoint(focusedGO.transform.position);
				// Adding (0.5 − pivot) times the half-extents shifts the pivot's screen point
				// toward the rect's center; a centered pivot of 0.5 gives no shift.
				float pivotRectXOffset = (0.5f - rectTransform.pivot.x) * goBounds.extents.x;
				float pivotRectYOffset = (0.5f - rectTransform.pivot.y) * goBounds.extents.y;
				
				float actualAspectRatio = ViewUtils.ScreenWidth / ViewUtils.ScreenHeight;
				// Below a 2:3 aspect the width decides the scale, otherwise the height decides it:
				// at 1080×1920 the aspect 0.5625 is under 0.667, so targetScale is Screen.width /
				// 640 = 1.6875.
				float targetScale = (actualAspectRatio / 0.6666667f < 1) ? Screen.width / 640f : Screen.height / 960f;
				
				Vector3 extents = goBounds.size;
				extents.x *= targetScale;
				extents.y *= targetScale;
				goBounds.size = extents;

				// Viewport coordinates run from 0 to 1, so multiplying by the screen size gives
				// pixels.
				Vector3 goCenter = new Vector3(viewportPosition.x * Screen.width, viewportPosition.y * Screen.height, 0);

				goCenter.x += pivotRectXOffset;
				goCenter.y += pivotRectYOffset;

				goBounds.center = goCenter;
			}
		}
		else if (focusedGO.GetComponent<BoxCollider>() != null)
		{
			BoxCollider colliderComponent = focusedGO.GetComponent<BoxCollider>();
			goBounds = colliderComponent.bounds;
			Camera cam = GameObject.Find("MainCamera").GetComponent<Camera>();
			// Projecting the min and max corners and then encapsulating both gives a valid box
			// whichever projected corner is smaller on screen.
			Vector3 screenMax = cam.WorldToScreenPoint(goBounds.max);
			goBounds = new Bounds(cam.WorldToScreenPoint(goBounds.min), Vector3.zero);
			goBounds.Encapsulate(screenMax);
		}
		else if (focusedGO.GetComponent<MeshRenderer>() != null)
		{
			MeshRenderer meshRenderer = focusedGO.GetComponent<MeshRenderer>();
			goBounds = meshRenderer.bounds;
			Camera cam = GameObject.Find("MainCamera").GetComponent<Camera>();
			Vector3 screenMax = cam.WorldToScreenPoint(goBounds.max);
			goBounds = new Bounds(cam.WorldToScreenPoint(goBounds.min), Vector3.zero);
			goBounds.Encapsulate(screenMax);
		}
		else
		{
			//Focused on nothing, destroy itself
			Destroy(gameObject);
			// Destroy only takes effect later in the frame, so returning here keeps the layout
			// code from running.
			return;
		}	

		// Padding is added on each side: a target 100 pixels wide with 0.1 padding gains 10 on
		// both edges, 120 in all.
		float addedWidth = (goBounds.max.x - goBounds.min.x) * paddingPercentageWidth;
		float addedHeight = (goBounds.max.y - goBounds.min.y) * paddingPercentageHeight;
		goBounds.min = new Vector3(goBounds.min.x - addedWidth, goBounds.min.y - addedHeight, goBounds.min.z);
		goBounds.max = new Vector3(goBounds.max.x + addedWidth, goBounds.max.y + addedHeight, goBounds.max.z);


		// The virtual canvas is 640 wide with its height kept to the screen's aspect;
		// relativeScale maps pixels to virtual x and realRelativeScale maps pixels to virtual y.
		float virtualResolutionHeight = 640f / ViewUtils.ScreenWidth * ViewUtils.ScreenHeight;
		float relativeScale = 640f / (float)Screen.width;
		float realRelativeScale = virtualResolutionHeight / (float)Screen.height;

		// Extents are half the sprite size in units, so this gives half the corner sprite in
		// pixels; all four corners use the top-right sprite's size.
		float topRightCornerSizeX = topRightCorner.sprite.bounds.extents.x * topRightCorner.sprite.pixelsPerUnit;
		float topRightCornerSizeY = topRightCorner.sprite.bounds.extents.y * topRightCorner.sprite.pixelsPerUnit;

		//Positioning each rect
		left.offsetMax = new Vector2(-(640f - goBounds.min.x * relativeScale), 0);
		// The right strip starts at the hole's max x; on a 1280-pixel-wide screen relativeScale is
		// 0.5, so an edge at 800 pixels lands at 400 virtual units.
		right.offsetMin = new Vector2(goBounds.max.x * relativeScale, 0);
		top.offsetMin = new Vector2(goBounds.min.x * relativeScale, goBounds.max.y * realRelativeScale);
		top.offsetMax = new Vector2(-(640f - goBounds.max.x * relativeScale), 0);
		bottom.offsetMin = new Vector2(goBounds.min.x * relativeScale, 0);
		bottom.offsetMax = new Vector2(-(640f - goBounds.max.x * relativeScale), -(virtualResolutionHeight - goBounds.min.y * realRelativeScale));

		// Each corner sits half a sprite inside the hole's edges, taken from the strip offsets
		// just set.
		topRightCorner.rectTransform.anchoredPosition = new Vector2(right.offsetMin.x - topRightCornerSizeX, top.offsetMin.y - topRightCornerSizeY);
		topLeftCorner.rectTransform.anchoredPosition = new Vector2(left.offsetMax.x + topRightCornerSizeX, top.offsetMin.y - topRightCornerSizeY);
		bottomRightCorner.rectTransform.anchoredPosition = new Vector2(right.offsetMin.x - topRightCornerSizeX, bottom.offsetMax.y + topRightCornerSizeY);
		bottomLeftCorner.rectTransform.anchoredPosition = new Vector2(left.offsetMax.x + topRightCornerSizeX, bottom.offsetMax.y + topRightCornerSizeY);

		// The hole size in virtual units minus two full corner sizes (four halves) is the length
		// left between the corners.
		float horizontalBlurScaleX = (goBounds.max.x - goBounds.min.x) * relativeScale - topRightCornerSizeX * 4;
		float horizontalBlurScaleY = (goBounds.max.y - goBounds.min.y) * relativeScale - topRightCornerSizeY * 4;

		leftBlur.rectTransform.anchoredPosition = new Vector2(topRightCornerSizeX, topRightCorner.rectTransform.anchoredPosition.y - topRightCornerSizeY);
		leftBlur.rectTransform.sizeDelta = new Vector2(leftBlur.rectTransform.sizeDelta.x, horizontalBlurScaleY);
		rightBlur.rectTransform.anchoredPosition = new Vector2(-topRightCornerSizeX, topRightCorner.rectTransform.anchoredPosition.y - topRightCornerSizeY);
		rightBlur.rectTransform.sizeDelta = new Vector2(rightBlur.rectTransform.sizeDelta.x, horizontalBlurScaleY);
		topBlur.rectTransform.sizeDelta = new Vector2(horizontalBlurScaleX, topBlur.rectTransform.sizeDelta.y);
		bottomBlur.rectTransform.sizeDelta = new Vector2(horizontalBlurScaleX, bottomBlur.rectTransform.sizeDelta.y);

		//Animating appearance
		leftImage.CrossFadeAlpha(0, 0, false);
		rightImage.CrossFadeAlpha(0, 0, false);
		topImage.CrossFadeAlpha(0, 0, false);
		bottomImage.CrossFadeAlpha(0, 0, false);
		leftBlur.CrossFadeAlpha(0, 0, false);
		rightBlur.CrossFadeAlpha(0, 0, false);
		topBlur.CrossFadeAlpha(0, 0, false);
		bottomBlur.CrossFadeAlpha(0, 0, false);
		topRightCorner.CrossFadeAlpha(0, 0, false);
		topLeftCorner.CrossFadeAlpha(0, 0, false);
		bottomRightCorner.CrossFadeAlpha(0, 0, false);
		bottomLeftCorner.CrossFadeAlpha(0, 0, false);
		
		// The alphas are zeroed instantly first, so each fade starts from fully transparent.
		leftImage.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		rightImage.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		topImage.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		bottomImage.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		leftBlur.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		rightBlur.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		topBlur.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		bottomBlur.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		topRightCorner.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		topLeftCorner.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		bottomRightCorner.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
		bottomLeftCorner.CrossFadeAlpha(ALPHA, FADE_DURATION, false);
	}
}
