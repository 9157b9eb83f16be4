/*
 * A found match: the cells it covers, its origin cell and the type that found it. The origin stays
 * (-1, 0) until a type sets it.
 */
using System.Collections.Generic;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match
{
	public class Match
	{
		public System.Collections.Generic.List<Vector2i> coordsInvolved = new System.Collections.Generic.List<Vector2i>();
		public Vector2i origin = new Vector2i(-1, 0);
		public MatchType matchType;
	}
}
