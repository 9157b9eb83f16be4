/*
 * Unlike the other baseline definitions here, it hands its logic both its own board and the enemy
 * board, along with this definition carrying killOffset.
 */
using UnityEngine;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Baseline;
using landetor.GameLogic.Board;

namespace landetor.Game.Baseline {
	public class KillOnMissBaselineDefinition : BaselineDefinition {
		
		[Exposed]
		public int killOffset = -1;

		public override GameLogic.Baseline.Baseline CreateBaseline( GameLogic.Board.Board board, GameLogic.Board.Board enemyBoard ) {
			KillOnMissBaseline baseline = new KillOnMissBaseline( board, enemyBoard, this );
			Initialize( baseline );
			return baseline;
		}
	}
}
