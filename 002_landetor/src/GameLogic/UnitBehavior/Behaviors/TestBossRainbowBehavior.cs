/*
 * Runs a boss that cycles through four element colors and fights with two fist units. It starts on
 * a random main color, shown by the material of a child sphere, and its health is the board's HP.
 * Once it settles it spawns both fists, pointing each fist's hitbox back at this behavior with a
 * fist hash. Damage then applies fist hits to the fist, and direct hits to the board, doubled for
 * a matching color on a weakspot. A matching or blue hit rotates the color at turn end, dead fists
 * respawn after a delay, and dropping to half HP enters rage mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CenterSpace.Free;
using landetor.Common;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class TestBossRainbowBehavior : UnitBehavior
    {
        private readonly Board.Board myBoard;
        private TestBossRainbowBehaviorDefinition definition => (TestBossRainbowBehaviorDefinition) baseDefinition;
        /// <summary>
        /// Filled as RED, GREEN, YELLOW, PURPLE; currentMainColor indexes it and wraps after 3.
        /// </summary>
        private List<UnitElement> colors = new List<UnitElement>();
        int currentMainColor;

        private Unit fist1;
        private Unit fist2;

        /// <summary>
        /// The child named Sphere under the model; its material shows the current color. It stays
        /// null if no child has that name.
        /// </summary>
        private GameObject sphere;
        
        int currentPhase = 0;

        /// <summary>
        /// Turn-end counts while each fist is dead, compared with fistRespawnTurns.
        /// </summary>
        private int turnsSinceLeftFistKilled = 0;
        private int turnsSinceRightFistKilled = 0;
        /// <summary>
        /// When true, the sphere shows the blue material instead of the current color's.
        /// </summary>
        private bool multiColorVulnerable;
        /// <summary>
        /// Set by a matching-color or blue hit in Damage; consumed at turn end to advance the color
        /// once.
        /// </summary>
        private bool doEnterPhase1InEndOfTurn;

        /// <summary>
        /// Half the board HP at construction, by integer division: 101 HP gives 50.
        /// </summary>
        int rageModeHP;
        /// <summary>
        /// Once set, it stays set; it switches the fists to randomly chosen skills.
        /// </summary>
        bool rageMode;

        /// <summary>
        /// The cast requires the board's random to be a MersenneTwister. A roll at or below
        /// mainFistSkillProbability picks the main skill: probability 0.7 and a roll of 0.4 give
        /// fistMainSkill.
        /// </summary>
        private SkillDefinition GetRandomFistSkill()
        {
            float random = ((MersenneTwister) myBoard.GetGameRandom()).NextFloat();
            return random <= definition.mainFistSkillProbability ? definition.fistMainSkill : definition.fistAlternativeSkill;
        }

        public TestBossRainbowBehavior(TestBossRainbowBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            myBoard = unit.board;
            
            rageModeHP = myBoard.GetHp() / 2;
            
            colors.Add(UnitElement.RED);
            colors.Add(UnitElement.GREEN);
            colors.Add(UnitElement.YELLOW);
            colors.Add(UnitElement.PURPLE);

            // Walks a fixed three-level child path from the unit's GameObject to the model, then
            // searches its direct children for one named Sphere.
            var parent = parentUnit.listener.GetGameObject();
            var unitObject = parent.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
            for(int i = 0; i < unitObject.transform.childCount; i++)
            {
                if(unitObject.transform.GetChild(i).name == "Sphere")
                {
                    sphere = unitObject.transform.GetChild(i).gameObject;
                    break;
                }
            }
            
            // Picks the starting color and paints the sphere before the first turn.
            SetRandomColor();
            
            // The status display stays hidden until rage mode turns it on.
            parentUnit.listener.SetUnitStatusActive(false);
        }

        /// <summary>
        /// Source ids for the fist hitboxes; Damage compares its source argument against these to
        /// tell fist hits from direct hits.
        /// </summary>
        private static readonly int fist1Hash = Animator.StringToHash("fist1");
        private static readonly int fist2Hash = Animator.StringToHash("fist2");
        
        private void SetRandomColor()
        {
            currentMainColor = parentUnit.board.GetGameRandom().Next(0, 4);
            SwitchUnitColor();
        }

        private void SpawnLeftFist()
        {
            var position = parentUnit.GetPosition();
            position.x += definition.leftFistOffsetX;
            position.y += definition.leftFistOffsetY;

            fist1 = myBoard.SpawnUnit(new Vector2i(0, 0), definition.leftFistUnit, UnitForm.Large2x2);
            // The hitbox is aimed at this behavior with the left-fist hash, so hits on the fist
            // reach Damage with that source.
            fist1.GetBehavior<HitBoxBehavior>().SetTarget(this);
            fist1.GetBehavior<HitBoxBehavior>().SetSourceName(fist1Hash);
            
            GenerateMovePattern(fist1, definition.leftFistMovePattern);
        }

        private void SpawnRightFist()
        {
            var position = parentUnit.GetPosition();
            position.x += definition.rightFistOffsetX;
            position.y += definition.rightFistOffsetY;

            // The right fist spawns at (6,0) and carries fist2Hash; otherwise it mirrors the left
            // fist.
            fist2 = myBoard.SpawnUnit(new Vector2i(6, 0), definition.rightFistUnit, UnitForm.Large2x2);
            fist2.GetBehavior<HitBoxBehavior>().SetTarget(this);
            fist2.GetBehavior<HitBoxBehavior>().SetSourceName(fist2Hash);
            
            GenerateMovePattern(fist2, definition.rightFistMovePattern);
        }

        private void GenerateMovePattern(Unit fist, List<int> movePattern)
        {
            var moveBehavior = fist.GetBehavior<MoveBehavior>();
            
            moveBehavior.SetMoves(movePattern);
        }

        /// <summary>
        /// The fists are spawned only here. StepStartTurn and StepEndTurn dereference fist1 and
        /// fist2, so they require this to have run.
        /// </summary>
        public override void OnSpawnedAndStill()
        {
            SpawnLeftFist();
            SpawnRightFist();
            
            base.OnSpawnedAndStill();
        }

        public override void StepStartTurn()
        {
            // Phase 1 ends once no stun turns remain, which also advances the color.
            if (currentPhase == 1 && parentUnit.GetStunnedTurns() == 0)
            {
                EnterPhase(0);
            }
            
            // Skills are reassigned each turn start to living fists only: the main skill outside
            // rage mode, a random pick inside it.
            if (!rageMode)
            {
                if (!fist1.IsDead())
                {
                    fist1.SetActiveSkill(definition.fistMainSkill, - 1);
                }
                if (!fist2.IsDead())
                {
                    fist2.SetActiveSkill(definition.fistMainSkill, - 1);
                }
            }
            else
            {
                if (!fist1.IsDead())
                {
                    fist1.SetActiveSkill(GetRandomFistSkill(), - 1);
                }
                if (!fist2.IsDead())
                {
                    fist2.SetActiveSkill(GetRandomFistSkill(), - 1);
                }
            }
        }


        public override bool HandlesDamage()
        {
            return true;
        }

        private void EnterPhase(int phase)
        {
            if (phase == 0)
            {
                
            }
            
            if (!multiColorVulnerable)
            {
            }

            // Records the phase, then steps to the next color and repaints the sphere.
            currentPhase = phase;

            ChangeColor();
            SwitchUnitColor();
        }

        private void SwitchUnitColor()
        {
            // Leaves the material alone while the boss is dying. Otherwise it uses blue when
            // multi-color vulnerable, else the material for the current color.
            if (parentUnit.IsDying())
            {
                return;
            }

            if (multiColorVulnerable)
            {
                RenderUtil.SetRendererMaterial(sphere, definition.blueMaterial);
                return;
            }

            if (colors[currentMainColor] == UnitElement.RED)
            {
                RenderUtil.SetRendererMaterial(sphere, definition.redMaterial);
            }

            if (colors[currentMainColor] == UnitElement.YELLOW)
            {
                RenderUtil.SetRendererMaterial(sphere, definition.yellowMaterial);
            }

            if (colors[currentMainColor] == UnitElement.GREEN)
            {
                RenderUtil.SetRendererMaterial(sphere, definition.greenMaterial);
            }

            if (colors[currentMainColor] == UnitElement.PURPLE)
            {
                RenderUtil.SetRendererMaterial(sphere, definition.purpleMaterial);
            }
        }

        private void ChangeColor()
        {
            // Cycles 0, 1, 2, 3, 0, so the color order is RED, GREEN, YELLOW, PURPLE.
            currentMainColor++;
            if (currentMainColor >= 4)
            {
                currentMainColor = 0;
            }
        }

        /// <summary>
        /// Tests each column covered by the attacker's width, starting at the impact x: a source 2
        /// wide hitting x 3 tests 3 and 4 against weakspotPositions.
        /// </summary>
        private bool attackOnWeakspot(DamageProperties properties)
        {
            for (var i = 0; i < properties.source.size.x; i++)
            {
                if (definition.weakspotPositions.Contains(properties.pointOfImpact.x + i))
                {
                    return true;
                }
            }

            return false;
        }
        
        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            AttackResult result = null;
            

            // Returns null when the boss is already dead or dying, so callers get no result.
            if (parentUnit.IsDead() || parentUnit.IsDying())
            {
                return result;
            }

            // Fist hits go to the fist itself through DefaultDamage and leave the board HP alone;
            // a fist at zero strength has its move marker removed.
            if (source == fist1Hash || source == fist2Hash)
            {
                var fist = source == fist1Hash ? fist1 : fist2;
                result = fist.DefaultDamage(damageProperties);
                
                if (fist.GetStrength() <= 0)
                {
                    var moveBehavior = fist.GetBehavior<MoveBehavior>();
                    moveBehavior.RemoveTarget();
                }
            }
            else 
            {
                result = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.GetGameRandom());
                
                // A hit of the current color, or a blue one, schedules a color change at turn end,
                // whether or not it hit a weakspot.
                if (damageProperties.source.unitElement == colors[currentMainColor] || damageProperties.source.unitElement == UnitElement.BLUE)
                {
                    doEnterPhase1InEndOfTurn = true;
                }
                
                // A matching color on a weakspot doubles the rolled damage and marks it crit, so
                // 12 becomes 24 dealt to the board; other hits pass through unchanged.
                if (damageProperties.source.unitElement == colors[currentMainColor] && attackOnWeakspot(damageProperties))
                {
                    result.isCrit = true;
                    result.damage *= 2;
                    result.isCrit = true;
                    myBoard.DealDamage(result.damage, result.isCrit);
                }
                else 
                {
                    myBoard.DealDamage(result.damage, result.isCrit);
                }
                
                // At zero HP the boss dies and takes with it any fist that is not already dead or
                // dying.
                if (myBoard.GetHp() <= 0)
                {
                    parentUnit.Kill();

                    if (!fist1.IsDead() && !fist1.IsDying())
                    {
                        fist1.Kill();
                    }

                    if (!fist2.IsDead() && !fist2.IsDying())
                    {
                        fist2.Kill();
                    }
                }
            }

            // Checked after both branches, fist hits included; EnterRageMode only acts the first
            // time.
            if (myBoard.GetHp() <= rageModeHP)
            {
                EnterRageMode();
            }

            return result;
        }

        /// <summary>
        /// Runs once: gives the boss skill1 with argument 1, shows the status display and sets
        /// rageMode, so later calls do nothing.
        /// </summary>
        void EnterRageMode()
        {
            if (!rageMode)
            {
                parentUnit.SetActiveSkill(definition.skill1, 1);
                parentUnit.listener.SetUnitStatusActive(true);
                rageMode = true;
            }
        }

        /// <summary>
        /// Maps a colors index to the definition's display color; an element outside the four falls
        /// back to green.
        /// </summary>
        Color GetColor(int index)
        {
            var color = Color.green;
            switch (colors[index])
            {
                case UnitElement.GREEN:
                    color = definition.greenColor;
                    break;
                case UnitElement.RED:
                    color = definition.redColor;
                    break;
                case UnitElement.YELLOW:
                    color = definition.yellowColor;
                    break;
                case UnitElement.PURPLE:
                    color = definition.purpleColor;
                    break;
            }
            return color;
        }
        
        public override void FixedUpdate()
        {
            
            base.FixedUpdate();
        }

        /// <summary>
        /// False while either fist has never been spawned; true only when both are dead or dying.
        /// </summary>
        public bool AreFistsDead()
        {
            if(fist1 == null || fist2 == null)
                return false;

            return (fist1.IsDead() || fist1.IsDying()) && (fist2.IsDead() || fist2.IsDying());
        }
        
        public override void StepEndTurn()
        {
            // The color change from hits is applied here once per turn, however many hits
            // qualified.
            if (doEnterPhase1InEndOfTurn)
            {
                ChangeColor();
                SwitchUnitColor();
                
                doEnterPhase1InEndOfTurn = false;
            }
            
            // A dead fist respawns only while the boss isn't stunned and at least fistRespawnTurns
            // turn ends have passed; the counter resets on respawn.
            if (fist1.IsDead() && !parentUnit.IsStunned() && turnsSinceLeftFistKilled >= definition.fistRespawnTurns)
            {
                SpawnLeftFist();
                turnsSinceLeftFistKilled = 0;
            }
            
            if (fist2.IsDead() && !parentUnit.IsStunned() && turnsSinceRightFistKilled >= definition.fistRespawnTurns)
            {
                SpawnRightFist();
                turnsSinceRightFistKilled = 0;
            }

            // Counting comes after the respawn check. With fistRespawnTurns 2, a fist killed
            // during turn 1 counts 1 and then 2, and respawns at the end of turn 3.
            if (fist1.IsDead())
            {
                turnsSinceLeftFistKilled++;
            }
            
            if (fist2.IsDead())
            {
                turnsSinceRightFistKilled++;
            }
        }

        public override void Destroy()
        {
        }
    }
}
