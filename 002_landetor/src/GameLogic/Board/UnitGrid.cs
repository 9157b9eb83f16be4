/*
 * Stores the board's units in a column-major grid of slots, sized from a grid definition plus
 * extraRows spare rows above it, and keeps a list of the distinct units placed. A unit larger than
 * one cell occupies its whole rectangle, counted from the origin cell at its lowest x and y, and
 * its own slot is that origin cell. The copy constructor and Set(SortableGrid) only move unit
 * references between slots. SetUnit, Remove and Set(UnitGrid) also keep allUnits and each unit's
 * slot in step.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;
using landetor.Game.Skills.TileEffects;

namespace landetor.GameLogic.Board
{
    using GameLogic = global::landetor.GameLogic;
    public class UnitGrid : SortableGrid
    {
        public GridDefinition gridDefinition;
        public Vector2i size { get; private set; }
        /// <summary>
        /// Indexed slots[x][y]; each column holds size.y + extraRows slots.
        /// </summary>
        private readonly List<List<UnitGridSlot>> slots;
        /// <summary>
        /// Holds each placed unit once, however many cells it covers.
        /// </summary>
        private readonly List<GameLogic.Board.Unit.Unit> allUnits = new List<GameLogic.Board.Unit.Unit>();
        private readonly List<GameLogic.Board.Unit.Unit> allUnitsSnapShot = new List<GameLogic.Board.Unit.Unit>();

        public UnitGrid(GridDefinition gridDefinition)
        {
            this.gridDefinition = gridDefinition;
            size = new Vector2i(gridDefinition.sizeX, gridDefinition.sizeY);
            slots = new List<List<UnitGridSlot>>(gridDefinition.sizeX);
            for(int x = 0; x < gridDefinition.sizeX; x++)
            {
                slots.Add(new List<UnitGridSlot>());
                for(int y = 0; y < gridDefinition.sizeY + extraRows; y++)
                {
                    // Definition slots are stored row by row, so cell (x, y) sits at index y *
                    // sizeX + x; in a 4-wide grid, cell (1, 2) reads index 9. Rows at or above
                    // sizeY get a default definition.
                    GridSlotDefinition slotDef = (y < gridDefinition.sizeY) ? gridDefinition.slots[y * gridDefinition.sizeX + x] : new GridSlotDefinition();
                    slots[x].Add(new UnitGridSlot(this, slotDef, x, y));
                }
            }
        }

        /// <summary>
        /// The copy gets new slots that hold the same units. Its allUnits list starts empty, its
        /// slots carry no tile effects, and the units' own slots are not changed.
        /// </summary>
        public UnitGrid(UnitGrid other)
        {
            gridDefinition = other.gridDefinition;
            size = other.size;
            slots = new List<List<UnitGridSlot>>(size.x);
            for(int x = 0; x < size.x; x++)
            {
                slots.Add(new List<UnitGridSlot>());
                for(int y = 0; y < size.y + extraRows; y++)
                {
                    GridSlotDefinition slotDef = (y < gridDefinition.sizeY) ? gridDefinition.slots[y * gridDefinition.sizeX + x] : new GridSlotDefinition();
                    UnitGridSlot slot = new UnitGridSlot(this, slotDef, x, y);
                    slot.SetUnit(other[x, y].unit);
                    slots[x].Add(slot);
                }
            }
        }

        /// <summary>
        /// One row more than the definition, unlike the extraRows buffer of 5 used for storage.
        /// </summary>
        public int sizePaddedY
        {
            get
            {
                return size.y + 1;
            }
        }

        public int extraRows
        {
            get
            {
                return 5;
            }
        }

        public SortableItem GetItem(int x, int y)
        {
            return this[x, y].unit;
        }

        public SortableGrid ShallowCopy()
        {
            return new UnitGrid(this);
        }

        /// <summary>
        /// Writes units into the slots only; allUnits and each unit's slot are left as they were.
        /// </summary>
        public void Set(SortableGrid other)
        {
            for(int x = 0; x < size.x; x++)
            {
                for(int y = 0; y < size.y + extraRows; y++)
                {
                    slots[x][y].SetUnit((GameLogic.Board.Unit.Unit)other.GetItem(x, y));
                }
            }
        }

        public bool IsVoid(int x ,int y)
        {
            // A null slot reads as not void.
            return slots[x][y] != null && slots[x][y].IsVoid();
        }

        public UnitGridSlot this[int x, int y]
        {
            get
            {
                return slots[x][y];
            }
        }

        public void Destroy()
        {
            foreach(List<UnitGridSlot> col in slots)
            {
                foreach(UnitGridSlot slot in col)
                {
                    // Each slot destroys the unit it holds, so a multi-cell unit receives Destroy
                    // once for every cell it covers.
                    slot.Destroy();
                }
            }
        }

        public void StepStartTurn()
        {
            for(int x = 0; x < slots.Count; x++)
            {
                List<UnitGridSlot> column = slots[x];
                for(int y = 0; y < column.Count; y++)
                {
                    column[y].StepStartTurn();
                }
            }
        }

        public void SetUnit(Vector2i position, GameLogic.Board.Unit.Unit unit)
        {
            if(unit)
            {
                Vector2i size = unit.size;

                for (int i = 0; i < size.x; i++)
                {
                    for (int j = 0; j < size.y; j++)
                    {
                        // A unit already in a covered cell is dropped from allUnits and detached
                        // from its slot before the new unit takes the cell.
                        if (slots[position.x + i][position.y + j].unit != null)
                        {
                            allUnits.Remove(slots[position.x + i][position.y + j].unit);
                            slots[position.x + i][position.y + j].unit.slot = null;
                        }
                        slots[position.x + i][position.y + j].SetUnit(unit);
                    }
                }

                if (!allUnits.Contains(unit))
                {
                    allUnits.Add(unit);
                }

                // The unit records only the origin cell, even when it covers several cells.
                unit.SetSlot(slots[position.x][position.y]);
            }
            else
            {
                // A null unit clears just this one cell and leaves allUnits unchanged.
                slots[position.x][position.y].SetUnit(null);
            }
        }

        public void Remove(Vector2i position)
        {
            // Coordinates with a negative component remove nothing.
            if (position.x < 0 || position.y < 0)
            {
                return;
            }

            // The size comes from the unit at this position, so the position must be that unit's
            // origin cell for the whole rectangle to be cleared.
            var size = slots[position.x][position.y].unit.size;

            for (int i = 0; i < size.x; i++)
            {
                for (int j = 0; j < size.y; j++)
                {
                    Unit.Unit unit = slots[position.x + i][position.y + j].unit;
                    if (unit)
                    {
                        allUnits.Remove(unit);
                        unit.slot = null;
                    }
                    slots[position.x + i][position.y + j].SetUnit(null);
                }
            }
        }

        public void SetUnit(Vector2i pos, SortableItem unit, float visualOffset)
        {
            Unit.Unit u = (Unit.Unit)unit;
            // The value is added to the unit's current offset.y, so repeated placements add up.
            u.offset.y += visualOffset;
            SetUnit(pos, u);
        }

        public void RemoveUnit(Unit.Unit unit)
        {
            Remove(unit.GetPosition());
        }

        public void Set(UnitGrid other)
        {
            for (int x = 0; x < size.x; x++)
            {
                for (int y = 0; y < size.y + extraRows; y++)
                {
                    Unit.Unit unit = other[x, y].unit;
                    slots[x][y].SetUnit(unit);
                    if (unit)
                    {
                        if (!allUnits.Contains(unit))
                        {
                            allUnits.Add(unit);
                        }

                        Vector2i unitPosition = unit.GetPosition();
                        // Only the origin cell becomes the unit's slot; the other covered cells
                        // just hold a reference to it.
                        if (unitPosition.x == x && unitPosition.y == y)
                        {
                            unit.SetSlot(slots[x][y]);
                        }
                    }
                }
            }
        }

        public List<GameLogic.Board.Unit.Unit> GetAllUnitsSnapshot()
        {
            // The same list object is refilled on every call. A caller can iterate it while
            // allUnits changes, but the next call overwrites its contents.
            allUnitsSnapShot.Clear();
            foreach (GameLogic.Board.Unit.Unit u in allUnits)
            {
                allUnitsSnapShot.Add(u);
            }

            return allUnitsSnapShot;
        }

        public List<GameLogic.Board.Unit.Unit> GetAllUnits()
        {
            // This is the live list, which later SetUnit and Remove calls modify.
            return allUnits;
        }

        public void SwapUnits(Vector2i from, Vector2i to)
        {
            // Swaps single cells only and does not update allUnits; the other cells of a
            // multi-cell unit stay as they were.
            var fromSlot = slots[from.x][from.y];
            var toSlot = slots[to.x][to.y];
            var fromUnit = fromSlot.unit;
            var toUnit = toSlot.unit;
            
            fromSlot.SetUnit(toUnit);
            if (toUnit)
            {
                toUnit.SetSlot(fromSlot);
            }
            
            toSlot.SetUnit(fromUnit);
            if (fromUnit)
            {
                fromUnit.SetSlot(toSlot);
            }
        }

        /// <summary>
        /// Scans every slot, including the extra rows, and stops at the first slot that has
        /// effects.
        /// </summary>
        public bool HasTileEffects()
        {
            for(int x = 0; x < slots.Count; x++)
            {
                List<UnitGridSlot> column = slots[x];
                for(int y = 0; y < column.Count; y++)
                {
                    UnitGridSlot currentSlot = column[y];
                    if (currentSlot.HasTileEffects())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
