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
  public class MoveBehaviorDefinition : UnitBehaviorDefinition {
    /// <summary>
    /// Each entry is a keypad digit, as read by MoveBehavior.KeypadDigitToOffset; an empty list falls back
    /// to the unit's instance ints.
    /// </summary>
    [Exposed]
    public List<int> moves;
    [Exposed]
    public bool moveUnitSize = true;
    [Exposed]
    public bool killUnitsInTheWay = false;
    [Exposed]
    public bool pauseIfUnitInTheWay = false;
    [Exposed]
    public bool showJumpPoints = true;
    /// <summary>
    /// When set, all units of this type on the board are moved along by the same offset as the unit
    /// itself.
    /// </summary>
    [Exposed]
    public UnitType extraUnitsToMove = null;
    [Exposed]
    public string pauseEvent;
    [Exposed]
    public string unPauseEvent;
    [Exposed]
    public string updateMoveEvent;

  }
}
