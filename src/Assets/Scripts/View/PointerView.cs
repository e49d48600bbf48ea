/*
 * Shows a looping pointer hint. The first two public Init overloads place it over a UI rect or a
 * transform plus an offset. Then the private Init either pulses its scale for a tap or slides it
 * from an offset start back to the target. The third public Init loops it between two world
 * positions. OnDestroy destroys the endless tween.
 */
using UnityEngine;

public class PointerView : MonoBehaviour
{
    /// <summary>
    /// Peak scale of the tap pulse; z is left at 1.
    /// </summary>
    private static readonly Vector3 TAP_SCALE = new Vector3(1.5f, 1.5f, 1f);

    public GameObject particleSystemGO;

    private RectTransform rectTransform;

    private GoTween tween;

    public void Init(RectTransform origin, bool tap, float offsetX, float offsetY, float originX, float originY)
    {
	    rectTransform = GetComponent<RectTransform>();

        GameObject originGameObject = origin.gameObject;
        
	    // An origin without its own Canvas uses the canvas of its parent hierarchy.
	    Canvas canvas = originGameObject.GetComponent<Canvas>();
        GameObject canvasGameObject;
        if (canvas == null)
        {
            canvasGameObject = originGameObject.GetParentCanvasGameObject();
            canvas = canvasGameObject.GetComponent<Canvas>();
        }
        else
        {
            canvasGameObject = canvas.gameObject;
        }
        
        Vector2 originPosition;
        // On a screen-space canvas, the centre of the origin's bounds relative to the canvas
        // serves as the position. Otherwise the origin is projected through the canvas camera to a
        // screen point, then mapped into the pointer's parent rect with no camera.
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(canvasGameObject.transform, originGameObject.transform);
            originPosition = bounds.center;
        }
        else
        {
            Vector3 position = canvas.worldCamera.WorldToScreenPoint(originGameObject.transform.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent.GetComponent<RectTransform>(), position, null, out originPosition);
        }

        rectTransform.anchoredPosition = new Vector2(originPosition.x, originPosition.y) + new Vector2(offsetX, offsetY);

        Init(tap, originX, originY);
    }

    public void Init(Transform origin, bool tap, float offsetX, float offsetY, float originX, float originY)
    {
	    rectTransform = GetComponent<RectTransform>();

        // Uses the transform's world x and y directly as the anchored position, with no space
        // conversion.
        rectTransform.anchoredPosition = new Vector2(origin.position.x, origin.position.y) + new Vector2(offsetX, offsetY);

        Init(tap, originX, originY);
    }

    public void Init(Vector3 fromPosition, Vector3 toPosition, float duration)
    {
        particleSystemGO.SetActive(false);

        transform.position = fromPosition;

        // Iterations of -1 loop forever; the false flag makes toPosition an absolute target rather
        // than an offset.
        tween = Go.to(
            transform,
            duration,
            new GoTweenConfig()
            .vector3Prop("position", toPosition, false)
            .setIterations(-1, GoLoopType.PingPong));
    }

    private void Init(bool tap, float originX, float originY)
    {
        if(tap)
        {
            tween = Go.to(
                rectTransform,
                0.5f,
                new GoTweenConfig()
                .vector3Prop("localScale", TAP_SCALE, false)
                .setIterations(-1, GoLoopType.PingPong));
        }
        else
        {
            particleSystemGO.SetActive(false);
            Vector2 from = rectTransform.anchoredPosition;
            // Example: target (100, 50) with origin (0, -80) starts at (100, -30), slides to (100,
            // 50) in 0.5 s and back, endlessly.
            rectTransform.anchoredPosition += new Vector2(originX, originY);
            tween = Go.to(
                rectTransform,
                0.5f,
                new GoTweenConfig()
                .vector2Prop("anchoredPosition", from, false)
                .setIterations(-1, GoLoopType.PingPong));
        }
    }

    /// <summary>
    /// The looping tweens never complete on their own, so they are destroyed here to stop them
    /// driving a destroyed transform.
    /// </summary>
    public void OnDestroy()
    {
        if (tween != null)
        {
            tween.destroy();
            tween = null;
        }
    }
}
