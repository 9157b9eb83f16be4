/*
 * Receives each visible change to a board unit so that a view can show it, including type,
 * strength, stun, selection, movement, damage, merging, skills and death. It also exposes the
 * view's GameObject, world position and attack locators. It lets callers drive the unit's
 * animation directly through integer-keyed triggers, floats and bools, and it controls the unit
 * status display's value, visibility and mode.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Board.Unit
{
    public interface IUnitListener
    {
        void Update();
        void Destroy(bool annihilate);
        void OnSetType(UnitType unitType, bool transformed);
        void OnDelete();
        void OnSetStrength(int str);
        void OnSetNumTurnsUntilAttack(int numTurnsUntilAttack);
        void OnStrengthAdded(int strengthAdded);
        void OnStunned(int increase);
        void OnSetSelected(bool selected);
        void OnInvalidAction();
        void SetMovable(bool movable);
        void SetRotation(float angle, bool useWhenAttacking = false);
        void MoveTo(Vector2i to, float duration, bool willMatch);
        void OnDamage(AttackResult attackResult);
        void OnFuse();
        void OnMerged();
        void OnMatchInto(UnitForm form);
        void OnAttackLinked();
        void OnGrowUnit();
        GameObject GetGameObject();
        void OnReinforce();
        void OnTapped();
        void OnSpawn();
        void OverrideResetRotation(bool doOverride);
        /// <summary>
        /// These three members take integer ids rather than parameter names, in the style of
        /// Animator.StringToHash, so callers hash the names once and pass the ids in.
        /// </summary>
        void Trigger(int triggerHash);
        void SetFloat(int animationId, float value);
        void SetBool(int boolHash, bool value);
        void Vanish();
        void ToggleDebugEffect(bool toggleDebugEffect, Color color);
        void OnDie(bool afterAttack);
        void OnStartSkill(Skill definition);
        void SetUnitStatusValue(int value);
        void ResetUnitStatusValue();
        void SetUnitStatusActive(bool active);
        void SetUnitStatusMode(landetor.Game.Board.UnitStatus.DisplayMode unitStatusDisplayMode);
        List<Transform> GetAttackLocators();
        Vector3 GetPosition();
        void OnImmune();
    }
}
