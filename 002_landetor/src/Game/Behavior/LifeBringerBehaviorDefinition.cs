/*
 * Configuration read by LifeBringerBehavior, which registers itself with every adjacent unit whose
 * type id matches unitToAwake.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior {
  public class LifeBringerBehaviorDefinition : UnitBehaviorDefinition {
    public UnitType unitToAwake;
    public int attackInterval = 1; 
    public int wallInterval = 1;
  }
}
