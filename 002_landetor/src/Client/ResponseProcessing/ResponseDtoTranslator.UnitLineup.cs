/*
 * Copies the per-element unit lineup strings from a lineup DTO into a dictionary keyed by
 * UnitElement, one check for each of the five elements.
 */
using System.Collections.Generic;
using landetor.Client.DTO.Common;
using landetor.GameLogic.Board.Unit;

namespace landetor.Client.ResponseProcessing
{
    public static class ResponseDtoTranslator
    {
        public static void ApplyUnitLineup(LineupDto source, Dictionary<UnitElement, string> target)
        {
            // Null or empty values are skipped, so an element missing from the response keeps
            // whatever string the target already held, while a non-empty value adds or replaces
            // the entry.
            if (!string.IsNullOrEmpty(source.unitLineup.BLUE))
            {
                target[UnitElement.BLUE] = source.unitLineup.BLUE;
            }
            if (!string.IsNullOrEmpty(source.unitLineup.GREEN))
            {
                target[UnitElement.GREEN] = source.unitLineup.GREEN;
            }
            if (!string.IsNullOrEmpty(source.unitLineup.PURPLE))
            {
                target[UnitElement.PURPLE] = source.unitLineup.PURPLE;
            }
            if (!string.IsNullOrEmpty(source.unitLineup.RED))
            {
                target[UnitElement.RED] = source.unitLineup.RED;
            }
            if (!string.IsNullOrEmpty(source.unitLineup.YELLOW))
            {
                target[UnitElement.YELLOW] = source.unitLineup.YELLOW;
            }
        }
    }
}
