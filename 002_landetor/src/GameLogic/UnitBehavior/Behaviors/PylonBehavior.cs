/*
 * Raises the strength of every unit on its board whose type id matches boostUnit by the pylon's
 * spell power. It does this on spawn, and again at each turn end for matching units not yet
 * boosted. Boosted units are kept in a list: at each turn end inactive ones are dropped, and any
 * below numPylons times spell power are raised to that level. When the pylon is killed, each
 * boosted unit takes a hit equal to the spell power. numPylons is static, rising in the
 * constructor and falling in Destroy.
 */
using System.Collections.Generic;
using landetor.Game.Behavior;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Board;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.UserProgress;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  public class PylonBehavior : UnitBehavior {
    /// <summary>
    /// Pairs a boosted unit with whether its view effect has been switched on.
    /// </summary>
    public class BoostedUnit {
      public Unit unit;
      public bool boostEffectOn;

      public BoostedUnit(Unit gi) {
        boostEffectOn = false;
        unit = gi;
      }

      public void SetBoostEffect(bool on) {
        boostEffectOn = on;
      }
    }

    private readonly PylonBehaviorDefinition definition;
    /// <summary>
    /// Static, so shared by every PylonBehavior instance: the count of constructed behaviours minus
    /// destroyed ones.
    /// </summary>
    static int numPylons = 0;
    
    private readonly Board.Board myBoard;
    private readonly UnitStats myStats;

    private readonly List<BoostedUnit> boostedUnits = new List<BoostedUnit>();

    public PylonBehavior(PylonBehaviorDefinition definition, Unit unit) : base(definition, unit) {
      this.definition = definition;
      numPylons++;
      myBoard = unit.board;
      myStats = unit.GetUnitStats();

      if (definition.boostUnit != null)
        SPLogger.LogDebug(definition.boostUnit.data.id, VerboseLoggingFlags.None);
    }

    /// <summary>
    /// Scans every grid cell for units of the boost type and gives each one found the strength
    /// bonus.
    /// </summary>
    public override void OnSpawnedAndStill() {
      for (int x = 0; x < myBoard.unitGrid.size.x; x++) {
        for (int y = 0; y < myBoard.unitGrid.size.y; y++) {
          UnitGridSlot slot = myBoard.unitGrid[x, y];
          if (slot.unit != null && slot.unit.type.data.id == definition.boostUnit.data.id) {
            boostedUnits.Add(new BoostedUnit(slot.unit));
            ApplySpellPowerBonus(slot.unit);
          }
        }
      }

      ApplyBoostEffect();
    }

    private void ApplySpellPowerBonus(Unit gi) {
      gi.AddStrength(myStats.spellPower);
    }

    /// <summary>
    /// The bonus is taken back as damage equal to the spell power rather than by lowering strength
    /// directly.
    /// </summary>
    private void RemoveSpellPowerBonus(Unit gi) {

      // if the unit is dead or dying, skip the removal of spellpower, because it's messing up everything. 
      if (gi.state == Unit.State.Dead || gi.state == Unit.State.Dying)
        return;
      
      var damageProperties = new DamageProperties(myStats.spellPower, 0, new DamageSource(parentUnit), gi.GetPosition());
      gi.Damage(damageProperties);
    }

    private void UpdateSpellPowerFX() {
      if (numPylons == 0) {
        for (int i = 0; i < boostedUnits.Count; i++) {
          if (boostedUnits[i].unit != null) {
            Unit unit = boostedUnits[i].unit;
            UnitView view = parentUnit.listener.GetType() == typeof(UnitView) ?  (UnitView)unit.listener : null;
            if (view != null)
              view.ToggleDebugEffect(true, Color.white);
          }
        }
      }
    }

    /// <summary>
    /// Only units whose flag is off are handled, so each unit's view effect is switched once.
    /// </summary>
    private void ApplyBoostEffect() {
      for (int i = 0; i < boostedUnits.Count; i++) {
        if (!boostedUnits[i].boostEffectOn) {
          Unit unit = boostedUnits[i].unit;
          UnitView view = parentUnit.listener.GetType() == typeof(UnitView) ? (UnitView)unit.listener : null;
          if (view != null)
            view.ToggleDebugEffect(true, Color.white);

          boostedUnits[i].SetBoostEffect(true);
        }
      }
    }

    private void RemoveBoostEffects() {
      for (int i = 0; i < boostedUnits.Count; i++) {
        boostedUnits[i].boostEffectOn = false;

        Unit unit = boostedUnits[i].unit;
        UnitView view = parentUnit.listener.GetType() == typeof(UnitView) ? (UnitView)unit.listener : null;

        if (view != null)
          view.ToggleDebugEffect(true, Color.white);
      }
    }


    public override void StepStartTurn() {
    }

    public override void StepEndTurn() {

      // Order matters: new units are boosted first, inactive ones are dropped, then minimum
      // strength is enforced, then effects are shown.
      for (int x = 0; x < myBoard.unitGrid.size.x; x++) {
        for (int y = 0; y < myBoard.unitGrid.size.y; y++) {
          UnitGridSlot slot = myBoard.unitGrid[x, y];
          if (slot.unit != null && slot.unit.type.data.id == definition.boostUnit.data.id && !BoostedListContainsUnit(slot.unit)) {
            boostedUnits.Add(new BoostedUnit(slot.unit));
            ApplySpellPowerBonus(slot.unit);
          }
        }
      }

      UnregisterDeadUnits();
      AdjustMinimumBoostStrength();
      ApplyBoostEffect();
    }

    private void UnregisterDeadUnits() {
      // Iterates backwards so that RemoveAt does not shift entries still to be visited.
      for (int i = boostedUnits.Count - 1; i >= 0; i--) {
        Unit unit = boostedUnits[i].unit;
        if (unit == null || !unit.active) {
          boostedUnits.RemoveAt(i);
          continue;
        }
      }
    }

    private void AdjustMinimumBoostStrength() {
      // Example: 2 pylons with spell power 3 give a minimum of 6, so a boosted unit at strength 4
      // gains 2. The count covers all pylons, but the spell power used is this pylon's.
      int minStrength = numPylons * myStats.spellPower;
      for (int i = 0; i < boostedUnits.Count; i++) {
        Unit unit = boostedUnits[i].unit;
        if (unit != null && unit.state != Unit.State.Dead && unit.state != Unit.State.Dying) {
          var currentStrength = unit.GetStrength();
          if (currentStrength < minStrength) {
            unit.AddStrength(minStrength - currentStrength);
          }
        }
      }
    }

    /// <summary>
    /// Compares unit references, not type ids.
    /// </summary>
    private bool BoostedListContainsUnit(Unit unit) {
      foreach (BoostedUnit u in boostedUnits)
        if (unit == u.unit)
          return true;
      return false;
    }

    /// <summary>
    /// Takes back the bonus from each boosted unit that is still referenced; dead or dying units
    /// are skipped inside RemoveSpellPowerBonus.
    /// </summary>
    public override void OnKilled() {
      for (int i = 0; i < boostedUnits.Count; i++) {
        if (boostedUnits[i].unit != null) {
          RemoveSpellPowerBonus(boostedUnits[i].unit);
        }
      }
    }

    public override void Destroy() {
      // Decremented before UpdateSpellPowerFX, which acts only when the count has reached 0.
      numPylons--;
      UpdateSpellPowerFX();
      boostedUnits.Clear();
    }
  }
}
