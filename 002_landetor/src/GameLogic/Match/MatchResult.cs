/*
 * Holds a did-match flag and a mana bonus value, with no logic.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match
{
	public class MatchResult
	{
		public bool didMatch;
		public int manaBonus;
	}
}
