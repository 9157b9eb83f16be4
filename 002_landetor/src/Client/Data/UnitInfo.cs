/*
 * Describes one owned unit; the rune-slot and statue lists start empty, never null.
 */
using System.Collections.Generic;

namespace landetor.Client.Data
{
    public class UnitInfo
    {
        public string unitId;
        public int rank;
        public List<int> filledRuneSlots = new List<int>();
        public List<string> statues = new List<string>();
    }
}
