/*
 * Configuration for SetSkillBehavior: which skill to make active and with what attackDelay, when
 * to do so, and which events to send when that skill attacks and when its attack is done.
 */
using System;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;
using landetor.Game.Skills;

namespace landetor.Game.Behavior {
  [Serializable]
  public class SetSkillBehaviorDefinition : UnitBehaviorDefinition {
    [Exposed]
    public string setSkillEvent;
    [Exposed]
    public bool setFromStart;
    [Exposed]
    public SkillDefinition skill;
    [Exposed]
    public int attackDelay;
    [Exposed]
    public string onAttackEvent;
    [Exposed]
    public string onAttackDoneEvent;
  }
}
