/*
 * Turns a dropped color bomb into a colored column when it settles on a matching piece. Every move
 * sets a flag, and FixedUpdate then polls stability. Once the bomb has settled, it inspects the
 * unit directly below it: a unit of the same type with no element is consumed and yields ALL,
 * while an elemental unit lends its element. The flag clears whenever the bomb settles, whether or
 * not it transforms.
 */
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class ColorBombBehavior : UnitBehavior
    {
        private readonly GameEvents gameEvents;
        /// <summary>
        /// Set by each move and cleared once the bomb is stable, so the check below runs once per
        /// landing.
        /// </summary>
        private bool dropped;


        public ColorBombBehavior(ColorBombBehaviorDefinition colorBombBehaviorDefinition, Unit unit, GameEvents gameEvents) : base(colorBombBehaviorDefinition, unit)
        {
            this.gameEvents = gameEvents;

            // OnStable does nothing; the subscription stays until the bomb transforms or Destroy
            // runs.
            gameEvents.onStable += OnStable;
        }

        public override void StepStartTurn()
        {
        }

        public override void StepEndTurn()
        {
        }

        public override void Destroy()
        {
            gameEvents.onStable -= OnStable;
        }

        public override void OnUnitMoved()
        {
            dropped = true;
        }

        public override void FixedUpdate()
        {
            if (dropped)
            {
                parentUnit.UpdateStable();
                if (parentUnit.IsStable())
                {
                    Unit unit = parentUnit.board.GetUnit(parentUnit.GetPosition().x, parentUnit.GetPosition().y - 1);
                    if (parentUnit.GetPosition().y > 0 && unit)
                    {
                        // Example: below is the same type with element NONE, so the element
                        // becomes ALL and the lower unit vanishes. If below has any element,
                        // whatever its type, the bomb takes that element and the lower unit stays.
                        if (unit.type == parentUnit.type || unit.unitState.element != UnitElement.NONE)
                        {
                            UnitElement element = unit.unitState.element;
                            if (element == UnitElement.NONE)
                            {
                                element = UnitElement.ALL;
                                unit.Vanish();
                            }

                            parentUnit.SetForm(UnitForm.Column, parentUnit.unitState.level, null, false, element);
                            // Destroy removes the handler again; removing a delegate that is no
                            // longer attached leaves a C# event unchanged.
                            gameEvents.onStable -= OnStable;
                        }
                    }

                    // Cleared even when nothing below matches, so a bomb that lands on a
                    // non-matching unit waits for the next move.
                    dropped = false;
                }
            }
        }

        public void OnStable(Board.Board board)
        {
        }
    }
}
