/*
 * Drives the visuals of a randomly targeted projectile. Like the projectile view, it moves a
 * follow transform toward the targeter's world position on each Update, easing out a start offset
 * taken from the source's first attack locator. It plays one stretched effect from origin to
 * target when the projectile starts. Its onHit plays an impact and then finishes the view, so the
 * first hit ends it. Destroy runs the same finish path, stopping effects and scheduling effectRoot
 * for removal in two seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.GameLogic.Attacks;
using landetor.Scripts;

namespace landetor.Game.Attacks.Views {
	public class RandomSkillTargeterView : IAttackView {
		/// <summary>
		/// This is the starting value of tween; decaying at twice the frame time, the start offset
		/// fades out over 0.3 seconds.
		/// </summary>
		private const float followDuration = 0.6f;
		readonly RandomSkillTargeter targeter;
		readonly SkillProperties skillProperties;
		readonly GameObject effectRoot;
		readonly CoordinateConverter coordinateConverter;
		
		bool done;
		bool effectsStarted;
		float tween;
		Vector3 startDiff;
		Vector3 worker;
		ProjectileViewComponent projectileComponent;

		public RandomSkillTargeterView( RandomSkillTargeter targeter, SkillProperties skillProperties, CoordinateConverter coordinateConverter, GameObject effectRoot ) {
			this.coordinateConverter = coordinateConverter;
			this.targeter = targeter;
			this.skillProperties = skillProperties;
			this.done = false;
			this.targeter.onHit += OnHit;
			this.targeter.onDone += OnDone;
			this.effectRoot = effectRoot;
			Scripts.Effects.SetupLocators( effectRoot, skillProperties.sourceView.GetGameObject() );
			CreateEffects();
			if( projectileComponent ) {
				projectileComponent.projectileEffects.PlayEffect( "Start" );
			}
		}

		void OnHit() {
			if( projectileComponent ) {
				projectileComponent.projectileEffects.PlayEffect( "Impact" );
			}
			OnDone();
		}

		void CreateEffects() {
			if( effectRoot ) {
				projectileComponent = effectRoot.GetComponent<ProjectileViewComponent>();
				// Scales the effect by the targeter's size along x.
				effectRoot.transform.localScale =  effectRoot.transform.localScale * targeter.size.x;
			}
			if( targeter.isStarted ) {
				StartProjectileEffects();
			}
		}

		void StartProjectileEffects() {
			tween = followDuration;
			Vector3 enginePos = coordinateConverter.GameToWorld( targeter.GetPosition() );
			List<Transform> locators = skillProperties.sourceView.GetAttackLocators();
			if( locators.Count > 0 ) {
				// This difference runs from the locator to the logical position, the opposite of
				// the projectile view, which is why Update subtracts it.
				startDiff = enginePos - locators[0].position;
				// An offset over 2 world units is discarded, and the projectile starts at the
				// logical position.
				if( startDiff.magnitude > 2f ) {
					startDiff = Vector3.zero;
				} else {
					enginePos = locators[0].position;
				}
			}
			if( projectileComponent ) {
				projectileComponent.followProjectile.localRotation = Quaternion.Euler( 0, targeter.GetAngle(), 0 );
				projectileComponent.followProjectile.position = enginePos;
				projectileComponent.projectileEffects.PlayEffect( "Trail" );
				projectileComponent.projectileEffects.PlayEffect( "Projectile" );
				Vector3 stretchOrigin = coordinateConverter.GameToWorld( targeter.GetOrigin() );
				Vector3 stretchTarget = coordinateConverter.GameToWorld( targeter.GetTarget() );
				projectileComponent.projectileEffects.PlayEffectStretched( "StretchZ", stretchOrigin, stretchTarget, new Vector3( 0f, 0f, 1 ) );
				projectileComponent.projectileEffects.PlayEffectStretched( "Stretch", stretchOrigin, stretchTarget, Vector3.one );
			}
			effectsStarted = true;
		}

		/// <summary>
		/// Runs from onDone, from OnHit and from Destroy, so it may run more than once for one
		/// view.
		/// </summary>
		void OnDone() {
			if( projectileComponent ) {
				projectileComponent.projectileEffects.StopEffect( "Trail" );
				projectileComponent.projectileEffects.StopEffectWithDelay( "Projectile", 0f );
			}
			GameObject.Destroy( effectRoot, 2f );
			done = true;
		}

		public bool Update() {
			if( targeter.isStarted ) {
				if( !effectsStarted ) {
					StartProjectileEffects();
				}

				tween = Mathf.Max( 0, tween - Time.deltaTime * 2f );
				worker = coordinateConverter.GameToWorld( targeter.GetPosition() ) - startDiff * tween;
				worker.y = -startDiff.y;
				if( projectileComponent ) {
					projectileComponent.followProjectile.localRotation = Quaternion.Euler( 0, targeter.GetAngle(), 0 );
					projectileComponent.followProjectile.position = worker;
				}
			}
			return !done;
		}

		public void Destroy() {
			OnDone();
		}
	}
}
