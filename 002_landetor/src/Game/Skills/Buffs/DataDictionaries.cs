using System.Collections.Generic;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Buffs
{
    /// <summary>
    /// Runtime values that behaviours and skills keep on a unit or a board under string keys,
    /// one dictionary per value type, so one behaviour can publish state for others to read.
    /// Nothing here is serialized; Clear empties every dictionary.
    /// </summary>
    public class DataDictionaries
    {
        public readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly Dictionary<string, Vector2i> points = new Dictionary<string, Vector2i>();
        public readonly Dictionary<string, List<Vector2i>> pointLists = new Dictionary<string, List<Vector2i>>();

        /// <summary>
        /// Returns the list stored under key, adding an empty one first if there is none, so
        /// every caller asking for the same key shares one list.
        /// </summary>
        public List<Vector2i> GetOrCreatePointList(string key)
        {
            List<Vector2i> list;
            if (!pointLists.TryGetValue(key, out list))
            {
                list = new List<Vector2i>();
                pointLists.Add(key, list);
            }

            return list;
        }

        public void Clear()
        {
            ints.Clear();
            bools.Clear();
            points.Clear();
            pointLists.Clear();
        }
    }
}
