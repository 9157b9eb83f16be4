/*
 * Sets or shifts a board's HP, and switches whether a board can take damage, in response to unit
 * events. HP changes go through DealDamage with a negated amount. The target is the unit's own
 * board when mySide is set, otherwise the other board when otherSide is set.
 */
using Newtonsoft.Json.Linq;
using System;
using landetor.GameLogic.Board;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.UnitBehavior;
using UnityEngine;
using landetor.Assets.Source.Common;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  [Serializable]
  public class SetHPBehavior : UnitBehavior {
    private readonly SetHPBehaviorDefinition definition;

    public SetHPBehavior(SetHPBehaviorDefinition definition, Unit unit) : base(definition, unit) {
      this.definition = definition;
    }

    public override bool HandlesDamage() {
      return true;
    }

    /// <summary>
    /// Takes over damage handling for the unit: the hit is not passed to base.Damage, and an empty
    /// AttackResult is returned whether or not onDamage triggers SetHP.
    /// </summary>
    public override AttackResult Damage(DamageProperties damageProperties, int source = 0) {
      if (definition.onDamage)
      {
        SetHP();
      }

      return new AttackResult();
    }

    public override void StepStartTurn() {
    }

    public override void FixedUpdate() {
    }

    public override void StepEndTurn() {
    }

    public override void Destroy() {
    }

    /// <summary>
    /// With strengthToHp or spellPowerToHp the board gets that stat passed negated. Otherwise it is
    /// moved to exactly hp: target 20 with the board at 15 passes -5, and with the board at 25 it
    /// passes 5. If neither side flag is set, no HP changes, but the follow-up event is still sent.
    /// </summary>
    private void SetHP() {
      if (definition.mySide)
      {
        if (definition.strengthToHp)
          parentUnit.board.DealDamage(-parentUnit.GetStrength(), false, -1);
        else if (definition.spellPowerToHp)
          parentUnit.board.DealDamage(-parentUnit.unitState.stats.spellPower, false, -1);
        else
          parentUnit.board.DealDamage(-(definition.hp - parentUnit.board.GetHp()), false, -1);
      }
      else if (definition.otherSide)
      {
        if (definition.strengthToHp)
          parentUnit.otherBoard.DealDamage(-parentUnit.GetStrength(), false, -1);
        else if (definition.spellPowerToHp)
          parentUnit.otherBoard.DealDamage(-parentUnit.unitState.stats.spellPower, false, -1);
        else
          parentUnit.otherBoard.DealDamage(-(definition.hp - parentUnit.otherBoard.GetHp()), false, -1);

      }

      if (definition.onHpSetSendEvent != string.Empty)
      {
        parentUnit.SendEvent(definition.onHpSetSendEvent);
      }
    }

    /// <summary>
    /// Unlike SetHP, this uses the other board whenever mySide is false, without checking
    /// otherSide.
    /// </summary>
    private void SetBoardVulnerable(bool vulnerable)
    {
      if (definition.mySide)
      {
        ViewEvents.SetBoardCanTakeDamage(parentUnit.board, vulnerable);
      }
      else
      {
        ViewEvents.SetBoardCanTakeDamage(parentUnit.otherBoard, vulnerable);
      }
    }

    /// <summary>
    /// The three checks are independent, so one event name can trigger several actions.
    /// </summary>
    public override void OnEvent(string eventName) {
      if (eventName == definition.setEvent)
      {
        SetHP();
      }

      if (eventName == definition.setBoardVulnerableEvent)
      {
        SetBoardVulnerable(true);
      }

      if (eventName == definition.setBoardInvulnerableEvent)
      {
        SetBoardVulnerable(false);
      }
    }
  }
}
