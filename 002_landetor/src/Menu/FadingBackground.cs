/*
 * Fades an Image's alpha toward a target taken from its starting colour. OnShow begins at zero and
 * rises to that target; OnHide jumps to the target and falls to zero.
 */
using UnityEngine;
using UnityEngine.UI;
namespace landetor.Menu
{
	public class FadingBackground : MonoBehaviour
	{
		private float alpha;
		private bool showing;
		private Image image;
		private float startAlpha;
		/// <summary>
		/// Alpha change per second: at 3, a target alpha of 0.6 is reached in 0.2 s.
		/// </summary>
		public float fadeSpeed = 3f;
		public void Awake()
		{
			image = gameObject.GetComponent<Image>();
			// Without an Image the component does nothing, and startAlpha stays zero.
			if(image)
			{
				startAlpha = image.color.a;
			}
		}
		public void OnShow()
		{
			alpha = 0;
			showing = true;
			UpdateImage();
		}
		public void OnHide()
		{
			alpha = startAlpha;
			showing = false;
			UpdateImage();
		}
		public void Update()
		{
			if(image)
			{
				if(showing)
				{
					if(alpha < startAlpha)
					{
						alpha = Mathf.Min(startAlpha, alpha + fadeSpeed * Time.deltaTime);
						UpdateImage();
					}
				}
				else
				{
					if(alpha > 0)
					{
						alpha = Mathf.Max(0, alpha - fadeSpeed * Time.deltaTime);
						UpdateImage();
					}
				}
			}
		}
		private void UpdateImage()
		{
			if(image)
			{
				Color c = image.color;
				c.a = alpha;
				image.color = c;
			}
		}
	}
}
