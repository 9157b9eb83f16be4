/*
 * Configuration for SoundEventBehavior: soundEvent is played each time the unit receives the event
 * named by triggerEvent.
 */
using System;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Behavior
{
  [Serializable]
  public class SoundEventBehaviorDefinition : UnitBehaviorDefinition {
    [Exposed]
    public string triggerEvent;
    [Exposed]
    public SoundEvent soundEvent;
  }
}
