using System;
using System.Collections.Generic;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// Per-placement values a level gives one unit (for example a boss's rank or its move area),
	/// stored as key/value lists and read back as dictionaries by the unit's behaviors.
	/// </summary>
	[Serializable]
	public class WaveItemInstanceData
	{
		public List<KeyValuePairs.IntPair> ints = new List<KeyValuePairs.IntPair>();
		public List<KeyValuePairs.BoolPair> bools = new List<KeyValuePairs.BoolPair>();

		/// <summary>
		/// A new dictionary on every call; a key listed twice keeps its last value.
		/// </summary>
		public Dictionary<string, int> GetInts()
		{
			Dictionary<string, int> result = new Dictionary<string, int>();
			foreach (KeyValuePairs.IntPair pair in ints)
			{
				result[pair.key] = pair.value;
			}
			return result;
		}

		public Dictionary<string, bool> GetBools()
		{
			Dictionary<string, bool> result = new Dictionary<string, bool>();
			foreach (KeyValuePairs.BoolPair pair in bools)
			{
				result[pair.key] = pair.value;
			}
			return result;
		}
	}
}
