/*
 * Configuration for SpaceSnailBehavior, which switches its unit between wall and column form on
 * turn counts.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior {
  public class SpaceSnailBehaviorDefinition : UnitBehaviorDefinition {
    public List<UnitType> transformUnits;
    /// <summary>
    /// Unstunned turn ends spent out of wall form before turning into a wall; wallInterval counts
    /// turn ends as a wall before switching back.
    /// </summary>
    public int attackInterval = 1; 
    public int wallInterval = 1;
  }
}
