/*
 * Spreads one fill value from 0 to 1 across three filled images in order. Each image gets a share
 * equal to its width over the total width.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class SlicedProgressBar : MonoBehaviour
	{
		public Image leftImage;
		public Image middleImage;
		public Image rightImage;
		public float fill;

		public void SetFill (float fill)
		{
			this.fill = fill;
			UpdateFill ();
		}

		void OnValidate ()
		{
			UpdateFill ();
		}

		void UpdateFill ()
		{
			if (leftImage && middleImage && rightImage) {
				float leftWidth = ((RectTransform)leftImage.gameObject.transform).rect.width;
				float middleWidth = ((RectTransform)middleImage.gameObject.transform).rect.width;
				float rightWidth = ((RectTransform)rightImage.gameObject.transform).rect.width;
				float totalWidth = leftWidth + middleWidth + rightWidth;
				float leftWeight = leftWidth / totalWidth;
				float middleWeight = middleWidth / totalWidth;
				float rightWeight = rightWidth / totalWidth;
				// Example: widths 20, 60 and 20 give weights 0.2, 0.6 and 0.2. A fill of 0.5 then
				// yields left 1 (2.5 clamped), middle 0.5 and right 0 (clamped from a negative
				// value).
				leftImage.fillAmount = Math.Min (Math.Max (fill / leftWeight, 0f), 1f);
				middleImage.fillAmount = Math.Min (Math.Max ((fill - leftWeight) / middleWeight, 0f), 1f);
				rightImage.fillAmount = Math.Min (Math.Max ((fill - leftWeight - middleWeight) / rightWeight, 0f), 1f);
			}
		}
	}
}
