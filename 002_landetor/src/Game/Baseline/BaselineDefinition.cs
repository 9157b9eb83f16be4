/*
 * Asset base for a board baseline: subclasses build the logic-side baseline for a board, and
 * Initialize copies the shared takesDamage setting onto it.
 */
using UnityEngine;
using landetor.GameLogic.Baseline;
using landetor.GameLogic.Board;
using landetor.Assets.Source.Common;

namespace landetor.Game.Baseline {
	public abstract class BaselineDefinition : ScriptableObject {
		public GameObject prefab;
		public bool takesDamage;

		public abstract GameLogic.Baseline.Baseline CreateBaseline( GameLogic.Board.Board board, GameLogic.Board.Board enemyBoard );

		public void Initialize( GameLogic.Baseline.Baseline baseline ) {
			baseline.takesDamage = takesDamage;
		}
	}
}
