/*
 * Displays a text tooltip next to a target object, whether that object is a UI element, a box
 * collider or a mesh renderer. Init turns the target into bounds on the tooltip's canvas. A
 * coroutine then waits for the end of the frame, fades the tooltip in and places it above the
 * target. It keeps the tooltip inside a 640-unit-wide canvas and flips it below the target when it
 * would leave the top. Dispose fades the tooltip out and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Pellabex.UI;

public class Tooltip : MonoBehaviour
{
	[SerializeField] private Text label;
	[SerializeField] private Vector2 offset;

	private Bounds targetBounds;

	private void Awake()
	{
		// Starts hidden so the tooltip does not show before the coroutine places it.
		this.GetComponent<CanvasGroup>().alpha = 0.0f;
	}

	public void Dispose()
	{
		var canvasGroup = this.GetComponent<CanvasGroup>();
		
		// Fades to zero over 0.1 seconds; the object is destroyed only once that tween completes.
		var tween = canvasGroup.alphaTo(0.1f, 0.0f);
		tween.setOnCompleteHandler(t => { t.destroy(); Destroy(this.gameObject); });
	}

	public void Init(GameObject targetGameObject, string content)
	{
		label.text = content;
		targetBounds = new Bounds();
		
		if (targetGameObject.GetComponent<RectTransform>() != null)
		{
			var rectTransform = targetGameObject.GetComponent<RectTransform>();
			var parentCanvasObject = GameObjectUtils.GetParentCanvasGameObject(targetGameObject);
			var canvas = parentCanvasObject.GetComponent< Canvas >();
			
			if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				targetBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(targetGameObject.transform.root, targetGameObject.transform);
			}
			else
			{
				targetBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(parentCanvasObject.transform, targetGameObject.transform);
				
				// For camera canvases the centre comes from the object named MainCamera: the
				// viewport point times the screen size gives pixels, nudged by the pivot's
				// distance from the middle.
				var viewportPoint = GameObject.Find("MainCamera").GetComponent<Camera>().WorldToViewportPoint(targetGameObject.transform.position);
				
				var offsetX = (0.5f - rectTransform.pivot.x) * targetBounds.extents.x;
				var offsetY = (0.5f - rectTransform.pivot.y) * targetBounds.extents.y;
				
				var ratio = ViewUtils.ScreenWidth / ViewUtils.ScreenHeight;
				// A ratio below 2/3 means a screen narrower than 640 by 960, so width drives the
				// scale; for example, if 1080 by 1920 is reported, 0.5625 is below 0.667 and scale
				// is Screen.width / 640.
				var scale = ratio / 0.6666667f < 1f ? Screen.width / 640f : Screen.height / 960f;
				
				var size = targetBounds.size;
				size.x *= scale; 
				size.y *= scale;
				targetBounds.size = size;
				
				var c = new Vector3(viewportPoint.x * Screen.width, viewportPoint.y * Screen.height, 0.0f);
				c.x += offsetX;
				c.y += offsetY;
				
				targetBounds.center = c;
			}
		}
		else if (targetGameObject.GetComponent<BoxCollider>() != null)
		{
			var collider = targetGameObject.GetComponent<BoxCollider>();
			targetBounds = collider.bounds;
			
			var mainCamera = Camera.main;
			targetBounds = new Bounds(mainCamera.WorldToScreenPoint(targetBounds.center), mainCamera.WorldToScreenPoint(targetBounds.extents) / 2);
		}
		else if (targetGameObject.GetComponent<MeshRenderer>() != null)
		{
			var meshRenderer = targetGameObject.GetComponent<MeshRenderer>();
			targetBounds = meshRenderer.bounds;
			
			var mainCamera = Camera.main;
			targetBounds = new Bounds(mainCamera.WorldToScreenPoint(targetBounds.center), mainCamera.WorldToScreenPoint(targetBounds.extents) / 2);
		}
		else
		{
			// Other targets cannot be measured, so the tooltip removes itself and starts no
			// coroutine.
			Destroy(gameObject);
			return;
		}
		
		// Placement is left to the coroutine because the tooltip's own size is measured there.
		CoroutineManager.Instance.StartCoroutine(WaitForRectTransformInitialisation());
	}
	
	private IEnumerator WaitForRectTransformInitialisation()
	{
		// Waits until the end of the frame so the tooltip's own bounds are read after this frame's
		// layout.
		yield return new WaitForEndOfFrame();
		
		var canvasGroup = this.GetComponent<CanvasGroup>();
		
		var tween = canvasGroup.alphaTo(0.1f, 1.0f);
		
		var tooltipRectTransform = this.GetComponent<RectTransform>();
		var parentCanvasObject = GameObjectUtils.GetParentCanvasGameObject(gameObject);
		var tooltipBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(parentCanvasObject.transform, this.transform);
		
		// Puts the tooltip's centre half its height above the target's centre, plus the offset.
		tooltipRectTransform.anchoredPosition = new Vector2(targetBounds.center.x + offset.x, targetBounds.center.y + tooltipBounds.extents.y + offset.y);
		
		// Height of a 640-wide canvas at the screen's aspect ratio; for example, 1080 by 1920
		// gives about 1137.8, so the top edge is near 568.9.
		var canvasHeight = (640f / ViewUtils.ScreenWidth) * ViewUtils.ScreenHeight;
		
		//Horizontal
		if (tooltipRectTransform.anchoredPosition.x - tooltipBounds.extents.x < -320f)
		{
			var ap = tooltipRectTransform.anchoredPosition;
			
			ap.x = -320f + tooltipBounds.extents.x;
			tooltipRectTransform.anchoredPosition = ap;
		}
		else if (tooltipRectTransform.anchoredPosition.x + tooltipBounds.extents.x > 320f)
		{
			var ap = tooltipRectTransform.anchoredPosition;

			ap.x = 320f - tooltipBounds.extents.x;
			tooltipRectTransform.anchoredPosition = ap;
		}
		
		//Vertical
		if (tooltipRectTransform.anchoredPosition.y + tooltipBounds.extents.y > canvasHeight * 0.5f)
		{
			var ap = tooltipRectTransform.anchoredPosition;

			// When the tooltip is too high, it is mirrored below the target's centre with the
			// vertical offset reversed.
			ap.y = targetBounds.center.y - offset.y - tooltipBounds.extents.y;
			tooltipRectTransform.anchoredPosition = ap;
		}
	}
}
