/*
 * Represents one cell of a UnitGrid: its fixed position, its definition, an optional spawner, a
 * void flag and the tile effects on it. Assigning a unit through SetUnit tells every tile effect
 * that the old unit has left and the new one has entered, so effects can track occupancy. Adding
 * an effect whose id is already present stacks it onto the existing effect.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;
using landetor.Game.Skills.TileEffects;

namespace landetor.GameLogic.Board
{
    using GameLogic = global::landetor.GameLogic;
    public class UnitGridSlot
    {
        public UnitGrid unitGrid;
        public GridSlotDefinition definition;
        public readonly Vector2i position;
        public Spawner spawner;
        private bool isVoid;
        public List<ITileEffect> tileEffects = new List<ITileEffect>();

        public UnitGridSlot(UnitGrid unitGrid, GridSlotDefinition definition, int x, int y)
        {
            this.unitGrid = unitGrid;
            this.definition = definition;
            position = new Vector2i(x, y);
            unit = null;
            // A spawner exists only when the definition marks the cell as a spawner.
            spawner = (definition.spawner.IsSpawner()) ? new Spawner(this) : null;
            isVoid = definition.isVoid;
        }

        public GameLogic.Board.Unit.Unit unit { get; private set; }

        public bool IsVoid()
        {
            return isVoid;
        }

        public void SetVoid(bool setValue)
        {
            isVoid = setValue;
        }

        public void SetUnit(GameLogic.Board.Unit.Unit unit)
        {
            // The exit notice goes to the old unit before the field changes, and the enter notice
            // comes after, even when the same unit is assigned again.
            if (this.unit != null)
            {
                for (int i = 0; i < tileEffects.Count; i++)
                {
                    tileEffects[i].OnUnitExit(this.unit);
                }
            }

            this.unit = unit;

            if (this.unit != null)
            {
                for (int i = 0; i < tileEffects.Count; i++)
                {
                    tileEffects[i].OnUnitEnter(this.unit);
                }
            }
        }

        public void EditorRefresh()
        {
            // Rebuilds the spawner and the void flag from the definition, replacing the current
            // spawner and undoing any SetVoid change.
            spawner = (definition.spawner.IsSpawner()) ? new Spawner(this) : null;
            isVoid = definition.isVoid;
        }

        public void Destroy()
        {
            if(unit)
            {
                unit.Destroy(true);
            }
            // Clears the field directly rather than through SetUnit, so tile effects get no
            // OnUnitExit.
            unit = null;
        }

        public bool IsEmpty()
        {
            return unit == null;
        }

        public void StepStartTurn()
        {
            for(int i = 0; i < tileEffects.Count; i++)
            {
                tileEffects[i].StepStartTurn();
            }
        }

        public bool HasTileEffects()
        {
            return tileEffects.Count > 0;
        }

        public bool AddTileEffect(ITileEffect tileEffect)
        {
            foreach(ITileEffect e in tileEffects)
            {
                // Effects are matched by id. A duplicate is merged into the existing effect, and
                // false tells the caller it was not added.
                if (e.id == tileEffect.id)
                {
                    e.StackEffects(tileEffect);
                    return false;
                }
            }
            
            // A unit already in the slot gets no OnUnitEnter for this newly added effect.
            tileEffects.Add(tileEffect);
            return true;
        }

        public static implicit operator bool(UnitGridSlot unitGridSlot)
        {
            // Lets a slot be tested as if (slot); the result is true for any non-null slot.
            return !ReferenceEquals(unitGridSlot, null);
        }
    }
}
