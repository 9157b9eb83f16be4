/*
 * Turns each hit on the baseline into skills cast from the board's hero onto random friendly
 * units. The skill's power and the number of casts both scale with the hit's damage. Hits are
 * ignored once OnGameEnded has run.
 */
using landetor.Game.Baseline;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.GameLogic.Attacks;

using UnityEngine;

namespace landetor.GameLogic.Baseline {
    public class CrystalCavernsBaseline : Baseline {
        private readonly CrystalCavernsBaselineDefinition definition;
        private readonly SkillData skillData;
        private readonly Sound.SoundManager soundManager;

        private bool gameEnded;

        public CrystalCavernsBaseline(Board.Board board, CrystalCavernsBaselineDefinition definition ) : base(board) {
            this.definition = definition;
            this.skillData = new SkillData(definition.skillDefinition, 0);
            this.soundManager = Globals.Get().soundManager;
        }

        public override void OnHit(int column, DamageProperties damageProperties)
        {
            if (!gameEnded)
            {
                // A null unit state means no block roll and no strength cap, so result.damage is
                // the hit's full damage.
                AttackResult result = new AttackResult(damageProperties, null, board.GetGameRandom());
                // Power is at least 1. For example, damage 10 with a multiplier of 0.5 gives 5.
                // Damage 1 with 0.3 rounds to 0 and is raised to 1.
                int numberDamageFromSkill = Mathf.Max(1, Mathf.RoundToInt(result.damage * definition.damageMultiplier));
                // For example, damage 10 with 3 per attack gives 3 casts, which a maxNofAttacks of
                // 2 cuts to 2. A result of 0 is raised to 1 on the next line.
                int numberSkillSummons = Mathf.Min(Mathf.FloorToInt(result.damage / definition.nofAttacksPerDamage), definition.maxNofAttacks);
                numberSkillSummons = numberSkillSummons > 0 ? numberSkillSummons : 1;
                for (int i = 0; i < numberSkillSummons; i++)
                {
                    // A new targeter definition is built for each cast. It picks random friends on
                    // this board, never the baseline, at most once per unit, and may return no
                    // targets.
                    RandomSkillTargeterDefinition targeterDefinition = ScriptableObject.CreateInstance<RandomSkillTargeterDefinition>();
                    targeterDefinition.targetFriends = true;
                    targeterDefinition.random = true;
                    targeterDefinition.canHitBaseline = false;
                    targeterDefinition.canHitNothing = true;
                    targeterDefinition.allowMultipleTargetsOnSingleUnit = false;
					System.Collections.Generic.List<Core.Vector2i> overrideTargets = RandomSkillTargeter.GenerateTargets(targeterDefinition, new Core.Vector2i(1,1), board, board.heroUnit.GetPosition(), board.side, null);
                    SkillProperties skillProperties = new SkillProperties(board.heroUnit, numberDamageFromSkill, numberDamageFromSkill, 0, 0);
                    // When no target is found, that cast creates no skill. The rumble sound still
                    // plays once per hit after the loop.
                    if (overrideTargets.Count > 0) {
                        skillProperties.startPosition = Game.CoordinateConverter.BoardToGame(overrideTargets[0], board.side);
                        Skill skill = board.skillHelper.CreateSkill(skillData, skillProperties);
                        skill.SetOverrideTargets(overrideTargets);
                    }
                }
                soundManager.PlaySoundEvent(definition.rumbleSoundEffect);
            }
        }

        public override void OnGameEnded()
        {
            gameEnded = true;
        }

    }
}
