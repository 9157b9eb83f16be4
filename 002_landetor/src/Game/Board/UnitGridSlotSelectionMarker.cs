/*
 * Shows a colored marker spanning one board column while a unit is selected, and fades it in or
 * out every frame. The owning slot view calls Update each frame with the current selection and its
 * column x. The marker prefab is rebuilt only when the selected unit's element changes. The
 * sprite's alpha is then eased toward a target that depends on whether the selected unit or the
 * target lies in this column. The sprite's authored color is kept in originalColor, so tinting and
 * fading always start from it rather than from an already faded value.
 */
using UnityEngine;

using landetor.Client.Data;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Board
{
    public class UnitGridSlotSelectionMarker
    {
        private readonly GameViewSetup gameViewSetup;
        private GameObject gameObject;
        private SpriteRenderer spriteRenderer;
        private readonly Transform parentTransform;
        private readonly int gridSizeY;
        private Color originalColor;
        /// <summary>
        /// Starts as ALL, so the first selection whose element differs from ALL builds a marker;
        /// after that it holds the element whose prefab is currently instantiated.
        /// </summary>
        private UnitElement element = UnitElement.ALL;

        public UnitGridSlotSelectionMarker(GameViewSetup gameViewSetup, Transform parentTransform, int gridSizeY)
        {
            this.gameViewSetup = gameViewSetup;
            this.parentTransform = parentTransform;
            this.gridSizeY = gridSizeY;
        }

        public void Update(BoardSelection selection, int positionX)
        {
            // When no unit is selected, element and the existing marker are left alone, and the
            // marker simply fades out below.
            bool hasSelectedUnit = selection.selectedUnit;
            var selectedUnitElement = selection.selectedUnit && selection.selectedUnit.unitState != null 
                ? selection.selectedUnit.unitState.element 
                : UnitElement.NONE;
            
            // Pick marker if the element changed
            if (hasSelectedUnit && element != selectedUnitElement)
            {
                element = selectedUnitElement;
                // Any element without a dedicated prefab, including NONE, ends up with the rainbow
                // marker through the default case.
                GameObject originalObject = gameViewSetup.selectionMarkerRed;
                
                    switch (selectedUnitElement)
                    {
                        case UnitElement.RED: originalObject = gameViewSetup.selectionMarkerRed; break;
                        case UnitElement.GREEN: originalObject = gameViewSetup.selectionMarkerGreen; break;
                        case UnitElement.BLUE: originalObject = gameViewSetup.selectionMarkerBlue; break;
                        case UnitElement.YELLOW: originalObject = gameViewSetup.selectionMarkerYellow; break;
                        case UnitElement.PURPLE: originalObject = gameViewSetup.selectionMarkerPurple; break;
                        default: originalObject = gameViewSetup.selectionMarkerRainbow; break;
                    }

                if (gameObject)
                {
                    // One marker instance is kept per object, so the old one is removed before its
                    // replacement is made.
                    Object.Destroy(gameObject);
                }

                gameObject = (GameObject)Object.Instantiate(
                    originalObject,
                    new Vector3(0, 0, 0),
                    Quaternion.Euler(new Vector3(90, 0, 0)));
                // Kept inactive until the fade logic below raises its alpha above zero.
                gameObject.SetActive(false);

                // Setup parentTransform
                gameObject.transform.parent = parentTransform;
                // Scaling Y by gridSizeY stretches the marker over the whole column; for example,
                // a grid 5 rows tall gives a scale of (1, 5, 1).
                gameObject.transform.localScale = new Vector3(1.0F, gridSizeY, 1);
                gameObject.transform.localPosition = new Vector3(0, 0, -2.8F);
                spriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>(true)[0];
                // Alpha is set to 0 so that a freshly built marker always fades in from invisible.
                originalColor = spriteRenderer.color;
                spriteRenderer.color = new Color(
                    spriteRenderer.color.r,
                    spriteRenderer.color.g,
                    spriteRenderer.color.b,
                    0.0F);
            }

            if (gameObject)
            {
                // True only when the selected unit's slot and the current target are both in this
                // column.
                bool unitAtSlot =
                    selection.selectedUnit &&
                    selection.selectedUnit.slot &&
                        selection.selectedUnit.slot.position.x == positionX &&
                                selection.HasTarget() &&
                                selection.targetPosition.x == positionX;
                bool targetedAtSlot =
                    selection.HasTarget() && selection.targetPosition.x == positionX;
                // True whenever the selection has any target grid slot, whichever column that slot
                // is in.
                bool targetedLineUnitAtSlot = selection.targetUnitGridSlot != null;
                bool invalid = !unitAtSlot && !targetedLineUnitAtSlot;
                // Disabled when nothing is selected, or when neither the unit nor the target is in
                // this column; when both invalid and disable hold, disable decides the result.
                bool disable =
                    !selection.selectedUnit ||
                        (!unitAtSlot && !targetedAtSlot);

                Color destination = this.originalColor;
                float speed = gameViewSetup.selectionMarkerFadeInSpeed;

                if (invalid && !disable)
                {
                    // A component-wise multiply of the authored color by the invalid-move color
                    // tints the marker, alpha included.
                    destination.r *= gameViewSetup.selectionMarkerInvalidMoveColor.r;
                    destination.g *= gameViewSetup.selectionMarkerInvalidMoveColor.g;
                    destination.b *= gameViewSetup.selectionMarkerInvalidMoveColor.b;
                    destination.a *= gameViewSetup.selectionMarkerInvalidMoveColor.a;
                }

                if (disable)
                {
                    speed = gameViewSetup.selectionMarkerFadeOutSpeed;
                    destination.a = 0.0F;
                }

                // RGB jumps straight to the destination and only alpha is eased; for example,
                // alpha 0.2, destination 1, speed 4 and deltaTime 0.05 give a step of 0.2, so the
                // new alpha is 0.4.
                Color source = spriteRenderer.color;
                Color intermediate = new Color(
                    destination.r,
                    destination.g,
                    destination.b,
                    UnitSlotView.Lerp(source.a, destination.a, Time.deltaTime * speed));

                spriteRenderer.color = intermediate;
                // Deactivated once fully transparent, so a faded-out marker is not rendered.
                gameObject.SetActive(intermediate.a > 0.0F);
            }
        }
    }
}
