/*
 * Mirrors the color of a source CanvasRenderer onto a Graphic, which defaults to this object's
 * Image and then its Text. It also tints each Outline on the object by that color, updating only
 * when the source color changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
	public class CopyCanvasRendererColor : MonoBehaviour {

		public CanvasRenderer canvasRenderer;
		public Graphic graphic;

		private Color oldColor;
		private readonly List<OutlineColor> outlineColors = new List<OutlineColor>();

		public void Awake() {
			if (graphic == null) {
				graphic = GetComponent<Image>();
			}
			if (graphic == null) {
				graphic = GetComponent<Text>();
			}
			var outlines = GetComponents<Outline>();
			foreach (var outline in outlines) {
				// Each outline's starting color is kept, so every tint multiplies the original
				// color rather than building on the last tint.
				outlineColors.Add(new OutlineColor { outline = outline, color = outline.effectColor });
			}
			if (canvasRenderer) {
				oldColor = canvasRenderer.GetColor();
			}
			UpdateColor(oldColor);
		}

		private void Update() {
			if (canvasRenderer) {
				var color = canvasRenderer.GetColor();
				if (color != oldColor) {
					UpdateColor(color);
				}
			}
		}

		private void UpdateColor(Color color) {
			if (graphic != null) {
				graphic.color = color;
			}
			for (int i = 0; i < outlineColors.Count; i++) {
				var outlineColor = outlineColors[i];
				// Componentwise product: source (1,1,1,0.5) on an opaque black outline gives
				// (0,0,0,0.5).
				outlineColor.outline.effectColor = color * outlineColor.color;
			}
			oldColor = color;
		}

		class OutlineColor {
			public Outline outline;
			public Color color;
		}
	}
}
