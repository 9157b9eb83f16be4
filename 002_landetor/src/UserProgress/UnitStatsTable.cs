/*
 * Unity asset that wraps one per-level stats table so it can be authored in the editor.
 */
using UnityEngine;

namespace landetor.UserProgress
{
	public class UnitStatsTable : ScriptableObject
	{
		public UnitStatsTableData data;
	}
}
