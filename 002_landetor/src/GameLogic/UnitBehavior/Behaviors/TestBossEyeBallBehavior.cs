/*
 * Runs a boss made of one central unit and several hit-box units on its own board, switching
 * between two phases. In phase 1 the boss sits in wall form behind three hit boxes, fires a random
 * skill at each end of turn, and all damage to it is reported as blocked. Hitting all three boxes
 * makes them vanish and starts phase 2: the boss becomes a column, fills all but its own three
 * columns with attack units and jumps sideways before returning to phase 1. Hit boxes forward hits
 * to Damage with a source name; board HP at zero kills the boss.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Skills;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.GameLogic.Board.Definition;

using System;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;
using Object = UnityEngine.Object;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class TestBossEyeBallBehavior : UnitBehavior
    {
        /// <summary>
        /// currentPhase starts at 0, so a new boss is in phase 1 without EnterPhase1 being called.
        /// </summary>
        private const int PHASE_1 = 0;
        private const int PHASE_2 = 1;
        private const int PHASE_3 = 2;

        private readonly Board.Board myBoard;
        /// <summary>
        /// Counts end turns since the last EnterPhase1 or EnterPhase2; in phase 2, 0 marks the
        /// first end turn, on which the boss attacks without jumping.
        /// </summary>
        private int currentTurn;

        private Unit leftHitBox;
        private Unit middleHitBox;
        private Unit rightHitBox;
        private Unit mainLeftHitBox;
        private Unit mainRightHitBox;
        /// <summary>
        /// Next jump column; the lower bound 1 keeps the main hit box at x - 1 on the grid.
        /// </summary>
        private int randomX;

        private int currentPhase;
        /// <summary>
        /// Counts MoveUnit calls in phase 2; reaching MOVE_NOF_TURNS ends the phase and resets it
        /// to 0.
        /// </summary>
        private int moveTurn;
        private readonly int MOVE_NOF_TURNS = 3;
        private readonly List<SkillDefinition> mySkills;
        /// <summary>
        /// Built with the player-side board first and the other board second, whichever side the
        /// boss is on; used only to place attack texts.
        /// </summary>
        private readonly CoordinateConverter coordinateConverter;
        /// <summary>
        /// These hashes double as source names: each hit box reports its own to Damage, which tells
        /// which box was hit.
        /// </summary>
        private static readonly int left_hitbox = Animator.StringToHash("left_hitbox");
        private static readonly int middle_hitbox = Animator.StringToHash("middle_hitbox");
        private static readonly int right_hitbox = Animator.StringToHash("right_hitbox");
        private static readonly int main_left_hitbox = Animator.StringToHash("main_left_hitbox");
        private static readonly int main_right_hitbox = Animator.StringToHash("main_middle_hitbox");

        /// <summary>
        /// Spawns all five hit boxes and points each back at this behavior so its hits reach
        /// Damage. Example with the boss at (3, 4): main boxes at (2, 4) and (4, 4); left, middle
        /// and right at (2, 3), (3, 3) and (4, 3).
        /// </summary>
        public TestBossEyeBallBehavior(TestBossEyeBallBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            mySkills = definition.skills;
            myBoard = unit.board;
            coordinateConverter = new CoordinateConverter(unit.board.side == Side.Player ? unit.board : unit.otherBoard,
                unit.board.side == Side.Player ? unit.otherBoard : unit.board);

            var pos = new Vector2i(unit.GetPosition());
            pos.x--;
            mainLeftHitBox = myBoard.SpawnUnit(pos, definition.mainHitBox, unit.unitState.level);
            mainLeftHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            mainLeftHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(main_left_hitbox);

            pos.y--;
            leftHitBox = myBoard.SpawnUnit(pos, definition.leftHitBox, unit.unitState.level);
            leftHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            leftHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(left_hitbox);

            pos.x++;
            middleHitBox = myBoard.SpawnUnit(pos, definition.middleHitBox, unit.unitState.level);
            middleHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            middleHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(middle_hitbox);

            pos.x++;
            rightHitBox = myBoard.SpawnUnit(pos, definition.rightHitBox, unit.unitState.level);
            rightHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            rightHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(right_hitbox);

            pos.y++;
            mainRightHitBox = myBoard.SpawnUnit(pos, definition.mainHitBox, unit.unitState.level);
            mainRightHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            mainRightHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(main_right_hitbox);
        }

        private TestBossEyeBallBehaviorDefinition definition
        {
            get { return (TestBossEyeBallBehaviorDefinition) baseDefinition; }
        }

        /// <summary>
        /// Respawns only the three boxes on the row below; the main boxes are kept from the
        /// constructor or the last MoveUnit.
        /// </summary>
        private void SpawnHitBoxes()
        {
            var pos = new Vector2i(parentUnit.GetPosition());
            pos.x--;
            pos.y--;

            //Spawn Left HitBox
            leftHitBox = myBoard.SpawnUnit(pos, definition.leftHitBox, parentUnit.unitState.level);
            leftHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            leftHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(left_hitbox);

            //Spawn Middle HitBox
            pos.x++;
            middleHitBox = myBoard.SpawnUnit(pos, definition.middleHitBox, parentUnit.unitState.level);
            middleHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            middleHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(middle_hitbox);

            //Spawn Right HitBox
            pos.x++;
            rightHitBox = myBoard.SpawnUnit(pos, definition.rightHitBox, parentUnit.unitState.level);
            rightHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            rightHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(right_hitbox);
        }

        private void EnterPhase1()
        {
            // Clearing the flags means all three boxes must be hit again, and barrel attacks fire
            // from all three lanes again.
            leftHit = rightHit = middleHit = false;
            currentTurn = 0;
            SpawnHitBoxes();
            parentUnit.ChangeForm(UnitForm.Wall);
            currentPhase = PHASE_1;
        }

        private void EnterPhase2()
        {
            currentTurn = 0;
            // A column is drawn at phase start; MoveUnit redraws it if it equals the current
            // column.
            GenerateNextJumpPosition();
            parentUnit.ChangeForm(UnitForm.Column);
            currentPhase = PHASE_2;
        }

        private void EnterPhase3()
        {
            currentPhase = PHASE_3;
        }

        private void SpawnMainHitBoxes()
        {
            var pos = new Vector2i(parentUnit.GetPosition());
            pos.x--;
            mainLeftHitBox = myBoard.SpawnUnit(pos, definition.mainHitBox, parentUnit.unitState.level);
            mainLeftHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            mainLeftHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(main_left_hitbox);

            pos.x += 2;
            mainRightHitBox = myBoard.SpawnUnit(pos, definition.mainHitBox, parentUnit.unitState.level);
            mainRightHitBox.GetBehavior<HitBoxBehavior>().SetTarget(this);
            mainRightHitBox.GetBehavior<HitBoxBehavior>().SetSourceName(main_right_hitbox);
        }

        private void GenerateNextJumpPosition()
        {
            randomX = parentUnit.GetGameRandom().Next(1, myBoard.unitGrid.size.x - 1);
        }

        /// <summary>
        /// Spawns attack units in column form on every row except the boss's column and the two
        /// beside it. Example: grid width 7 and boss x 3 fill columns 0, 1, 5 and 6.
        /// </summary>
        private void Phase2Attack()
        {
            {
                ShowAttack3Text();
                var pos = parentUnit.GetPosition();
                for (int i = 0; i < myBoard.unitGrid.size.y; i++)
                {
                    for (int j = 0; j < myBoard.unitGrid.size.x; j++)
                    {
                        if (j != pos.x - 1 && j != pos.x && j != pos.x + 1)
                        {
                            myBoard.SpawnUnit(new Vector2i(j, i), definition.attackUnit, UnitForm.Column);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Creates the prefab at the world position of the boss's slot and destroys the copy after
        /// 5 seconds; the three Show methods differ only in the prefab used.
        /// </summary>
        private void ShowAttack1Text()
        {
            Vector3 posOnScreen = coordinateConverter.GameToWorld(CoordinateConverter.BoardToGame(parentUnit.slot.position, parentUnit.board.side));
            GameObject temp = GameObject.Instantiate(definition.attack1Text, posOnScreen, Quaternion.Euler(new Vector3(0, 0, 0)));
            Object.Destroy(temp, 5f);
        }

        private void ShowAttack2Text()
        {
            Vector3 posOnScreen = coordinateConverter.GameToWorld(CoordinateConverter.BoardToGame(parentUnit.slot.position, parentUnit.board.side));
            GameObject temp = GameObject.Instantiate(definition.attack2Text, posOnScreen, Quaternion.Euler(new Vector3(0, 0, 0)));
            Object.Destroy(temp, 5f);
        }

        private void ShowAttack3Text()
        {
            Vector3 posOnScreen = coordinateConverter.GameToWorld(CoordinateConverter.BoardToGame(parentUnit.slot.position, parentUnit.board.side));
            GameObject temp = GameObject.Instantiate(definition.attack3Text, posOnScreen, Quaternion.Euler(new Vector3(0, 0, 0)));
            Object.Destroy(temp, 5f);
        }


        private void Phase1Attack()
        {
            const int BOSS_FULL_ATTACK = 0;
            const int BOSS_BARREL_ATTACK = 1;
            // Picks any skill index from 0 up to the skill count; indexes above 1 fire once with
            // no text.
            int random = parentUnit.GetGameRandom().Next(BOSS_FULL_ATTACK, mySkills.Count);
            SkillDefinition randomSkill = mySkills[random];
            if (random == BOSS_FULL_ATTACK)
            {
                ShowAttack1Text();
            }
            else if (random == BOSS_BARREL_ATTACK)
            {
                ShowAttack2Text();
            }

            if (random == BOSS_BARREL_ATTACK)
            {
                // Barrel shots go out only from lanes whose box hasn't been hit since phase 1
                // began, offset -1, 0 and +1 in x from the boss.
                if (!leftHit)
                {
                    parentUnit.board.skillHelper.CreateSkill(randomSkill, parentUnit, new Vector2(-1, 0), parentUnit.unitState.rank);
                }

                if (!middleHit)
                {
                    parentUnit.board.skillHelper.CreateSkill(randomSkill, parentUnit, parentUnit.unitState.rank);
                }

                if (!rightHit)
                {
                    parentUnit.board.skillHelper.CreateSkill(randomSkill, parentUnit, new Vector2(1, 0), parentUnit.unitState.rank);
                }
            }
            else
            {
                parentUnit.board.skillHelper.CreateSkill(randomSkill, parentUnit, parentUnit.unitState.rank);
            }
        }

        private void MoveUnit()
        {
            moveTurn++;
            var pos = parentUnit.GetPosition();

            //to make sure the generated number is different from the current position
            while (randomX == pos.x)
            {
                randomX = parentUnit.GetGameRandom().Next(1, myBoard.unitGrid.size.x - 1);
            }

            // With MOVE_NOF_TURNS 3 the boss moves on the 1st and 2nd calls; the 3rd call only
            // redraws the column before StepEndTurn returns to phase 1.
            if (randomX != pos.x && moveTurn < MOVE_NOF_TURNS)
            {
                // Main boxes are removed before the move and respawned afterwards, so they end up
                // at x - 1 and x + 1 of the new position.
                myBoard.RemoveUnit(mainLeftHitBox, false);
                myBoard.RemoveUnit(mainRightHitBox, false);
                myBoard.MoveUnit(pos, new Vector2i(randomX, pos.y));
                SpawnMainHitBoxes();
            }
            GenerateNextJumpPosition();
        }

        public override void StepStartTurn()
        {
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        /// <summary>
        /// Reached when the last unhit box is struck; the switch to phase 2 happens inside the same
        /// Damage call.
        /// </summary>
        private void RemoveHitBoxes()
        {
            leftHitBox.Vanish();
            middleHitBox.Vanish();
            rightHitBox.Vanish();
            EnterPhase2();
        }

        private bool leftHit;
        private bool middleHit;
        private bool rightHit;

        /// <summary>
        /// Row-box hits turn that box to wall form until all three have been hit, and the third
        /// distinct hit removes them. Other sources, including the main boxes, reach the board only
        /// in phase 2.
        /// </summary>
        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            AttackResult attackResult = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.GetGameRandom());
            if (source == left_hitbox)
            {
                // The other two flags are checked before this one is set, so repeat hits on the
                // same box don't count toward removal.
                if (middleHit && rightHit) //remove hitboxes
                {
                    RemoveHitBoxes();
                }
                else
                {
                    leftHitBox.ChangeForm(UnitForm.Wall);
                }
                
                leftHit = true;
            }
            else if (source == middle_hitbox)
            {
                if (leftHit && rightHit) //remove hitboxes
                {
                    RemoveHitBoxes();
                }
                else
                {
                    middleHitBox.ChangeForm(UnitForm.Wall);
                }
                middleHit = true;
            }
            else if (source == right_hitbox)
            {
                if (leftHit && middleHit) //remove hitboxes
                {
                    RemoveHitBoxes();
                }
                else
                {
                    rightHitBox.ChangeForm(UnitForm.Wall);
                }
                rightHit = true;
            }
            else if (currentPhase == PHASE_2)
            {
                // Main hit-box hits and direct hits land here, taking board HP down with the crit
                // flag rolled by AttackResult.
                myBoard.DealDamage(damageProperties.damage, attackResult.isCrit);
                // Once board HP is gone, every hit box still alive is killed so none remains after
                // the boss.
                if (myBoard.GetHp() <= 0)
                {
                    if(leftHitBox != null && !leftHitBox.IsDead())
                    {
                        leftHitBox.Kill();
                    }
                    if (middleHitBox != null && !middleHitBox.IsDead())
                    {
                        middleHitBox.Kill();
                    }
                    if (rightHitBox != null && !rightHitBox.IsDead())
                    {
                        rightHitBox.Kill();
                    }
                    if (mainLeftHitBox != null && !mainLeftHitBox.IsDead())
                    {
                        mainLeftHitBox.Kill();
                    }
                    if (mainRightHitBox != null && !mainRightHitBox.IsDead())
                    {
                        mainRightHitBox.Kill();
                    }
                }
            }

            // A hit that just started phase 2 finds the phase already changed here, so it isn't
            // marked blocked.
            if(currentPhase == PHASE_1)
            {
                attackResult.blockedDamage = attackResult.damage;
            }

            // Checked for every source, so the boss dies as soon as board HP is at or below zero.
            if (myBoard.GetHp() <= 0)
            {
                parentUnit.Kill();
            }

            return attackResult;
        }

        /// <summary>
        /// Returns 0, so this unit never passes damage to the baseline.
        /// </summary>
        public override int GetDamageToBaseline(int damage, int critDamage)
        {
            return 0;
        }

        public override void FixedUpdate()
        {
        }

        /// <summary>
        /// Phase 2 trace from EnterPhase2: end turn 1 attacks without jumping; turns 2 and 3 jump
        /// then attack; on turn 4 MoveUnit reaches moveTurn 3 without moving and phase 1 starts
        /// again.
        /// </summary>
        public override void StepEndTurn()
        {
            switch (currentPhase)
            {
                case PHASE_1:
                    Phase1Attack();
                    break;
                case PHASE_2:
                    if (currentTurn != 0)
                    {
                        MoveUnit();
                    }

                    if (moveTurn == MOVE_NOF_TURNS)
                    {
                        EnterPhase1();
                        moveTurn = 0;
                    }
                    else
                    {
                        Phase2Attack();
                    }
                    break;
                // End turns in phase 3 do nothing.
                case PHASE_3:
                    break;
                default:
                    break;
            }

            // Runs after the switch, so the reset in EnterPhase1 or EnterPhase2 leaves it at 1
            // after that end turn.
            currentTurn++;
        }

        public override void Destroy()
        {
        }
    }
}
