/*
 * Switches its unit between wall and column form on turn counts. The stun state read at turn start
 * decides whether the turn-end counters advance. Out of wall form, attackTurn counts up to
 * attackInterval and the unit then becomes a level-1 wall. As a wall, wallTurn counts up to
 * wallInterval and the unit then returns to column form at the level it had when it spawned.
 */
using landetor.Game.Behavior;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.UnitBehavior;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  public class SpaceSnailBehavior : UnitBehavior {
    private readonly SpaceSnailBehaviorDefinition definition;

    private bool stunned;
    private int attackTurn = 0;
    private int wallTurn = 0;
    private int startLevel = 0;

    public SpaceSnailBehavior(SpaceSnailBehaviorDefinition definition, Unit unit) 
      : base(definition, unit) 
    {
      this.definition = definition;
      // Pushes the current strength to the listener at construction, and again once spawned, in
      // case it changed in between.
      parentUnit.listener.OnSetStrength(unit.GetStrength());
    }

    public override void OnSpawnedAndStill()
    {
      base.OnSpawnedAndStill();

      // Recorded after spawning, so the switch back to column form restores this level and not the
      // wall's level 1.
      startLevel = parentUnit.unitState.level;
      parentUnit.listener.OnSetStrength(parentUnit.GetStrength());
    }

    public override void StepStartTurn() {
      // Captured at turn start, so only a stun already present then stops this turn's counting.
      stunned = parentUnit.IsStunned();
    }
    
    public override void FixedUpdate() {
    }

    public override void StepEndTurn() {
      if (!stunned) {
        if (parentUnit.unitState.form == UnitForm.Wall) {
          wallTurn++;
          // Example with wallInterval 2: the unit stays a wall for two unstunned turn ends, then
          // resets the counter and becomes a column.
          if (wallTurn == definition.wallInterval)
          {
            wallTurn = 0;
            parentUnit.SetForm(UnitForm.Column, startLevel, null);
          }
        }
        else {
          attackTurn++;
          if (attackTurn == definition.attackInterval) {
            attackTurn = 0;
            parentUnit.SetForm(UnitForm.Wall, 1, null);  
          }
        }
      }
    }
    
    public override void Destroy() {
    }
  }
}
