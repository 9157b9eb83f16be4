/*
 * Describes another player's profile; lineup and units start as empty collections, so a new
 * instance never holds null for them.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board.Unit;

namespace landetor.Client.Data
{
    public class ExtendedPlayerInfo
    {
        public string userId;
        public int level;
        public string name;
        public string avatar;
        public Dictionary<UnitElement, string> lineup = new Dictionary<UnitElement, string>();
        public List<UnitInfo> units = new List<UnitInfo>();
    }
}
