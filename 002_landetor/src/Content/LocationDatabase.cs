using System.Collections.Generic;
using System.Linq;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// How the universe's locations hang together, worked out once from their unlock criteria:
    /// a location's dungeon is the dungeon entrance closest to it along the locations it requires,
    /// and its area starters are the locations it requires directly.
    /// </summary>
    public class LocationDatabase
    {
        private readonly Universe universe;
        private readonly Dictionary<Location, List<Location>> dungeonLocations = new Dictionary<Location, List<Location>>();
        private readonly Dictionary<Location, Location> closestEntrances = new Dictionary<Location, Location>();
        private readonly Dictionary<Location, List<Location>> areaStarters = new Dictionary<Location, List<Location>>();

        public LocationDatabase(Universe universe)
        {
            this.universe = universe;

            // Dungeon locations are listed in ascending order, so the first one is where a dungeon
            // is entered.
            foreach (Location location in universe.locations.Where(l => l != null).OrderBy(l => l.order))
            {
                Location entrance = FindClosestEntrance(location);
                if (entrance == null)
                {
                    continue;
                }

                closestEntrances[location] = entrance;
                List<Location> locations;
                if (!dungeonLocations.TryGetValue(entrance, out locations))
                {
                    locations = new List<Location>();
                    dungeonLocations.Add(entrance, locations);
                }
                locations.Add(location);
            }
        }

        /// <summary>
        /// Null for a location outside any dungeon.
        /// </summary>
        public Location GetClosestEntranceForLocationInDungeon(Location location)
        {
            Location entrance;
            if (location != null && closestEntrances.TryGetValue(location, out entrance))
            {
                return entrance;
            }

            return null;
        }

        /// <summary>
        /// The locations inside the entrance's dungeon, in ascending order; empty when there are
        /// none.
        /// </summary>
        public List<Location> GetDungeonLocations(Location dungeonEntrance)
        {
            List<Location> locations;
            if (dungeonEntrance != null && dungeonLocations.TryGetValue(dungeonEntrance, out locations))
            {
                return locations;
            }

            return new List<Location>();
        }

        /// <summary>
        /// The locations whose completion the location requires; empty when it requires none.
        /// </summary>
        public List<Location> GetAreaStarters(Location location)
        {
            List<Location> starters;
            if (!areaStarters.TryGetValue(location, out starters))
            {
                starters = new List<Location>();
                if (location.unlockCriteria != null)
                {
                    foreach (Location required in location.unlockCriteria.requiredCompletedOnceLocations.Concat(location.unlockCriteria.requiredCurrentlyCompletedLocations))
                    {
                        if (required != null && !starters.Contains(required))
                        {
                            starters.Add(required);
                        }
                    }
                }
                areaStarters.Add(location, starters);
            }

            return starters;
        }

        /// <summary>
        /// The first story quest, in universe order, that starts or is claimed at the location;
        /// null when there is none.
        /// </summary>
        public Quest GetStoryQuest(Location location)
        {
            foreach (Quest quest in universe.quests)
            {
                if (quest != null && quest.IsStoryQuest() && (quest.startCriteria.location == location || quest.GetClaimLocation() == location))
                {
                    return quest;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the required locations breadth first and returns the first dungeon entrance met,
        /// so the nearest entrance wins. A location is never inside its own dungeon.
        /// </summary>
        internal static Location FindClosestEntrance(Location location)
        {
            var visited = new HashSet<Location> { location };
            var queue = new Queue<Location>();
            EnqueueRequired(location, visited, queue);
            while (queue.Count > 0)
            {
                Location required = queue.Dequeue();
                if (required.isDungeonEntrance)
                {
                    return required;
                }
                EnqueueRequired(required, visited, queue);
            }

            return null;
        }

        private static void EnqueueRequired(Location location, HashSet<Location> visited, Queue<Location> queue)
        {
            if (location.unlockCriteria == null)
            {
                return;
            }

            foreach (Location required in location.unlockCriteria.requiredCompletedOnceLocations.Concat(location.unlockCriteria.requiredCurrentlyCompletedLocations))
            {
                if (required != null && visited.Add(required))
                {
                    queue.Enqueue(required);
                }
            }
        }
    }
}
