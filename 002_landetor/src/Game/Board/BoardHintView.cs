/*
 * Shows placeholder models of upcoming enemy units in front of the baseline, one slot per board
 * column. Update compares each column's hinted unit type with the one on show: a change removes
 * the old model, a newly hinted type spawns a scaled container holding the unit prefab, and the
 * hint's turn count selects a portal material and feeds animator parameters. Die removes every
 * model and sets a flag that makes later Update calls return at once, and Destroy does the same.
 */
using System.Collections.Generic;
using landetor.Common;
using landetor.Scripts;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;
using landetor.UserProgress;

namespace landetor.Game.Board
{
    using UnityEngine;
    
    public class BoardHintView
    {
        /// <summary>
        /// Per-column record of the shown unit type, its container object and the turn count its
        /// material was chosen for; Reset marks the column empty with turn -1.
        /// </summary>
        private class UnitHint
        {
            public UnitType unitType;
            public GameObject unit;
            public int turn;

            public void Reset()
            {
                unitType = null;
                unit = null;
                turn = -1;
            }
        }

        private readonly CoordinateConverter coordinateConverter;
        private readonly GameViewSetup gameViewSetup;
        private readonly landetor.GameLogic.Board.Board board;
        private readonly List<UnitHint> units;
        private readonly Transform parentTransform;
        private readonly Vector3 position;
        private readonly TweakValues tweakValues;
        private bool dead;
        private static readonly int turnsToSpawnTriggerId = Animator.StringToHash("TurnsToSpawn");
        private static readonly int waitingForSpawn = Animator.StringToHash("WaitingForSpawn");

        public BoardHintView(CoordinateConverter coordinateConverter, TweakValues tweakValues, landetor.GameLogic.Board.Board board, GameViewSetup gameViewSetup, Transform parentTransform, Vector3 position)
        {
            this.coordinateConverter = coordinateConverter;
            this.gameViewSetup = gameViewSetup;
            this.board = board;
            this.parentTransform = parentTransform;
            this.position = position;
            this.tweakValues = tweakValues;

            // One entry per column, so indexes match the column numbers BoardHints uses.
            units = new List<UnitHint>(board.unitGrid.size.x);

            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                var unitHint = new UnitHint();
                unitHint.Reset();
                units.Add(unitHint);
            }
        }

        public void Destroy()
        {
            Die();
        }

        public void Update(BoardHints hints)
        {
            if (hints == null || dead)
            {
                return;
            }

            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                WaveItem hint = hints.GetBaselineHint(i);
                UnitType currentUnit = hint != null ? hint.unitType : null;
                int turn = hints.GetHintTurns(i);

                // A different type, including a change to null, removes the old model; KillUnit
                // resets the entry, so the check below then spawns the new one in the same call.
                if (currentUnit != units[i].unitType)
                {
                    KillUnit(i);
                }

                // Uses Unity's truth test on UnitType; a model is created only when the column had
                // no type before, and its turn is stored so the material is not set again next
                // frame.
                if (currentUnit && !units[i].unitType)
                {
                    units[i].unit = Instantiate(hint, i);
                    SetMaterial(units[i].unit, turn);
                    units[i].turn = turn;
                }

                units[i].unitType = currentUnit;
                GameObject unitGameObject = units[i].unit;
                if (unitGameObject)
                {
                    // When the wave moves closer the countdown changes, so the material is swapped
                    // to the one for the new turn count.
                    if (units[i].turn != turn)
                    {
                        SetMaterial(units[i].unit, turn);
                        units[i].turn = turn;
                    }

                    UnitViewDefinition unitViewDefinition = unitGameObject.GetComponentInChildren<UnitViewDefinition>();
                    if (unitViewDefinition)
                    {
                        if (unitViewDefinition.rootAnimator)
                        {
                            // Animator parameters are set on every Update, not only when the turn
                            // changes.
                            unitViewDefinition.rootAnimator.SetBool(waitingForSpawn, true);
                            unitViewDefinition.rootAnimator.SetInteger(turnsToSpawnTriggerId, turn);
                        }
                        unitViewDefinition.HideShadow();
                    }
                }
            }
        }

        /// <summary>
        /// TriggerDelete starts on the unit, the container is destroyed two seconds later, and the
        /// entry is reset right away so a new model can take the column meanwhile.
        /// </summary>
        private void KillUnit(int x)
        {
            if (units[x].unit != null)
            {
                UnitViewDefinition unitViewDefinition = units[x].unit.GetComponentInChildren<UnitViewDefinition>();
                if (unitViewDefinition)
                {
                    unitViewDefinition.TriggerDelete();
                }
                Object.Destroy(units[x].unit, 2);
                units[x].Reset();
            }
        }

        private void SetMaterial(GameObject unit, int turn)
        {
            if (gameViewSetup.unitPotalMaterials.Count > 0)
            {
                // The turn is clamped into the material list: with 3 materials, turn 0 uses index
                // 0, turn 5 uses index 2 and turn -1 uses index 0; an empty list leaves materials
                // unchanged.
                Material material = gameViewSetup.unitPotalMaterials[Mathf.Max(0, Mathf.Min(turn, gameViewSetup.unitPotalMaterials.Count - 1))];
                RenderUtil.SetRendererMaterial(unit.gameObject, material);
            }
        }

        /// <summary>
        /// The container is scaled by the spawn size and set baselineUnitDistance ahead of the
        /// baseline on z; wide units shift right by half their extra width, so size 2 with
        /// gridSpacingX 1.5 moves 0.75.
        /// </summary>
        private GameObject Instantiate(WaveItem waveItem, int x)
        {
            Vector2i pos = new Vector2i(x, 0);
            UnitType unitType = waveItem.unitType;
            float unitSize = UnitCalculator.GetSpawnSize(waveItem).x;

            GameObject container = new GameObject();
            container.name = "Hint UnitContainer";
            container.transform.SetParent(parentTransform, false);
            container.transform.localScale = new Vector3(unitSize, unitSize, unitSize);
            container.transform.localPosition = position + new Vector3(coordinateConverter.BoardToWorld(pos, board.side).x, 0, tweakValues.baselineUnitDistance) + new Vector3((unitSize - 1) * 0.5f * tweakValues.gridSpacingX, 0, 0);
            
            // Only the first prefab of the unit type is used; it is turned 180 degrees about y and
            // its shadow is switched off.
            GameObject unit = (GameObject)UnityEngine.Object.Instantiate(unitType.unitPrefabs[0]);
            unit.transform.localRotation = Quaternion.Euler(0, 180, 0);
            unit.transform.SetParent(container.transform, false);

            UnitViewDefinition unitViewDefinition = unit.GetComponentInChildren<UnitViewDefinition>();

            if(unitViewDefinition != null && unitViewDefinition.unitShadow != null){
                unitViewDefinition.unitShadow.SetActive(false);
            }


            return container;
        }

        /// <summary>
        /// After this the dead flag blocks Update, so hints stay gone even if new ones arrive.
        /// </summary>
        public void Die()
        {
            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                KillUnit(i);
            }
            dead = true;
        }
    }
}
