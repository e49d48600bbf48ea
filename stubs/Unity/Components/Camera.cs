// Stand-in for Unity's Camera: Camera.main, the viewport rectangle, and point conversions for the 640 x 960 screen; nothing is rendered.
namespace UnityEngine
{
	// Mapping: a camera looks along +z from its position, its rotation ignored (orthographic); one world unit is one
	// screen pixel, and the camera's x, y fall on the centre of its pixel rectangle (rect scaled to the screen):
	// screen = (world.x - camera.x + centre.x, world.y - camera.y + centre.y, world.z - camera.z),
	// viewport = (screen.x - pixelRect.x) / pixelRect.width, (screen.y - pixelRect.y) / pixelRect.height, screen.z.
	public sealed class Camera : Behaviour
	{
		internal const float NearClipPlane = 0.3f;
		internal const float FarClipPlane = 1000f;

		[SerializeField] private Rect m_NormalizedViewPortRect = new Rect(0f, 0f, 1f, 1f);

		/// The first enabled camera on an active object tagged "MainCamera"; null when there is none.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					foreach (Camera camera in go.GetComponents<Camera>())
					{
						if (camera.enabled)
						{
							return camera;
						}
					}
				}
				return null;
			}
		}

		/// The viewport on the screen, in screen fractions.
		public Rect rect
		{
			get { return this.m_NormalizedViewPortRect; }
			set { this.m_NormalizedViewPortRect = value; }
		}

		internal Rect pixelRect
		{
			get
			{
				Rect r = this.m_NormalizedViewPortRect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = this.transform.position;
			Vector2 centre = this.pixelRect.center;
			return new Vector3(position.x - eye.x + centre.x, position.y - eye.y + centre.y, position.z - eye.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 eye = this.transform.position;
			Vector2 centre = this.pixelRect.center;
			return new Vector3(position.x - centre.x + eye.x, position.y - centre.y + eye.y, position.z + eye.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 screen = this.WorldToScreenPoint(position);
			Rect pixels = this.pixelRect;
			return new Vector3((screen.x - pixels.x) / pixels.width, (screen.y - pixels.y) / pixels.height, screen.z);
		}

		/// A ray from the near plane through the screen point, along the camera's view (+z).
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(this.ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane)), Vector3.forward);
		}
	}
}
