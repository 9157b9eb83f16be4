/*
 * Drives the visuals of a projectile skill. The targeter's onHit and onDone events trigger impact
 * and stop effects, while Update, polled each frame, moves a follow transform to the targeter's
 * board position converted to world space. The projectile starts at the source's first attack
 * locator and eases toward its logical position as tween falls from 1 to 0, and a stretched effect
 * is replayed whenever the target point changes. After onDone, Update returns false and effectRoot
 * is destroyed two seconds later; ProjectileViewComponent holds the effect player and the moving
 * transform on the root.
 */
using UnityEngine;
using System.Collections.Generic;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.GameLogic.Attacks;
using landetor.Scripts;

namespace landetor.Game.Attacks.Views {
	public class ProjectileSkillTargeterView : IAttackView {
		readonly ProjectileSkillTargeter targeter;
		readonly SkillProperties skillProperties;
		readonly GameObject effectRoot;
		readonly CoordinateConverter coordinateConverter;
		
		bool done;
		bool effectsStarted;
		float tween;
		Vector3 startDiff;
		Vector3 worker;
		ProjectileViewComponent viewComponent;

		public ProjectileSkillTargeterView( ProjectileSkillTargeter targeter, SkillProperties skillProperties, CoordinateConverter coordinateConverter, GameObject effectRoot ) {
			this.coordinateConverter = coordinateConverter;
			this.targeter = targeter;
			this.skillProperties = skillProperties;
			this.done = false;
			this.targeter.onDone += OnDone;
			this.targeter.onHit += OnHit;
			this.effectRoot = effectRoot;
			Scripts.Effects.SetupLocators( effectRoot, skillProperties.sourceView.GetGameObject() );
			CreateEffects();
			// viewComponent is set only in CreateEffects, so Start plays only when effectRoot
			// carries a ProjectileViewComponent.
			if( viewComponent ) {
				viewComponent.projectileEffects.PlayEffect( "Start" );
			}
		}

		void OnHit( Vector3 offset, bool final ) {
			if( viewComponent ) {
				viewComponent.projectileEffects.PlayEffectWithOffset( final ? "FinalImpact" : "Impact", offset );
			}
		}

		void CreateEffects() {
			if( effectRoot ) {
				viewComponent = effectRoot.GetComponent<ProjectileViewComponent>();
				// Scales the whole effect by the targeter's width; for example, width 2 doubles
				// it.
				effectRoot.transform.localScale = effectRoot.transform.localScale * targeter.width;
			}
			if( targeter.isStarted ) {
				StartProjectileEffects();
			}
			
		}

		void StartProjectileEffects() {
			tween = 1f;
			Vector2 pos = targeter.GetPosition();
			// A width-2 projectile is centred between its two columns by shifting it half a tile.
			pos.x += ( targeter.width == 2 ? 0.5f : 0f );
			Vector3 enginePos = coordinateConverter.GameToWorld( pos );
			List<Transform> locators = skillProperties.sourceView.GetAttackLocators();
			if( locators.Count > 0 ) {
				startDiff = locators[0].position - enginePos;
				// If the locator is more than 5 world units from the logical position, the offset
				// is dropped and the projectile starts at the logical position instead of the
				// locator.
				if( startDiff.magnitude > 5f ) {
					startDiff = Vector3.zero;
				} else {
					enginePos = locators[0].position;
				}
			}
			if( viewComponent ) {
				viewComponent.followProjectile.localRotation = Quaternion.Euler( 0, targeter.GetAngle(), 0 );
				viewComponent.followProjectile.position = enginePos;
				viewComponent.projectileEffects.PlayEffect( "Trail" );
				viewComponent.projectileEffects.PlayEffect( "Projectile" );
			}
			effectsStarted = true;
		}

		void OnDone( bool face ) {
			if( viewComponent ) {
				if( face ) {
					viewComponent.projectileEffects.PlayEffect( "BaselineImpact" );
				}
				viewComponent.projectileEffects.StopEffect( "Trail" );
				viewComponent.projectileEffects.StopEffectWithDelay( "Projectile", 0f );
			}
			GameObject.Destroy( effectRoot, 2f );
			done = true;
		}

		public bool Update() {
			if( targeter.isStarted ) {
				if( !effectsStarted ) {
					StartProjectileEffects();
				}

				// The offset decays at twice the frame time, so from 1 it reaches 0 in 0.5
				// seconds; after 0.25 s, tween is 0.5 and half of startDiff remains.
				tween = Mathf.Max( 0, tween - Time.deltaTime * 2f );
				Vector2 pos = targeter.GetPosition();
				pos.x += (targeter.width == 2 ? 0.5f : 0f );
				worker = coordinateConverter.GameToWorld( pos ) + startDiff * tween;
				worker.y = startDiff.y;
				if( viewComponent ) {
					viewComponent.followProjectile.localRotation = Quaternion.Euler( 0, targeter.GetAngle(), 0 );
					viewComponent.followProjectile.position = worker;
				}

				UpdateStretched();
			}
			return !done;
		}

		Vector3 startPos, targetPos;
		void UpdateStretched() {
			Vector3 t = coordinateConverter.GameToWorld( targeter.GetTarget() );
			// The stretched effects restart only when the target's world position changes, so a
			// steady target keeps the same stretch.
			if( t != targetPos ) {
				startPos = coordinateConverter.GameToWorld( targeter.GetOrigin() );
				targetPos = t;
				if( viewComponent ) {
					viewComponent.projectileEffects.StopEffectWithDelay( "StretchZ", 0f );
					viewComponent.projectileEffects.StopEffectWithDelay( "Stretch", 0f );
					viewComponent.projectileEffects.PlayEffectStretched( "StretchZ", startPos, targetPos, new Vector3( 0f, 0f, 1 ) );
					viewComponent.projectileEffects.PlayEffectStretched( "Stretch", startPos, targetPos, Vector3.one );
				}
			}
		}

		public void Destroy() {
			if( effectRoot ) {
				GameObject.Destroy( effectRoot, 2f );
			}
		}
	}

	public class ProjectileViewComponent : MonoBehaviour {
		public Effects projectileEffects;
		public Transform followProjectile;
	
	}
}
