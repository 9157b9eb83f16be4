/*
 * Menu click handlers that receive the clicked unit slot, unit card or item.
 */
using UnityEngine;

namespace landetor.Menu
{
    public delegate void OnSlotClicked(UnitSlot unitSlot);
    public delegate void OnUnitClicked(UnitCard unitCard);
    public delegate void OnItemClicked(Content.Item item);
}
