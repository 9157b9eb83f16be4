using UnityEngine;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.GameLogic.Attacks;
using landetor.Scripts;

namespace landetor.Game.Attacks.Views {
	/// <summary>
	/// Plays a charge's effects at the charging unit's locators: start and trail when the charge
	/// begins, an impact for every hit, and the trail stopped once the charge is over.
	/// </summary>
	public class ChargeSkillTargeterView : IAttackView {
		readonly ChargeSkillTargeter targeter;
		readonly GameObject effectRoot;

		bool done;
		bool charging;
		ChargeSkillTargeter.State state;
		Effects effects;

		public ChargeSkillTargeterView( ChargeSkillTargeter targeter, SkillProperties skillProperties, GameObject effectRoot ) {
			this.targeter = targeter;
			this.effectRoot = effectRoot;
			this.done = false;
			this.targeter.onStateChange += OnStateChange;
			this.targeter.onImpact += OnImpact;
			Scripts.Effects.SetupLocators( effectRoot, skillProperties.sourceView.GetGameObject() );
			if( effectRoot ) {
				effects = effectRoot.GetComponent<Effects>();
			}
		}

		/// <summary>
		/// The charge comes back to Charging after every hit, but start and trail are played only
		/// the first time.
		/// </summary>
		void OnStateChange( ChargeSkillTargeter.State newState ) {
			state = newState;
			if( newState == ChargeSkillTargeter.State.Charging && !charging ) {
				charging = true;
				if( effects ) {
					effects.PlayEffect( "Start" );
					effects.PlayEffect( "Trail" );
				}
			} else if( newState == ChargeSkillTargeter.State.Done ) {
				OnDone();
			}
		}

		void OnImpact( bool final ) {
			if( effects ) {
				effects.PlayEffect( state == ChargeSkillTargeter.State.FinalAttackBaseline ? "BaselineImpact" : ( final ? "FinalImpact" : "Impact" ) );
			}
		}

		/// <summary>
		/// Runs once; the root is destroyed after two seconds so the stopped trail can fade.
		/// </summary>
		void OnDone() {
			if( done ) {
				return;
			}
			if( effects ) {
				effects.StopEffect( "Trail" );
			}
			targeter.onStateChange -= OnStateChange;
			targeter.onImpact -= OnImpact;
			if( effectRoot ) {
				GameObject.Destroy( effectRoot, 2f );
			}
			done = true;
		}

		/// <summary>
		/// The targeter can also end without passing through Done, when its unit is gone, so that
		/// is checked here too.
		/// </summary>
		public bool Update() {
			if( !done && targeter.IsDone() ) {
				OnDone();
			}
			return !done;
		}

		public void Destroy() {
			OnDone();
		}
	}
}
