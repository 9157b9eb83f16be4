/*
 * Stands in for a unit's visual listener when no scene object exists: every callback does nothing,
 * queries return empty results, and only GetPosition computes a real value. It keeps the unit it
 * was built for, so GetPosition can place that unit in world space from the unit's two boards and
 * its grid position.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Board;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Board.Unit
{
    public class DummyUnitListener : IUnitListener
    {
        /// <summary>
        /// Only GetPosition reads this; no other member touches it.
        /// </summary>
        private readonly Unit unit;

        public DummyUnitListener(Unit unit)
        {
            this.unit = unit;
        }

        public void Update() { }
        public void Destroy(bool annihilate) { }
        public void OnSetType(UnitType unitType, bool transformed) { }
        public void OnDelete() { }
        public void OnSetStrength(int str) { }
        public void OnSetNumTurnsUntilAttack(int numTurnsUntilAttack) { }
        public void OnStrengthAdded(int strengthAdded) { }
        public void OnStunned(int increase) { }
        public void OnSetSelected(bool selected) { }
        public void OnInvalidAction() { }
        public void SetMovable(bool movable) { }
        public void SetRotation(float angle, bool useWhenAttacking) { }
        public void MoveTo(Vector2i to, float duration, bool willMatch) { }
        public void OnDamage(AttackResult attackResult) { }
        public void OnFuse() { }
        public void OnMerged() { }
        public void OnMatchInto(UnitForm form) { }
        public void OnAttackLinked() { }
        public void OnGrowUnit() { }
        /// <summary>
        /// No scene object backs this listener, so callers get null here.
        /// </summary>
        public GameObject GetGameObject() { return null; }
        public void OnReinforce() { }
        public void OnTapped() { }
        public void OnSpawn() { }
        public void OverrideResetRotation(bool doOverride) { }
        public void Trigger(int triggerHash) { }
        public void SetFloat(int animationId, float value) { }
        public void SetBool(int boolHash, bool value) { }
        public void Vanish() { }
        public void ToggleDebugEffect(bool toggleDebugEffect, Color color) { }
        public void OnDie(bool afterAttack) { }
        public void OnStartSkill(Skill definition) { }

        /// <summary>
        /// A new empty list on every call, so a caller may add to it without affecting later calls.
        /// </summary>
        public List<Transform> GetAttackLocators()
        {
            return new List<Transform>();
        }

        /// <summary>
        /// The result has two parts: the unit's grid cell converted to world space, plus a
        /// world-distance offset from UnitGridViewUtils added on top.
        /// </summary>
        public Vector3 GetPosition()
        {
            var unitGameOffset = UnitGridViewUtils.GetUnitGameOffset(unit);
            Vector3 offsetPos = CoordinateConverter.GameDistanceToWorld(unitGameOffset);

            // The converter always takes the Player-side board first and the other board second,
            // whichever side this unit is on. The unit's own side is passed separately to
            // BoardToGame on the next line.
            var converter = new CoordinateConverter(unit.board.side == Side.Player ? unit.board : unit.otherBoard, unit.board.side == Side.Player ? unit.otherBoard : unit.board);
            Vector3 result = converter.GameToWorld(CoordinateConverter.BoardToGame(unit.GetPosition(), unit.board.side));

            result += offsetPos;
            return result;
        }

        public void OnImmune() { }
        public void SetUnitStatusValue(int value){}
        public void ResetUnitStatusValue() { }
        public void DisableOverrideStatusStrengthText() { }
        public void SetUnitStatusActive(bool active){}
        public void SetUnitStatusMode(UnitStatus.DisplayMode unitStatusDisplayMode) { }
    }
}
