using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// Root of the shared menu canvas, built once by Globals and kept across scene loads. Every
	/// menu is placed under canvas; uiCamera renders it. "Screen" positions here are canvas
	/// positions measured from the canvas centre, as tutorial highlights use them.
	/// </summary>
	public class MenuCanvas : MonoBehaviour
	{
		public Canvas canvas;
		public Camera uiCamera;

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// A viewport point (0..1 on both axes) to a canvas position; (0.5, 0.5) gives (0, 0).
		/// </summary>
		public Vector2 ViewportToScreenPos(Vector2 viewportPoint)
		{
			Rect rect = canvas.GetComponent<RectTransform>().rect;
			return new Vector2((viewportPoint.x - 0.5f) * rect.width, (viewportPoint.y - 0.5f) * rect.height);
		}

		/// <summary>
		/// A world position seen by the UI camera, such as a HUD element's, to a canvas position.
		/// </summary>
		public Vector2 UiWorldToScreenPos(Vector3 uiWorldPosition)
		{
			return ViewportToScreenPos(uiCamera.WorldToViewportPoint(uiWorldPosition));
		}
	}
}
