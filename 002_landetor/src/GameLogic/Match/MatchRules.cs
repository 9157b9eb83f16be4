/*
 * Decides whether two cells can pair in a match. Both must be matchable and unused, the origin's
 * form must be in originForms, and the secondary's form must be in secondaryForms. When
 * sameElement is set, their elements must also be equal.
 */
using landetor.GameLogic.Board.Unit;

namespace landetor.GameLogic.Match
{
	public class MatchRules
	{
		public System.Collections.Generic.List<UnitForm> originForms;
		public System.Collections.Generic.List<UnitForm> secondaryForms;
		public bool sameElement;

		/// <summary>
		/// Wraps each form in a new one-item list; the list constructor below keeps the given lists
		/// instead.
		/// </summary>
		public MatchRules(UnitForm originForm, UnitForm secondaryForm, bool sameElement)
		{
			this.originForms = new System.Collections.Generic.List<UnitForm>();
			this.originForms.Add(originForm);
			this.secondaryForms = new System.Collections.Generic.List<UnitForm>();
			this.secondaryForms.Add(secondaryForm);
			this.sameElement = sameElement;
		}

		public MatchRules(System.Collections.Generic.List<UnitForm> originForms, System.Collections.Generic.List<UnitForm> secondaryForms, bool sameElement = true)
		{
			this.originForms = originForms;
			this.secondaryForms = secondaryForms;
			this.sameElement = sameElement;
		}

		/// <summary>
		/// Both form lists are scanned in full with no early exit. Example: rules (Base, Base)
		/// reject a Large2x2 secondary on its form even if everything else passes.
		/// </summary>
		public bool CanMatch(MatchUnit origin, MatchUnit secondary)
		{
			var originCanMatch = origin.canMatch && secondary.canMatch;
			var originUsed = origin.used || secondary.used;
			var originFormAccepted = false;
			for (var i = 0; i < originForms.Count; i++)
			{
				if (origin.form == originForms[i])
				{
					originFormAccepted = true;
				}
			}
			var secondaryFormAccepted = false;
			for (var i = 0; i < secondaryForms.Count; i ++)
			{
				if (secondary.form == secondaryForms[i])
				{
					secondaryFormAccepted = true;
				}
			}
			return originCanMatch
				&& !originUsed
				&& originFormAccepted
				&& secondaryFormAccepted
				&& (!this.sameElement || origin.element == secondary.element);
		}
	}
}
