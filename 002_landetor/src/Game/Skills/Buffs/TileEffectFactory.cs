/*
 * Builds tile effects from their definitions. A single instance, created on first use, maps each
 * definition's runtime type to a creator method. CreateTileEffect passes the definition, target
 * slot and skill properties to the creator for that type. Only GroundDamageTileEffectDefinition is
 * registered, so any other definition type yields null.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Attacks;
using landetor.Game.Skills.TileEffects;

namespace landetor.Game.Skills.Buffs {
    public class TileEffectFactory {
        static TileEffectFactory factory;
        readonly Dictionary<Type, Func<TileEffectDefinition, UnitGridSlot, SkillProperties, ITileEffect>> map = new Dictionary<Type, Func<TileEffectDefinition, UnitGridSlot, SkillProperties, ITileEffect>>();

        TileEffectFactory() {
            map.Add(typeof(GroundDamageTileEffectDefinition), CreateGroundDamageTileEffect);
        }

        public static TileEffectFactory Get() {
            return factory ?? (factory = new TileEffectFactory());
        }

        public ITileEffect CreateTileEffect(TileEffectDefinition definition, UnitGridSlot target, SkillProperties skillProperties) {
            ITileEffect tileEffectInstance = null;
            // The lookup uses the definition's exact runtime type, so a subclass of a registered
            // definition is not matched and gets null.
            if (map.ContainsKey(definition.GetType())) {
                tileEffectInstance = map[definition.GetType()](definition, target, skillProperties);
            }

            return tileEffectInstance;
        }

        private ITileEffect CreateGroundDamageTileEffect(TileEffectDefinition definition, UnitGridSlot target, SkillProperties skillProperties) {
            ITileEffect instance = new GroundDamageTileEffect((GroundDamageTileEffectDefinition) definition, target, skillProperties);
            return instance;
        }
    }
}
