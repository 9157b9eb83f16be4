/*
 * Helpers that the match types share to find merge runs and to apply a found Match, either to the
 * live Board or to the MatchGrid snapshot. The Board-side helpers move buffs, strength and form
 * onto the origin unit and merge the other units into it. DeleteToPointOfOrigin is the grid-side
 * counterpart, removing the non-origin cells. Strength sums, origin selection and a vertical merge
 * scan support the individual match types.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Match
{
	public static class MatchUtil
	{
		/// <summary>
		/// This single static worker list is shared by every FindMerge call, so calls must not
		/// overlap.
		/// </summary>
		private static List<Vector2i> coordsInvolvedWorker = new List<Vector2i>();
	
		/// <summary>
		/// Sets every unit in the match, origin included, to the given form while keeping its
		/// level.
		/// </summary>
		public static void ChangeToForm(Match pMatch, Board.Board board, UnitForm form)
		{
			for (int i = 0; i < pMatch.coordsInvolved.Count; i++)
			{
				Vector2i coords = pMatch.coordsInvolved[i];

				var unit = board.GetUnit(coords.x, coords.y);
				unit.SetForm(form, unit.unitState.level);
			}
		}
	
		public static void Fuse(Match match, Board.Board board)
		{
			Unit originUnit = board.GetUnit(match.origin);
		
			// The fuse bonus and the OnFuse attack are applied to the origin before the other
			// units merge into it.
			originUnit.AddStrength(originUnit.GetUnitStats().fuseBonus);
			originUnit.Attack(UserProgress.AttackTrigger.OnFuse);
			MatchUtil.MergeToPointOfOrigin(match, board, Vector2.zero);
		}

		public static void MergeToPointOfOrigin(Match match, Board.Board board, Vector2 offset, UnitForm intoForm = UnitForm.Invalid, int strengthBonus = 0, bool replace = false)
		{
			// Buffs move first, while every involved unit is still on the board to be read.
			TransferBuffs(match, board);
		
			Unit originUnit = board.GetUnit(match.origin);
			
			for (int i = 0; i < match.coordsInvolved.Count; i++)
			{
				Vector2i coords = match.coordsInvolved[i];
                var currentUnit = board.GetUnit(coords.x, coords.y);
				// Non-origin units merge into the origin with the offset. With replace, the origin
				// also merges into itself and skips both other branches.
				if (currentUnit != originUnit || replace)
				{
					currentUnit.MergeInto(board.GetUnit(match.origin), offset);
				}
				else if (intoForm != UnitForm.Invalid)
				{
					currentUnit.MatchInto(intoForm, strengthBonus);
				}
				else
				{
					currentUnit.FuseInto();
				}
			}
		}

		/// <summary>
		/// Removes every non-origin cell from the MatchGrid. If a form is given, it also updates
		/// the origin cell's form, sort order and size; with Invalid the origin stays as it is.
		/// </summary>
		public static void DeleteToPointOfOrigin(Match match, MatchGrid grid, UnitForm intoForm = UnitForm.Invalid)
		{
			for (int i = 0; i < match.coordsInvolved.Count; i++)
			{
				Vector2i coords = match.coordsInvolved[i];
				if (match.origin != coords)
				{
					grid.Remove(coords);
				}
				else if (intoForm != UnitForm.Invalid)
				{
					// matchUnits is indexed as an array, so these assignments change the stored
					// struct in place.
					grid.matchUnits[coords.x, coords.y].form = intoForm;
					grid.matchUnits[coords.x, coords.y].sortOrder = UserProgress.UnitCalculator.GetSortOrder(intoForm == UnitForm.Wall, intoForm == UnitForm.Column || intoForm == UnitForm.Large2x2 || intoForm == UnitForm.TorL, coords.y);
					// Large2x2 becomes 2 × 2, and every other form, such as Wall, Column or TorL,
					// becomes 1 × 1.
					grid.matchUnits[coords.x, coords.y].size = intoForm == UnitForm.Large2x2 ? new Vector2i(2, 2) : Vector2i.One;
				}
			}
		}

		/// <summary>
		/// Collects the buffs of every non-origin unit, keeping only the first buff seen for each
		/// id, and passes the list to the origin. The origin's own buffs are not gathered. For
		/// example, A with ids 1 and 2 and B with ids 2 and 3 give 1, 2 and 3, with 2 taken from A.
		/// </summary>
		private static void TransferBuffs(Match match, Board.Board board)
		{
			List<Game.Skills.Buffs.IBuff> buffsFound = new List<Game.Skills.Buffs.IBuff>();
			for (int i = 0; i < match.coordsInvolved.Count; i++)
			{
				var coord = match.coordsInvolved[i];
				if (coord == match.origin)
				{
					continue;
				}
							
				Unit unit = board.GetUnit(coord);
				var buffs = unit.GetBuffs();
				foreach (var buff in buffs)
				{
					bool alreadyExists = false;
					foreach (var buffFound in buffsFound)
					{
						alreadyExists |= buffFound.id == buff.id;
					}

					if (!alreadyExists)
					{
						buffsFound.Add(buff);
					}
				}
			}
			
			Unit originUnit = board.GetUnit(match.origin);
			originUnit.TransferBuffs(buffsFound);
		}

		/// <summary>
		/// Sums only the units that are charging an attack; returns 0 if none are.
		/// </summary>
		public static int GetStrengthOfAttackingUnits(Match pMatch, Board.Board board)
		{
			int strength = 0;
			for (int i = 0; i < pMatch.coordsInvolved.Count; i++)
			{
				Vector2i coords = pMatch.coordsInvolved[i];
				var unit = board.GetUnit(coords.x, coords.y);
				if (unit.IsChargingAttack())
				{			
					strength += unit.GetStrength();
				}
			}
			return strength;
		}
		
		/// <summary>
		/// Sums the strength of every unit in the match, whether or not it is charging.
		/// </summary>
		public static int GetStrengthOfUnits(Match pMatch, Board.Board board)
		{
			int strength = 0;
			for (int i = 0; i < pMatch.coordsInvolved.Count; i++)
			{
				Vector2i coords = pMatch.coordsInvolved[i];
				var unit = board.GetUnit(coords.x, coords.y);
				strength += unit.GetStrength();
			}
			return strength;
		}

		/// <summary>
		/// Returns the index of the first coordinate in latestActionColumn, otherwise Count / 2; an
		/// empty list gives 0.
		/// </summary>
		public static int GetIndexOfLatestAction(List<Vector2i> coords, int latestActionColumn)
		{
			int originIndex = -1;
			for (int i = 0; i < coords.Count; i++)
			{
				if (coords[i].x == latestActionColumn)
				{
					originIndex = i;
					break;
				}
			}

			if (originIndex < 0)
			{
				originIndex = coords.Count / 2;
			}
			
			return originIndex;
		}
		
		/// <summary>
		/// Scans upward from the start cell, which is compared with itself, until a cell fails or
		/// paddedSizeY is reached. Two or more cells make a match, with the bottom cell as origin.
		/// </summary>
		public static Match FindMerge(MatchGrid grid, int posX, int posY, MatchRules rules)
		{
			coordsInvolvedWorker.Clear();
			
			MatchUnit originUnit = grid.GetUnit(posX, posY);
			for (int i = posY; i < grid.paddedSizeY; i++)
			{
				MatchUnit compareUnit = grid.GetUnit(posX, i);
				if (rules.CanMatch(originUnit, compareUnit))
				{
					coordsInvolvedWorker.Add(new Vector2i(posX, i));
				}
				else
				{
					break;
				}
			}

			if (coordsInvolvedWorker.Count >= 2)
			{
				Match match = new Match();
				Util.CopyList(coordsInvolvedWorker, match.coordsInvolved);
				match.origin = match.coordsInvolved[0];
				return match;
			}
			
			return null;
		}
	}
}
