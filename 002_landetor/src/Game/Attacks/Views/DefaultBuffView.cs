/*
 * Shows a buff's effect prefab on the buffed target's game object, follows the buff when it is
 * transferred, and tears down once the buff is done; Update returns false at that point so the
 * caller can drop the view.
 */
namespace landetor.Game.Attacks.Views {
	using UnityEngine;
	using landetor.Game.Skills.Buffs;
	
	public class DefaultBuffView : IAttackView {
		private readonly BuffDefinition definition;
		private IBuff buff;
		private GameObject effect;

		public DefaultBuffView( BuffDefinition definition, IBuff buff ) {
			this.definition = definition;
			this.buff = buff;
			this.buff.onTransferred += OnTransferred;
			CreateEffects();
		}

		void OnTransferred() {
			// A transfer to a target whose game object is gone leaves the effect where it was.
			if( buff.target && effect && buff.target.listener.GetGameObject()) {
				effect.transform.SetParent( buff.target.listener.GetGameObject().transform, false );
			}
		}

		void CreateEffects() {
			effect = GameObject.Instantiate( definition.effect );
			effect.transform.SetParent( buff.target.listener.GetGameObject().transform, false );
		}
		
		public bool Update() {
			if( buff.IsDone() ) {
				Destroy();
				return false;
			}
			return true;
		}
		
		public void Destroy() {
			if( effect ) {
				GameObject.Destroy( effect, 1f );
				effect = null;
			}
			if( buff != null ) {
				buff.onTransferred -= OnTransferred;
				buff = null;
			}
		}
	}
}
