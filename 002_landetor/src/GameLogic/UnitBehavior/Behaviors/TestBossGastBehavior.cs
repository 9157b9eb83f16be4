/*
 * Runs the gast boss, which moves together with a hit box at x + 1, while a row of baseline hit
 * boxes fills the board's last row; all hit boxes are targeted at this behavior and labelled with
 * source hashes. Hits with source 0 or from the left hit box set a flag that FixedUpdate turns
 * into a one-row push toward the back, Damage lowers board HP only for baseline hits while the
 * boss is far back, and each non-stunned turn ends with the boss back on row 0. Chosen columns are
 * queued while attackDelay is at least 1; once it is 0 or less, each player unit at a queued
 * position causes its mapped enemy type to spawn in that column of the boss's board.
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
using System.Collections.Generic;
using System.Linq;
using landetor.GameLogic.Board.Definition;
using TeltaRex.Core;
using TeltaRex.Core.Logging;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class TestBossGastBehavior : UnitBehavior
    {
        private static readonly int left = UnityEngine.Animator.StringToHash("left");
        private static readonly int baseline = UnityEngine.Animator.StringToHash("baseline");
        private static readonly int boss = UnityEngine.Animator.StringToHash("boss");

        private static readonly int PHASE_1 = 0;
        private static readonly int PHASE_2 = 1;

        private static readonly int MAX_NOF_ATTACKS = 3;

        private TestBossGastBehaviorDefinition definition
        {
            get { return (TestBossGastBehaviorDefinition) baseDefinition; }
        }

        private readonly Board.Board myBoard;

        private int attackTurn;
        private Vector2i boardSize;

        /// <summary>
        /// Queued (column, 1) positions; the list keeps growing over turns until a turn with
        /// attackDelay 0 or less resolves and clears it.
        /// </summary>
        private readonly List<Vector2i> attackPositions = new List<Vector2i>();
        private readonly List<int> acceptableSpawnPositions = new List<int>();

        private readonly Unit.Unit leftHitBox1;

        private readonly List<Unit.Unit> baselineHitBoxes;

        private int sourceName;

        /// <summary>
        /// Set by Damage, then consumed and cleared by the next FixedUpdate.
        /// </summary>
        private bool pushBackUnit;

        /// <summary>
        /// Board HP at construction; the phase 1 revival restores two thirds of it.
        /// </summary>
        private readonly int startHP;
        private readonly Board.Board enemyBoard;

        /// <summary>
        /// Set in the constructor; it selects the allowed columns, the attack count and the
        /// far-back rule.
        /// </summary>
        private readonly int currentPhase;

        private bool stunned;

        public TestBossGastBehavior(TestBossGastBehaviorDefinition definition, Unit.Unit unit) : base(
            definition, unit)
        {
            myBoard = unit.board;
            boardSize = myBoard.unitGrid.size;

            enemyBoard = unit.otherBoard;

            currentPhase = PHASE_1;

            attackTurn = 0;

            Vector2i pos = new Vector2i(unit.GetPosition());
            pos.x++;

            startHP = myBoard.GetHp();

            // This hit box sits one column right of the boss and is moved with it in FixedUpdate
            // and StepEndTurn.
            leftHitBox1 = myBoard.SpawnUnit(pos, definition.hitBox, unit.unitState.level);
            leftHitBox1.GetBehavior<HitBoxBehavior>().SetTarget(this);
            leftHitBox1.GetBehavior<HitBoxBehavior>().SetSourceName(left);

            SetSourceName(boss);

            baselineHitBoxes = new List<Unit.Unit>();

            // Baseline hit boxes fill every cell of the last row, e.g. columns 0 to 7 of row 7 on
            // an 8 by 8 board.
            int y = boardSize.y - 1;
            for (int i = 0; i < boardSize.x; i++)
            {
                Unit.Unit hitBox = myBoard.SpawnUnit(new Vector2i(i, y), definition.hitBox,
                    unit.unitState.level);
                hitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
                hitBox.GetBehavior<HitBoxBehavior>().SetSourceName(baseline);
                baselineHitBoxes.Add(hitBox);
            }

            GenerateAcceptableAttackPositions();
        }

        /// <summary>
        /// Cleared first so that a second call replaces the list instead of appending; phase 1
        /// allows columns 0-2 and 5-7, phase 2 only 0, 1, 6 and 7.
        /// </summary>
        private void GenerateAcceptableAttackPositions()
        {
            acceptableSpawnPositions.Clear();

            //Indexes for regular attack pattern
            if (currentPhase == PHASE_1)
            {
                acceptableSpawnPositions.Add(0);
                acceptableSpawnPositions.Add(1);
                acceptableSpawnPositions.Add(2);

                acceptableSpawnPositions.Add(5);
                acceptableSpawnPositions.Add(6);
                acceptableSpawnPositions.Add(7);
            }
            else if (currentPhase == PHASE_2)
            {
                acceptableSpawnPositions.Add(0);
                acceptableSpawnPositions.Add(1);

                acceptableSpawnPositions.Add(6);
                acceptableSpawnPositions.Add(7);
            }
        }

        private void Attack()
        {
        }

        public override void StepStartTurn()
        {
            stunned = parentUnit.IsStunned();
            
            if (parentUnit.unitState.stats.attackDelay < 1)
            {
            }

            if (!stunned)
            {
                if (parentUnit.unitState.stats.attackDelay >= 1)
                {
                    // Next has an exclusive upper bound, so phase 1 makes 2 or 3 draws; phase 2
                    // uses board width minus 3, e.g. 5 on a width of 8.
                    int nofAttacks = currentPhase == PHASE_1 ? parentUnit.GetGameRandom().Next(2, MAX_NOF_ATTACKS + 1) : myBoard.unitGrid.size.x - 3;

                    var nofSpawns = new List<int>();

                    for (int i = 0; i < nofAttacks; i++)
                    {
                        // Repeated draws of the same column are dropped, so two draws of column 5
                        // give one attack and the count can fall below nofAttacks.
                        int random = parentUnit.GetGameRandom().Next(0, acceptableSpawnPositions.Count);
                        if (!nofSpawns.Contains(acceptableSpawnPositions[random]))
                            nofSpawns.Add(acceptableSpawnPositions[random]);
                    }

                    for (int i = 0; i < nofSpawns.Count; i++)
                    {
                        attackPositions.Add(new Vector2i(nofSpawns[i], 1));
                    }
                }

                // Every position queued since the last resolving turn is handled together here.
                if (parentUnit.unitState.stats.attackDelay <= 0)
                {
                    for (int i = 0; i < attackPositions.Count; i++)
                    {
                        // Positions are read on the enemy board, but the spawn lands on the boss's
                        // own board in the same column.
                        Unit.Unit hitBySpikeUnit = enemyBoard.GetUnit(attackPositions[i]);

                        if (hitBySpikeUnit != null)
                        {
                            Vector2i freeEmptyPos = new Vector2i();

                            // If the column has no slot that fits the hit unit, nothing spawns for
                            // that position.
                            if (myBoard.GetFirstEmptySlotInColumnThatCanFitUnit(attackPositions[i].x,
                                hitBySpikeUnit, true, out freeEmptyPos))
                            {
                                var enemy = FindEnemyEquivalent(hitBySpikeUnit.type);
                                // A player type with no mapping also spawns nothing.
                                if (enemy != null)
                                    myBoard.SpawnUnit(freeEmptyPos, enemy, UnitForm.Column);
                            }
                        }
                    }

                    attackPositions.Clear();
                }

                attackTurn++;
                attackTurn = attackTurn % (MAX_NOF_ATTACKS);
            }
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            int strength = parentUnit.GetStrength();

            // Hits with source 0 or from the left hit box queue a push-back.
            if (source == 0 || source == left)
            {
                pushBackUnit = true;
            }

            // Only baseline hit boxes struck while the boss is far back reduce board HP; other
            // hits leave it unchanged.
            if (IsFarBack() && source == baseline)
            {
                myBoard.DealDamage(damageProperties.damage, damageProperties.critDamage > 0);
                int hp = myBoard.GetHp();

                //On death revert to phase one
                if (myBoard.GetHp() <= 0 && currentPhase == PHASE_1)
                {
                    // hp is 0 or less here, so the overkill is undone as well: startHP 1000 and hp
                    // -30 give DealDamage(-696), leaving HP at 666.
                    myBoard.DealDamage(-startHP/3*2 + hp);
                }
            }

            AttackResult result = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.GetGameRandom());

            // Damage feedback is sent only for source 0 or while far back.
            if (source == 0 || IsFarBack())
                parentUnit.listener.OnDamage(result);

            // Strength is restored to its value on entry, so damage handled here never changes the
            // unit's strength.
            parentUnit.SetStrength(strength);
            return result;
        }

        public override int GetDamageToBaseline(int damage, int critDamage)
        {
            return damage;
        }

        private UnitType FindEnemyEquivalent(UnitType playerType)
        {
            for (int i = 0; i < definition.playerEnemyUnitMapping.Count; i++)
            {
                if (definition.playerEnemyUnitMapping[i].playerType == playerType)
                    return definition.playerEnemyUnitMapping[i].enemeyType;
            }

            return null;
        }

        public override void FixedUpdate()
        {
            Vector2i boardPos = parentUnit.GetPosition();
            boardPos.y--;

            if (pushBackUnit)
            {
                Vector2i pos = parentUnit.GetPosition();
                // Moves the hit box column first, then the boss, each one row down to y + 1; no
                // push happens once far back.
                if (!IsFarBack())
                {
                    myBoard.MoveUnit(new Vector2i(pos.x + 1, pos.y), new Vector2i(pos.x + 1, pos.y + 1), false);
                    myBoard.MoveUnit(pos, new Vector2i(pos.x, pos.y + 1), false);

                    // Reaching the far-back row this way stuns the boss with Stun(1).
                    if (IsFarBack())
                    {
                        parentUnit.Stun(1);
                    }
                }

                pushBackUnit = false;
            }

            if (!parentUnit.IsStunned())
            {
                for (int i = 0; i < attackPositions.Count; i++)
                {
                }
            }
        }

        /// <summary>
        /// In phase 1 the boss is far back only on row boardSize.y - 3, e.g. row 5 on a height of
        /// 8; in phase 2 it always counts as far back.
        /// </summary>
        private bool IsFarBack()
        {
            Vector2i pos = parentUnit.GetPosition();

            if (currentPhase == PHASE_1 && pos.y == boardSize.y - 3)
                return true;

            if (currentPhase == PHASE_2)
            {
                return true;
            }

            return false;
        }

        public override void StepEndTurn()
        {
            if (parentUnit.unitState.stats.attackDelay < 1)
            {
            }

            // Uses the flag cached at turn start; when it is clear, the hit box column and then
            // the boss move back to row 0.
            if (!stunned)
            {
                Vector2i pos = parentUnit.GetPosition();
                if (pos.y != 0)
                {
                    myBoard.MoveUnit(new Vector2i(pos.x + 1, pos.y), new Vector2i(pos.x + 1, 0), false);
                    myBoard.MoveUnit(pos, new Vector2i(pos.x, 0), false);
                }
            }

            stunned = parentUnit.IsStunned();

            if (!stunned)
            {
            }
        }

        public override void Destroy()
        {
        }

        /// <summary>
        /// Stores an animator hash; the constructor sets boss, giving the boss the same kind of
        /// label as its hit boxes.
        /// </summary>
        public void SetSourceName(int hash)
        {
            sourceName = hash;
        }

        public int GetSourceName()
        {
            return sourceName;
        }
    }
}
