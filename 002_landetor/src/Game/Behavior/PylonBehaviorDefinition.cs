/*
 * Configuration for PylonBehavior: boostUnit is the unit type, matched by data id, whose strength
 * the pylon raises by its spell power.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior {
  public class PylonBehaviorDefinition : UnitBehaviorDefinition {
    public UnitType boostUnit;
  }
}
