/*
 * Maps the runtime type of a skill targeter, skill behavior, buff or tile effect to a constructor
 * for its matching view, so gameplay code can ask for a view without knowing the concrete view
 * classes. The constructor fills the lookup tables once. Each Create method looks up the object's
 * exact type and returns null when no entry exists, which callers must handle. Because lookups use
 * GetType, a subclass of a registered type gets no view unless it is registered itself.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.Game.Skills.Buffs;
using landetor.Game.Skills.Buffs.Buffs;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.Game.Skills.TileEffects;
using landetor.GameLogic.Attacks;
using landetor.Game.Skills.SkillTargeter;
using landetor.Game.Board;


namespace landetor.Game.Attacks.Views {
	public class SkillViewFactory {
		/// <summary>
		/// Passed on to the projectile and random targeter views, which need it to place effects in
		/// world space.
		/// </summary>
		private readonly CoordinateConverter coordinateConverter;
		private readonly Dictionary<Type, Func<ISkillTargeter, SkillProperties, GameObject, IAttackView>> targeterMap 
			= new Dictionary<Type, Func<ISkillTargeter, SkillProperties, GameObject, IAttackView>>();
		private readonly Dictionary<Type, Func<SkillBehavior, SkillProperties, GameObject, IAttackView>> behaviorMap
			= new Dictionary<Type, Func<SkillBehavior, SkillProperties, GameObject, IAttackView>>();
		private readonly Dictionary<Type, Func<BuffDefinition, IBuff, IAttackView>> buffMap
			= new Dictionary<Type, Func<BuffDefinition, IBuff, IAttackView>>();
		private readonly Dictionary<Type, Func<TileEffectDefinition, ITileEffect, BoardView, IAttackView>> tileEffectMap 
			= new Dictionary<Type, Func<TileEffectDefinition, ITileEffect, BoardView, IAttackView>>(); 

		public SkillViewFactory( CoordinateConverter coordinateConverter ) {
			this.coordinateConverter = coordinateConverter;
			// Dictionary.Add throws on duplicate keys, so each type can be registered only once.
			targeterMap.Add( typeof(ProjectileSkillTargeter), CreateProjectileTargeterView );
			targeterMap.Add( typeof(RandomSkillTargeter), CreateRandomTargeterView );
			targeterMap.Add( typeof(landetor.Game.Skills.SkillTargeter.Targeters.ChargeSkillTargeter), CreateChargeTargeterView );
			
			// The three buff types share one view, which just shows the definition's effect on the
			// target.
			buffMap.Add( typeof( DotBuff ), CreateDefaultBuffView );
			buffMap.Add( typeof( StatBuff ), CreateDefaultBuffView );
			buffMap.Add( typeof( CritDebuff ), CreateDefaultBuffView );

			tileEffectMap.Add( typeof( GroundDamageTileEffect ), CreateDefaultTileEffectView );
		}

		public IAttackView CreateSkillTargeterView( ISkillTargeter targeter, SkillProperties skillProperties, GameObject effectRoot ) {
			IAttackView view = null;
			// Lookup is by exact runtime type; unregistered types, including subclasses of
			// registered ones, yield null.
			if( targeterMap.ContainsKey( targeter.GetType() ) ) {
				view = targeterMap[targeter.GetType()]( targeter, skillProperties, effectRoot );
			}
			return view;
		}

		public IAttackView CreateSkillBehaviorView( SkillBehavior behavior, SkillProperties skillProperties, GameObject effectRoot ) {
			IAttackView view = null;
			if( behaviorMap.ContainsKey( behavior.GetType() ) ) {
				view = behaviorMap[behavior.GetType()]( behavior, skillProperties, effectRoot );
			}
			return view;
		}

		public IAttackView CreateBuffView( BuffDefinition definition, IBuff buff ) {
			IAttackView view = null;
			// Keyed on the type of the buff object, not on the definition.
			if( buffMap.ContainsKey( buff.GetType() ) ) {
				view = buffMap[buff.GetType()]( definition, buff );
			}
			return view;
		}

		public IAttackView CreateTileEffectView( TileEffectDefinition definition, ITileEffect tileEffect, BoardView boardView ) {
			IAttackView view = null;
			if( tileEffectMap.ContainsKey( tileEffect.GetType() ) ) {
				view = tileEffectMap[tileEffect.GetType()]( definition, tileEffect, boardView );
			}
			return view;
		}

		private IAttackView CreateProjectileTargeterView( ISkillTargeter targeter, SkillProperties skillProperties, GameObject effectRoot ) {
			// The cast holds because this entry is registered only under ProjectileSkillTargeter
			// and the lookup matches the exact type.
			ProjectileSkillTargeterView view = new ProjectileSkillTargeterView( (ProjectileSkillTargeter) targeter, skillProperties, coordinateConverter, effectRoot );
			return view;
		}

		private IAttackView CreateChargeTargeterView( ISkillTargeter targeter, SkillProperties skillProperties, GameObject effectRoot ) {
			// Unlike the other targeter views, the charge view gets no coordinate converter.
			ChargeSkillTargeterView view = new ChargeSkillTargeterView( (ChargeSkillTargeter)targeter, skillProperties, effectRoot );
			return view;
		}

		private IAttackView CreateRandomTargeterView( ISkillTargeter targeter, SkillProperties skillProperties, GameObject effectRoot ) {
			RandomSkillTargeterView view = new RandomSkillTargeterView( (RandomSkillTargeter) targeter, skillProperties, coordinateConverter, effectRoot );
			return view;
		}

		private IAttackView CreateDefaultBuffView( BuffDefinition definition, IBuff buff ) {
			DefaultBuffView view = new DefaultBuffView( definition, buff );
			return view;
		}

		private IAttackView CreateDefaultTileEffectView( TileEffectDefinition definition, ITileEffect effect, BoardView boardView ) {
			DefaultTileEffectView view = new DefaultTileEffectView( definition, effect, boardView );
			return view;
		}

	}
}
