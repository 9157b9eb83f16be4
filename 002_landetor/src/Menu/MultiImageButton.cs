/*
 * A Unity UI button whose colour-tint transition tints every active Graphic under the parent of
 * its target graphic, not just the target graphic itself. DoStateTransition picks the colour for
 * the new selection state from the button's ColorBlock and scales it by colorMultiplier.
 * ColorTween then cross-fades each cached graphic toward that colour. Only the ColorTint
 * transition is handled; any other transition throws while the object is active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Scripting.APIUpdating;

namespace landetor.Menu
{
	[AddComponentMenu("UI/MultiImageButton")]
    public class MultiImageButton : Button
    {
        /// <summary>
        /// Filled once, on first access, and never refreshed, so graphics added or activated under
        /// the parent later are not tinted.
        /// </summary>
        private Graphic[] m_graphics;
        protected Graphic[] Graphics
        {
            get
            {
                if( m_graphics == null)
                {
                    // Gathers from the parent of targetGraphic, so sibling graphics and their
                    // children are included. Called without includeInactive, so only graphics
                    // active at that moment are collected. targetGraphic and its parent must be
                    // non-null on first access.
                    m_graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
                }
                return m_graphics;
            }
        }
        protected override void DoStateTransition(SelectionState state, bool instant)
        {            
            Color color;
            switch (state)
            {
                case SelectionState.Normal:
                    color = colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    color = colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    color = colors.pressedColor;
                    break;
                case SelectionState.Disabled:
                    color = colors.disabledColor;
                    break;
                // Any state value not listed above falls back to black.
                default:
                    color = Color.black;
                    break;
            }

            // While inactive in the hierarchy no tween starts, and the unsupported-transition
            // exception is not raised either.
            if (gameObject.activeInHierarchy)
            {
                switch (transition)
                {
                    case Transition.ColorTint:
                        ColorTween(color * colors.colorMultiplier, instant);
                        break;
                    default:
                        // SpriteSwap, Animation and None all reach this branch, so this button
                        // must be set to ColorTint.
                        throw new System.NotSupportedException();
                }
            }
        }

        private void ColorTween(Color targetColor, bool instant)
        {
            // The Graphics property dereferences targetGraphic, so this return also keeps the
            // lookup from running without a target.
            if (targetGraphic == null)
            {
                return;
            }

            foreach (var g in Graphics)
            {
                // An instant transition uses a zero duration. The two true arguments make the fade
                // ignore time scale and also animate alpha, so tints keep working while the game
                // is paused.
                g.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
            }
		}
	}
}
