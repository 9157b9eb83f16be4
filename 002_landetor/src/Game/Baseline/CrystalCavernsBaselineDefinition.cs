/*
 * Asset with settings for the crystal caverns baseline; CreateBaseline passes the definition
 * itself to the logic baseline along with the board, ignores the enemy board, then applies the
 * shared settings through Initialize.
 */
using UnityEngine;
using landetor.GameLogic.Baseline;
using landetor.Assets.Source.Common;
using landetor.Game.Skills;
using landetor.GameLogic.Board;
using landetor.GameLogic;

namespace landetor.Game.Baseline {
	public class CrystalCavernsBaselineDefinition : BaselineDefinition {
		public SkillDefinition skillDefinition;
		public int nofAttacksPerDamage = 2;
		public int maxNofAttacks = 3;
		public float damageMultiplier = 1;
		public SoundEvent rumbleSoundEffect;

		public override GameLogic.Baseline.Baseline CreateBaseline( GameLogic.Board.Board board, GameLogic.Board.Board enemyBoard ) {
			GameLogic.Baseline.CrystalCavernsBaseline baseline = new GameLogic.Baseline.CrystalCavernsBaseline( board, this );
			Initialize( baseline );
			return baseline;
		}
	}
}
