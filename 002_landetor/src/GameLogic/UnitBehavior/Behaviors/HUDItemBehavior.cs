/*
 * Shows or hides on-screen move arrows for a unit whose next step is stored under MoveBehavior's
 * custom-data keys. On showArrowEvent it compares the next move position with the current
 * position. It enables only the arrows for that step's directions that the definition allows, and
 * only while the unit is not paused. On hideArrowEvent it disables all four arrows.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class HUDItemBehavior : UnitBehavior
    {
        private readonly HUDItemBehaviorDefinition definition;

        private bool movingRight;
        private bool movingLeft;
        private bool movingUp;
        private bool movingDown;
        private bool unitPaused;

        public HUDItemBehavior(HUDItemBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        public override void FixedUpdate()
        {
        }

        private void ShowArrow()
        {
            SetNextDirection();
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Right, movingRight);
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Left, movingLeft);
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Down, movingDown);
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Up, movingUp);
        }


        private void SetNextDirection()
        {
            // Without a stored next position the previous flags are kept, so ShowArrow repeats the
            // last arrows. When a position is stored, a paused flag is read under its key too.
            if (parentUnit.customData.points.ContainsKey(MoveBehavior.CUSTOM_DATA_NEXT_MOVE_POSITION))
            {
                unitPaused = parentUnit.customData.bools[MoveBehavior.CUSTOM_DATA_PAUSED];
                Vector2i vector = parentUnit.customData.points[MoveBehavior.CUSTOM_DATA_NEXT_MOVE_POSITION] - parentUnit.GetPosition();
                // Example: next (3,2) from (2,2), not paused, with the right arrow allowed, sets
                // only movingRight. A diagonal step can light two arrows.
                movingLeft = vector.x < 0 && !unitPaused && definition.useLeftArrow;
                movingRight = vector.x > 0 && !unitPaused && definition.useRightArrow;
                movingUp = vector.y > 0 && !unitPaused && definition.useUpArrow;
                movingDown = vector.y < 0 && !unitPaused && definition.useDownArrow;
            }
        }

        private void HideAllArrows()
        {
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Left, false);
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Right, false);
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Up, false);
            ViewEvents.SetMoveArrowEnabled(UIUtils.Direction.Down, false);
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.showArrowEvent)
            {
                ShowArrow();
            }

            // Not else-if: if both event names match, the arrows are shown and then hidden.
            if (eventName == definition.hideArrowEvent)
            {
                HideAllArrows();
            }
        }
    }
}
