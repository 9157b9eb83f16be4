/*
 * Configuration for SetHPBehavior, which changes a board's HP and its ability to take damage in
 * response to unit events or, with onDamage, to hits on the unit.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior
{
  [Serializable]
  public class SetHPBehaviorDefinition : UnitBehaviorDefinition {

    [Exposed]
    public string setEvent;
    [Exposed]
    public string setBoardVulnerableEvent;
    [Exposed]
    public string setBoardInvulnerableEvent;
    /// <summary>
    /// Target board HP, used only when neither strengthToHp nor spellPowerToHp is set.
    /// </summary>
    [Exposed]
    public int hp;
    [Exposed]
    public bool onDamage;
    [Exposed]
    public bool strengthToHp;
    [Exposed]
    public bool spellPowerToHp;
    /// <summary>
    /// SetHP checks this before otherSide, so mySide wins when both are true.
    /// </summary>
    [Exposed]
    public bool mySide;
    [Exposed]
    public bool otherSide;
    [Exposed]
    public string onHpSetSendEvent;

  }
}
