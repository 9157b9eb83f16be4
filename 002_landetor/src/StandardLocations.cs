/*
 * Asset holding references to specific location definitions, each field naming a particular place
 * in the game's progression or tutorials.
 */
using landetor.Content;
using landetor.Game;

namespace landetor {
    public class StandardLocations : SPScriptableObject {
        public Location firstLocation;
        public Location secondLocation;
        public Location dwarvenDwellingsLocation;
        public Location heroicTutorialLocation;
        public Location triggerRepeatBasicSkillsLocation;
        public Location repeatBasicSkillsLocation;
        public Location locationMarkerTutorialStopLocation;
        public Location bountyLocation;
        public Location lastTrackMovesLocation;
        public Location switchUnitTutorialLocation;
        public Location endOfGameLocation;
    }
}
