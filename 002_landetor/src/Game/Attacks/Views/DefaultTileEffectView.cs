/*
 * Spawns a tile effect's prefab under the board's slot view at the effect's position and keeps it
 * there until the tile effect reports done, when Update destroys it and returns false.
 */
using UnityEngine;
using landetor.Game.Skills.TileEffects;
using landetor.Game.Board;


namespace landetor.Game.Attacks.Views {
	public class DefaultTileEffectView : IAttackView {
		private readonly TileEffectDefinition definition;
		private ITileEffect tileEffect;
		private readonly BoardView boardView;
		private GameObject effect;

		public DefaultTileEffectView( TileEffectDefinition definition, ITileEffect tileEffect, BoardView boardView ) {
			this.definition = definition;
			this.tileEffect = tileEffect;
			this.boardView = boardView;
			CreateEffects();
		}

		void CreateEffects() {
			effect = GameObject.Instantiate( definition.effect );
			effect.transform.SetParent( boardView.GetUnitSlotView( tileEffect.slot.position ).gameObject.transform, false );
		}
		
		public bool Update() {
			if( tileEffect.IsDone() ) {
				Destroy();
				return false;
			}
			return true;
		}
		
		public void Destroy() {
			if( effect ) {
				// The one-second delay leaves the effect visible for a moment before removal;
				// clearing the field makes a repeated Destroy call do nothing.
				GameObject.Destroy( effect, 1f );
				effect = null;
			}
		}
	}
}
