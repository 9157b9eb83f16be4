/*
 * Turns a unit into a damage sink that pays out rewards. At construction it passes damage to the
 * board; each hit then spawns a reward unit, tiered by damage, in a random empty grid cell, adds
 * the damage to the unit's strength, plays the hit animation and passes the negated damage to the
 * board's DealDamage.
 */
using System.Collections.Generic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class WallSmashHitBoxBehavior : UnitBehavior
    {
        private static readonly int hit = Animator.StringToHash("Hit");
        private readonly WallSmashHitBoxBehaviorDefinition definition;
        private int sourceName;
        private readonly Board.Board myBoard;
        /// <summary>
        /// Cached at construction, so FindRandomSlot uses the size the grid had then.
        /// </summary>
        private Vector2i gridSize;

        private bool isHit;

        public WallSmashHitBoxBehavior(WallSmashHitBoxBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            myBoard = unit.board;
            gridSize = myBoard.unitGrid.size;

            // Passes the board's current HP minus one to DealDamage; Damage later passes negated
            // hit damage to the same method.
            myBoard.DealDamage(myBoard.GetHp() - 1);
        }

        public void SetTarget(UnitBehavior hitTarget)
        {
        }

        public override void StepStartTurn()
        {
        }

        public override void FixedUpdate()
        {
        }

        public override void StepEndTurn()
        {
        }

        public override void Destroy()
        {
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            {
                AttackResult attack = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.GetGameRandom());
                Vector2i spawnPoint;
                // If the grid has no empty cell, no reward spawns but the strength and board
                // updates still happen.
                if(FindRandomSlot(out spawnPoint))
                {
                    // Example: with low y 10 and medium y 30, damage 10 gives lowReward, 25 gives
                    // mediumReward and 31 gives highReward; the x components and highRewardRange
                    // are not read.
                    if (attack.damage <= definition.lowRewardRange.y)
                    {
                        myBoard.SpawnUnit(spawnPoint, definition.lowReward, UnitForm.Base, null);
                    }
                    else if (attack.damage <= definition.mediumRewardRange.y)
                    {
                        myBoard.SpawnUnit(spawnPoint, definition.mediumReward, UnitForm.Base, null);
                    }
                    else
                    {
                        myBoard.SpawnUnit(spawnPoint, definition.highReward, UnitForm.Base, null);
                    }
                }
                // Example: a first hit of 5 adds 4 strength, and later hits of 5 add 5 each.
                if (!isHit)
                {
                    parentUnit.AddStrength(attack.damage - 1);
                    isHit = true;
                }
                else
                {
                    parentUnit.AddStrength(attack.damage);
                }
                parentUnit.listener.Trigger(hit);
                myBoard.DealDamage(-attack.damage);
                return attack;
            }
        }

        /// <summary>
        /// Collects every empty cell of the grid, x outer and y inner, and picks one with the
        /// unit's game random; on a full grid it reports false and a default point.
        /// </summary>
        private bool FindRandomSlot(out Vector2i spawnPoint)
        {
            List<Vector2i> slots = new List<Vector2i>();
            for (int x = 0; x < gridSize.x; x++)
            {
                for (int y = 0; y < gridSize.y; y++)
                {
                    if (myBoard.GetUnit(new Vector2i(x,y))== null)
                    {
                        slots.Add(new Vector2i(x, y));
                    }
                }
            }
            if(slots.Count > 0)
            {
                spawnPoint = slots[parentUnit.GetGameRandom().Next(slots.Count)];
                return true;
            }
            spawnPoint = new Vector2i();
            return false;
        }

        /// <summary>
        /// sourceName is stored and returned but not read by Damage, which accepts every source.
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
