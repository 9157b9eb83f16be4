/*
 * Asset for the plain baseline: it builds a DefaultBaseline for the given board, ignores the enemy
 * board, and applies the shared takesDamage setting.
 */
using UnityEngine;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Baseline;
using landetor.GameLogic.Board;

namespace landetor.Game.Baseline {
	public class DefaultBaselineDefinition : BaselineDefinition {
		
		public override GameLogic.Baseline.Baseline CreateBaseline( GameLogic.Board.Board board, GameLogic.Board.Board enemyBoard ) {
			DefaultBaseline baseline = new DefaultBaseline( board );
			Initialize( baseline );
			return baseline;
		}
	}
}
