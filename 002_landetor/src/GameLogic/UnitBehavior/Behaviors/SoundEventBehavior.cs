/*
 * Plays definition.soundEvent through the SoundManager passed to the constructor each time the
 * unit receives triggerEvent. When no sound event is configured, nothing is played.
 */
using Newtonsoft.Json.Linq;
using System;
using landetor.GameLogic.Board;
using landetor.Game.Behavior;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.Sound;
using landetor.Game.Skills.Logic;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  [Serializable]
  public class SoundEventBehavior : UnitBehavior {
    private readonly SoundEventBehaviorDefinition definition;
    private readonly SoundManager soundManager;

    public SoundEventBehavior(SoundEventBehaviorDefinition definition, Unit unit, SoundManager soundManager) : base(definition, unit) {
      this.definition = definition;
      this.soundManager = soundManager;
    }

    private void PlaySoundEvent() {
      if (definition.soundEvent != null)
        soundManager.PlaySoundEvent(definition.soundEvent);
    }

    public override void Destroy()
    {

    }

    public override void OnEvent(string eventName) {
      if (eventName == definition.triggerEvent)
      {
        PlaySoundEvent();
      }
    }
  }
}
