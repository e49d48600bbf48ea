// Stand-in for Unity's ICanvasRaycastFilter, which a component implements to let UI ray casts pass through it.
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}
