/*
 * Links a unit to the gargoyles standing next to it. On spawn and at every turn end it scans the
 * neighbouring cells, and each matching unit not yet tracked gets AddLifeBringer called on its
 * GargoyleBehavior. When a hit is about to bring this unit's strength to zero or below,
 * RemoveLifeBringer is called on every tracked unit before the damage goes on to the base class.
 */
using System.Collections.Generic;
using landetor.Game.Behavior;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.UnitBehavior;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{

  public class LifeBringerBehavior : UnitBehavior
  {
    private readonly Board.Board myBoard;
    private readonly LifeBringerBehaviorDefinition definition;

    /// <summary>
    /// Units already given AddLifeBringer; checked before each registration, so a gargoyle that
    /// stays adjacent over many turns is registered once.
    /// </summary>
    private readonly List<Unit> affectedUnits = new List<Unit>();

    public LifeBringerBehavior(LifeBringerBehaviorDefinition definition, Unit unit) : base(definition, unit)
    {
      this.definition = definition;
      myBoard = unit.board;
    }

    public override void OnSpawnedAndStill()
    {
      base.OnSpawnedAndStill();
      AwakenAdjacentUnits();
    }

    public override bool HandlesDamage() {
      return true;
    }

    public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
    {
      // Example: strength 3 and a hit of 3 gives 0, so every tracked gargoyle is released; the hit
      // is then applied by base.Damage in every case.
      if (parentUnit.GetStrength() - damageProperties.damage <= 0)
      {
        for (int i = 0; i < affectedUnits.Count; i++)
        {
          Unit unit = affectedUnits[i];

          GargoyleBehavior gargoyle = unit.GetBehavior<GargoyleBehavior>();
          if(gargoyle != null)
            gargoyle.RemoveLifeBringer();
        }
      }
      
      return base.Damage(damageProperties, source);
    }

    public override void StepStartTurn()
    {
    }
    
    public override void FixedUpdate()
    {
    }

    /// <summary>
    /// Scans the block of up to 3x3 cells around the unit's position, clamped to the board, for
    /// units whose type data id equals unitToAwake's.
    /// </summary>
    private bool AwakenAdjacentUnits()
    {
      // find all adjacent units
      List<Unit> unitsToAwake = new List<Unit>();

      Vector2i pos = parentUnit.GetPosition();

      Vector2i boardSize = myBoard.unitGrid.size;

      // Clamping example on a board 8 wide: at x = 0 the range is 0..1, at x = 7 it is 6..7. The y
      // range is clamped the same way.
      int horMin = (pos.x - 1) >= 0 ? (pos.x - 1) : 0;
      int horMax = (pos.x + 1) < boardSize.x ? (pos.x + 1) : pos.x;

      int verMin = (pos.y - 1) >= 0 ? (pos.y - 1) : 0;
      int verMax = (pos.y + 1) < boardSize.y ? (pos.y + 1) : pos.y;

      for (int i = horMin; i <= horMax; i++)
      {
        for (int j = verMin; j <= verMax; j++)
        {
          var unit = myBoard.GetUnit(new Vector2i(i, j));

          // Skips the unit's own cell.
          if (unit != null && new Vector2i(i, j) != pos)
            if (unit.type.data.id == definition.unitToAwake.data.id)
            {
              unitsToAwake.Add(unit);

              // if not already in our list add it
              if (!affectedUnits.Contains(unit))
              {
                GargoyleBehavior gargoyle = unit.GetBehavior<GargoyleBehavior>();
                gargoyle.AddLifeBringer();
                affectedUnits.Add(unit);
              }
            }
        }
      }
      

      for (int i = 0; i < unitsToAwake.Count; i++)
      {
        if (unitsToAwake[i].unitState.form == UnitForm.Wall)
        {
        }
      }


      return false;
    }

    /// <summary>
    /// Rescanning at each turn end picks up matching units that arrive next to this unit after it
    /// spawned.
    /// </summary>
    public override void StepEndTurn()
    {
      AwakenAdjacentUnits();
    }
    
    public override void Destroy() {
    }
  }
}
