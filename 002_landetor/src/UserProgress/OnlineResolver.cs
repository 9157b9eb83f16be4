/*
 * Decides whether a location at a given difficulty must be played online. The answer is yes when
 * the build is online-only, the location needs online to start, or the difficulty is raidable;
 * otherwise it is offline.
 */
using landetor.Game;
using landetor.UserProgress.Data;
using landetor.Client.Services;
using landetor.Scripts;

namespace landetor.UserProgress
{
    public class OnlineResolver
    {
        readonly BuildSettings buildSettings;
        public OnlineResolver(BuildSettings buildSettings) {
            this.buildSettings = buildSettings;
        }
        
        public bool ShouldPlayOnline(Location location, Difficulty difficulty) {
            if (buildSettings.onlineOnly) {
                return true;
            }

            //Always online
            if (location.startRequiresOnline) {
                return true;
            }

            //Raid Level
            if (LocationProgression.IsRaidableDifficulty(difficulty)) {
                return true;
            }

            return false;
        }
    } 
}
