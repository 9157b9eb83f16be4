using UnityEngine;
using UnityEngine.EventSystems;

// Place on a swipe closeable background

namespace landetor.Menu
{
	/// <summary>
	/// Forwards backdrop presses to a SwipeToClose; OnDrag is empty but implementing IDragHandler
	/// keeps this object the drag target.
	/// </summary>
	public class SwipeToCloseArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
		
		public SwipeToClose target;

		public bool swipeArea;	// Used to trigger close animation only when swiping

		public void OnDrag(PointerEventData data) {
		}

		public void OnPointerDown(PointerEventData data) {
			target.OnDownCloseArea(swipeArea);
		}

		public void OnPointerUp(PointerEventData data) {
			target.OnUp();
		}

	}
}
