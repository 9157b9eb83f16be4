/*
 * Positions a popup and its pointer so that the pointer reaches a target rect. This runs in edit
 * mode too, where the editor dummy stands in as the target. Each UpdateTransform sizes the popup
 * to its content and restores the popup's first recorded position. It then moves the pointer along
 * x and the popup along y toward the target, and finally moves the content to the popup's x and y.
 */
using UnityEngine;

namespace landetor.Menu
{
	[ExecuteInEditMode]
	public class StingerPopUp : MonoBehaviour
	{
		public RectTransform stinger;
		public RectTransform popup;
		public RectTransform content;
		public GameObject backgroundFade;

		[Header ("Editor only")]
		public RectTransform dummyTarget;
		private RectTransform stingerTarget;

		private Vector3 originalPopupPosition;
		private bool originalPopupPositionSet;

		public void Init (bool showBackgroundFade)
		{
			if (backgroundFade) {
				backgroundFade.SetActive (showBackgroundFade);
			}
		}

		public void SetStingerTarget (RectTransform stingerTarget)
		{
			this.stingerTarget = stingerTarget;
			if (popup && content) {
				UpdateTransform ();
			}
		}

		public void Update ()
		{
			if (!Application.isPlaying) {
				if (dummyTarget != null) {
					stingerTarget = dummyTarget;
					UpdateTransform ();
				}
			}
			if (popup && content) {
				UpdateTransform ();
			}
		}

		private void UpdateTransform ()
		{
			if (content) {
				popup.sizeDelta = new Vector2 (content.rect.width, content.rect.height);
			}
			// Restoring the position recorded before the first shift makes each call start from
			// the same base, so moves made in each frame do not add up.
			if (popup && originalPopupPositionSet) {
				popup.localPosition = originalPopupPosition;
			}

			if (stingerTarget && stinger && popup) {
				stinger.gameObject.SetActive (true);

				if (popup && !originalPopupPositionSet) {
					originalPopupPositionSet = true;
					originalPopupPosition = popup.localPosition;
				}
				Vector2 target2D = new Vector2 (stingerTarget.position.x, stingerTarget.position.y);
				Vector2 stinger2D = new Vector2 (stinger.position.x, stinger.position.y);
				Vector2 movementVector2D = target2D - stinger2D;

				Vector3 vertical = new Vector3 (movementVector2D.x, 0f, 0f);
				Vector3 horizontal = new Vector3 (0f, movementVector2D.y, 0f);

				stinger.position += vertical;
				popup.position += horizontal;

				// The pointer's local x is held within the popup width minus the pointer width,
				// divided by 2.2, and any excess moves the popup instead. Example: widths of 300
				// and 80 give a limit of 100, so an x of 130 shifts the popup by 30 and moves the
				// pointer back to 100.
				float width = (popup.rect.width - stinger.rect.width) / 2.2f;
				if (stinger.localPosition.x > width) {
					Vector3 transformAmount = new Vector3 (stinger.localPosition.x - width, 0, 0);
					popup.localPosition += transformAmount;
					stinger.localPosition -= transformAmount;
				} else if (stinger.localPosition.x < -width) {
					Vector3 transformAmount = new Vector3 (stinger.localPosition.x + width, 0, 0);
					popup.localPosition += transformAmount;
					stinger.localPosition -= transformAmount;
				}

			} else if (Application.isPlaying) {
				stinger.gameObject.SetActive (false);
			}

			if (content) {
				Vector3 realTransformAmount = popup.position - content.position;
				realTransformAmount.z = 0;
				content.position += realTransformAmount;
			}
		}
	}
}
