/*
 * Makes definition.skill the unit's active skill with attackDelay, either at construction when
 * setFromStart is true or whenever setSkillEvent arrives. It also sends onAttackEvent and
 * onAttackDoneEvent when a skill with the same id starts or finishes an attack; skills are matched
 * by id, not by reference.
 */
using Newtonsoft.Json.Linq;
using System;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Board;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;

using landetor.Game.Behavior;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  [Serializable]
  public class SetSkillBehavior : UnitBehavior {
    private readonly SetSkillBehaviorDefinition definition;

    public SetSkillBehavior(SetSkillBehaviorDefinition definition, Unit unit) : base(definition, unit) {
      this.definition = definition;

      if (definition.setFromStart)
        SetSkill();
    }

    public override void OnAttack(Skill skill) {
      if (skill.data.id == definition.skill.id)
        parentUnit.SendEvent(definition.onAttackEvent);
    }

    public override void OnAttackDone(Skill skill) {
      if (skill.data.id == definition.skill.id)
        parentUnit.SendEvent(definition.onAttackDoneEvent);
    }

    private void SetSkill() {
      parentUnit.SetActiveSkill(definition.skill, definition.attackDelay);
    }

    public override void OnEvent(string eventName) {
      if (eventName == definition.setSkillEvent)
      {
        SetSkill();
      }
    }
  }
}
