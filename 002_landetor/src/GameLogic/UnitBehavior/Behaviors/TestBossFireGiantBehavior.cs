/*
 * Runs the fire giant boss, whose health lives on its board: the unit's strength is kept equal to
 * board HP, and two spawned hit box units are targeted at this behavior. Each non-stunned turn
 * advances a cycle of attackDelay + 1 steps; steps 0 and 1 cast three mini skills each, on either
 * side of the boss, and the turn that wraps the cycle back to 0 regenerates HP at its end. The
 * stunned flag set in StepStartTurn is what StepEndTurn checks later.
 */
using

        landetor.Game.Behavior;
using landetor.Game;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior;
using landetor.Game.Skills.Logic.SkillBehaviors;

using System.Linq;
using TeltaRex.Core.Logging;
using landetor.GameLogic.Board.Definition;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class TestBossFireGiantBehavior : UnitBehavior
    {
        /// <summary>
        /// Animator hashes passed to the two hit boxes as their source names.
        /// </summary>
        private static readonly int left = UnityEngine.Animator.StringToHash("left");
        private static readonly int right = UnityEngine.Animator.StringToHash("right");
        
        private TestBossFireGiantBehaviorDefinition definition
        {
            get { return (TestBossFireGiantBehaviorDefinition) baseDefinition; }
        }

        private readonly Board.Board myBoard;

        /// <summary>
        /// Step in the attack cycle, from 0 to attackDelay; only 0 and 1 cast skills.
        /// </summary>
        private int attackTurn;
        private Unit.Unit leftHitBox;
        private Unit.Unit rightHitBox;

        /// <summary>
        /// Sum of regenStats up to the spawn level, fixed at construction.
        /// </summary>
        private readonly int regenStat;
        /// <summary>
        /// Read once at construction; regeneration never lifts HP above it.
        /// </summary>
        private readonly int strengthCeiling;

        private bool stunned;

        public TestBossFireGiantBehavior(TestBossFireGiantBehaviorDefinition definition, Unit.Unit unit) : base(
            definition, unit)
        {
            strengthCeiling = parentUnit.GetUnitStats().strengthCeiling;

            myBoard = unit.board;

            ///Set HP according to previous wave
            var diff = parentUnit.GetStrength() - myBoard.GetHp();
            // Example: strength 500 and board HP 300 give diff 200, so DealDamage(-200) is called,
            // the same negative form StepEndTurn uses to restore HP.
            myBoard.DealDamage(-diff);
            
            attackTurn = 0;

            regenStat = GetRegenStat(unit.unitState.level);

            Vector2i pos = new Vector2i(unit.GetPosition());
            // The left hit box goes two columns right of the boss; the later -3 puts the right hit
            // box one column left of it.
            pos.x += 2;
            
            leftHitBox = myBoard.SpawnUnit(pos, definition.hitBox, unit.unitState.level);
            leftHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            leftHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(left);
            
            pos.x -= 3;

            rightHitBox = myBoard.SpawnUnit(pos, definition.hitBox, unit.unitState.level);
            rightHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            rightHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(right);
        }

        /// <summary>
        /// Adds regenStats entries 0 through level, so [10, 5, 5] at level 1 gives 15. With no
        /// entry at index level, e.g. level 3 and three entries, it logs an error and returns 0.
        /// </summary>
        private int GetRegenStat(int level)
        {
            if (definition.regenStats.Count <= level)
            {
                SPLogger.LogError("The regen stats in the Fire Giant Boss Unit Behavior does not contain an entry for level " + level);
                return 0;
            }

            int total = 0;
            for (int i = 0; i <= level; i++)
            {
                total += definition.regenStats[(i)];
            }

            return total;
        }

        public override void StepStartTurn()
        {
            // Cached so that StepEndTurn skips regeneration on the same turns the attack cycle is
            // frozen.
            stunned = parentUnit.IsStunned();

            if (!stunned)
            {
                // Step 0 casts at offsets -2 and -1 plus the boss's own position; only the last
                // skill is reported to the listener.
                if (attackTurn == 0)
                {
                    parentUnit.board.skillHelper.CreateSkill(definition.miniSkill, parentUnit, new UnityEngine.Vector2(-2f, 0f));
                    parentUnit.board.skillHelper.CreateSkill(definition.miniSkill, parentUnit, new UnityEngine.Vector2(-1f, 0f));
                    Skill skill = parentUnit.board.skillHelper.CreateSkill(definition.miniSkill, parentUnit);
                    parentUnit.listener.OnStartSkill(skill);
                }
                else if (attackTurn == 1)
                {
                    parentUnit.board.skillHelper.CreateSkill(definition.miniSkill, parentUnit, new UnityEngine.Vector2(1f, 0f));
                    parentUnit.board.skillHelper.CreateSkill(definition.miniSkill, parentUnit, new UnityEngine.Vector2(2f, 0f));
                    Skill skill = parentUnit.board.skillHelper.CreateSkill(definition.miniSkill, parentUnit, new UnityEngine.Vector2(3f, 0f));
                    parentUnit.listener.OnStartSkill(skill);
                }

                attackTurn++;
                // With attackDelay 2 the steps run 0, 1, 2, 0, so step 2 is idle; with attackDelay
                // 0 the modulo keeps it at 0 and only the step 0 pattern is cast.
                attackTurn = attackTurn % (parentUnit.GetUnitStats().attackDelay + 1);
            }
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            AttackResult result =
                AttackResult.BoardDamageAndDefaultTriggers(damageProperties, parentUnit, 1f,
                    neutralizeDamage: true);
            
            // Strength mirrors board HP after every hit so the two stay equal.
            parentUnit.SetStrength(myBoard.GetHp());

            // The null checks make the hit box cleanup run once, on the first hit that leaves HP
            // at or below 0.
            if (myBoard.GetHp() <= 0 && leftHitBox != null && rightHitBox != null)
            {
                leftHitBox.Vanish();
                rightHitBox.Vanish();

                leftHitBox = null;
                rightHitBox = null;
            }

            return result;
        }

        /// <summary>
        /// Returns damage as given; critDamage is ignored.
        /// </summary>
        public override int GetDamageToBaseline(int damage, int critDamage)
        {
            return damage;
        }

        public override void FixedUpdate()
        {
            Vector2i boardPos = parentUnit.GetPosition();
            boardPos.y--;

        }

        public override void StepEndTurn()
        {
            // attackTurn is 0 here only on the turn that wrapped the cycle, or on every turn when
            // attackDelay is 0.
            if (attackTurn == 0 && !stunned)
            {
                int missingHealth = strengthCeiling - myBoard.GetHp();
                // Heals the smaller of regenStat and missing health: ceiling 1000, HP 950 and
                // regenStat 80 give 50.
                int regen = (missingHealth > regenStat ? regenStat : missingHealth);
                parentUnit.AddStrength(regen);
                // Strength and board HP are raised by the same amount so they stay equal.
                myBoard.DealDamage(-regen);
            }
        }

        public override void Destroy()
        {
        }
    }
}
