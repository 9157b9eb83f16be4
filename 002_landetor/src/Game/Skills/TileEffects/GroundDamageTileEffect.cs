/*
 * Damages the unit on one board slot at each turn start, for a limited number of turns. The
 * constructor fixes the damage from the definition and the source's spell power. It also resets
 * every ground damage effect already on the slot to this effect's full duration. StepStartTurn
 * hits the occupant, counts down, and removes the effect from the slot at zero. StackEffects adds
 * another ground effect's damage into this one.
 */
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using TeltaRex.Core.Logging;

namespace landetor.Game.Skills.TileEffects {
    public class GroundDamageTileEffect : ITileEffect {
        int duration;
        int startDuration;
        DamageProperties damageProperties;

        public GroundDamageTileEffect(GroundDamageTileEffectDefinition definition, UnitGridSlot slot, SkillProperties source) {
            // The flag switches spell power in or out. Base 5 with the flag set and spell power 3
            // gives 8.
            int baseDamage = definition.baseDamage + (definition.spellPower ? 1 : 0) * source.spellPower;
            damageProperties = new DamageProperties(baseDamage, 0, source.damageSource, slot.position);
            this.slot = slot;
            duration = definition.duration;
            startDuration = definition.duration;

            id = definition.id;

            if (slot.unit) {
                OnUnitEnter(slot.unit);
            }

            if (slot.tileEffects.Count > 0) {
                ResetDurationOnTileEffects();
            }
        }

        private void ResetDurationOnTileEffects() {
            foreach (ITileEffect tileEffect in slot.tileEffects) {
                // The exact type match means subclasses are not refreshed.
                if (tileEffect.GetType() == typeof(GroundDamageTileEffect)) {
                    GroundDamageTileEffect groundEffect = (GroundDamageTileEffect) tileEffect;

                    groundEffect.duration = startDuration;
                }
            }
        }

        public override void StackEffects(ITileEffect tileEffect) {
            if (tileEffect.GetType() == typeof(GroundDamageTileEffect)) {
                GroundDamageTileEffect groundEffect = (GroundDamageTileEffect) tileEffect;

                // Only damage is merged; this effect keeps its own remaining duration.
                damageProperties.damage += groundEffect.damageProperties.damage;
            } else {
                SPLogger.LogError("Trying to stack tile effects with different types: " + tileEffect.id + " and " + id);
            }
        }

        public override void StepStartTurn() {
            if (slot.unit) {
                slot.unit.Damage(damageProperties);
            }

            duration--;
            // Duration 2 deals damage at two turn starts, then the effect removes itself. IsDone
            // uses the same zero check.
            if (duration <= 0) {
                slot.tileEffects.Remove(this);
            }
        }

        public override void OnUnitEnter(Unit unit) {
        }

        public override void OnUnitExit(Unit unit) {
        }

        public override bool IsDone() {
            return duration <= 0;
        }
    }
}
