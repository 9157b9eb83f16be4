/*
 * Narrows a list of candidate cells to those a skill may hit and keeps their input order. The
 * position filter always applies. The unit, baseline, stun and duplicate checks run only when
 * canHitEmpty is false, and positionFilter is expected to be set.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.SkillTargeter
{
	using Board = global::landetor.GameLogic.Board.Board;
	using System;
	using Assets.Source.Common;
	using UnityEngine;

	[Serializable]
	public class PositionFilter
	{
		public bool sameColumnOnly;
		public int minRow;
		/// <summary>
		/// The row bounds are inclusive. The default upper bound is 99 and minRow defaults to 0.
		/// </summary>
		public int maxRow = 99;
	}

	[Serializable]
	public class TargetFilter
	{
		public PositionFilter positionFilter;
		public bool canHitEmpty;
		public bool canHitBaseline = true;
		public bool canHitUnit = true;
		public bool aoeCanHitSameUnit;
		public bool mustHitStunnable;

		public List<Vector2i> Filter(List<Vector2i> targets, Board targetBoard, int startColumn)
		{
			var newTargets = new List<Vector2i>();
			var targetUnits = new List<Unit>();

			foreach (var target in targets)
			{
				if (target.y > positionFilter.maxRow || target.y < positionFilter.minRow)
				{
					continue;
				}
				if (positionFilter.sameColumnOnly && target.x != startColumn)
				{
					continue;
				}

				var isBaseline = target.y >= targetBoard.unitGrid.size.y;
				if (!canHitEmpty)
				{
					if (!canHitBaseline && isBaseline)
					{
						continue;
					}

					// When canHitEmpty and canHitUnit are both false, every target is dropped.
					if (!canHitUnit)
					{
						continue;
					}

					var unit = targetBoard.GetUnit(target);

					if (unit == null || unit.IsDying())
					{
						continue;
					}

					if (mustHitStunnable)
					{
						if (!unit.IsStunnable())
						{
							continue;
						}

						if (unit.IsMarkedForStun())
						{
							continue;
						}
					}

					// Keeps an area from hitting one unit twice: if the same unit is returned for
					// two cells, only the first of those cells in the list is kept.
					if (!aoeCanHitSameUnit && targetUnits.Contains(unit))
					{
						continue;
					}

					targetUnits.Add(unit);
				}

				newTargets.Add(target);
			}

			return newTargets;
		}
	}
}
