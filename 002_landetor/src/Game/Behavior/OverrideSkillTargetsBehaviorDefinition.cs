/*
 * Configuration for OverrideSkillTargetsBehavior, which feeds fixed target cells into main attacks
 * or into spells, as chosen by mainAttack, numOfSplits cells per attack.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior {
  [Serializable]
  public class OverrideSkillTargetsBehaviorDefinition : UnitBehaviorDefinition {
    [Exposed]
    public bool mainAttack;
    [Exposed]
    public int numOfSplits;
    /// <summary>
    /// Flat x,y pairs: the list 2,3,4,5 becomes the cells (2,3) and (4,5).
    /// </summary>
    [Exposed]
    public List<int> targets;
  }
}
