/*
 * Picks the crest type for a map location. Dungeons get Dungeon, except the dwarven dwellings
 * location, which gets Bonus. Other locations map their encounter type to the same-named crest,
 * and any other type falls back to Boss.
 */
using landetor.Content;
using landetor.Game;

namespace landetor.Menu {
	class CrestUtils {
		public static CrestType GetCrestType(Universe universe, Game.Location location, bool isDungeon = false) {
			if (isDungeon) {
				if (location == universe.standardLocations.dwarvenDwellingsLocation) {
					return CrestType.Bonus;
				}
				return CrestType.Dungeon;
			}

			if (location.encounterType == Game.Location.EncounterType.Normal) {
				return CrestType.Normal;
			}
			if (location.encounterType == Game.Location.EncounterType.Elite) {
				return CrestType.Elite;
			}
			if (location.encounterType == Game.Location.EncounterType.Bonus) {
				return CrestType.Bonus;
			}
			if (location.encounterType == Game.Location.EncounterType.Bounty) {
				return CrestType.Bounty;
			}
			return CrestType.Boss;
		}
	}
}
