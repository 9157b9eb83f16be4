/*
 * Moves its unit along a repeating pattern of offsets, one step per turn end. The pattern comes
 * from definition.moves as keypad digits or, when that list is empty, from the unit's instance
 * ints. The next destination is computed at construction and right after each move; it is mirrored
 * into parentUnit.customData and shown on the board as a move target from FixedUpdate. Pause and
 * unpause events hold the unit in place. Options can kill units at the destination, wait while it
 * is occupied, and carry every unit of a given type along by the same displacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  [Serializable]
  public class MoveBehavior : UnitBehavior {

    /// <summary>
    /// Keys in parentUnit.customData that expose the paused flag and the next destination to other
    /// code reading the unit.
    /// </summary>
    public static readonly string CUSTOM_DATA_PAUSED = "movebehavior_paused";
    public static readonly string CUSTOM_DATA_NEXT_MOVE_POSITION = "movebehavior_next_move";

    /// <summary>
    /// Offsets relative to the unit's position, used in turn by currentMoveIndex and wrapping back
    /// to the start.
    /// </summary>
    public List<Vector2i> movepattern = new List<Vector2i>();
    public int teleportInterval;

    private readonly Board.Board myBoard;
    private readonly MoveBehaviorDefinition definition;

    /// <summary>
    /// Absolute board cell the unit moves to at the next unblocked turn end.
    /// </summary>
    private Vector2i nextTeleport;
    private Dictionary<string, int> instanceDataInts;
    private int currentMoveIndex;
    private bool paused;
    /// <summary>
    /// Cell where the move marker was last shown; RemoveTarget clears the marker at this cell.
    /// </summary>
    private Vector2i previousTeleport;
    private bool showingTarget = false;

    public MoveBehavior(MoveBehaviorDefinition definition, Unit unit) : base(definition, unit) {
      this.definition = definition;
      myBoard = unit.board;

      // The pattern is built before SetCustomData and GenerateTeleportPos, so the first
      // destination already uses it.
      if (definition.moves.Count > 0) {
        ConvertToMoves(definition.moves);
      }
      else {
        // Only the values are used, in the dictionary's enumeration order; the keys are ignored.
        instanceDataInts = parentUnit.instanceData.GetInts();
        if (instanceDataInts.Count > 0)
          CreateMoves();
      }

      SetCustomData();
      GenerateTeleportPos();
    }

    public override void OnSpawnedAndStill() {
      SendUpdateMoveEvent();
    }

    private void SetCustomData() {
      parentUnit.customData.bools.Add(CUSTOM_DATA_PAUSED, paused);
      parentUnit.customData.points.Add(CUSTOM_DATA_NEXT_MOVE_POSITION, nextTeleport);
    }

    private void CreateMoves() {
      var sequence = new List<int>(instanceDataInts.Count);
      foreach (var keyValuePair in instanceDataInts) {
        sequence.Add(keyValuePair.Value);
      }

      if (sequence.Count > 0) ConvertToMoves(sequence);
    }

    private void ConvertToMoves(List<int> sequence) {
      movepattern.Clear();
      foreach (var move in sequence) {
        movepattern.Add(KeypadDigitToOffset(move));
      }
    }

    /// <summary>
    /// Replaces the pattern and recomputes the destination from the current position.
    /// currentMoveIndex is kept, and wraps to 0 if it is past the end of the new pattern.
    /// </summary>
    public void SetMoves(List<int> sequence) {
      ConvertToMoves(sequence);
      GenerateTeleportPos();
    }

    /// <summary>
    /// Reads digits like a keypad, with 7 8 9 on the top row and y growing downward: 8 is (0,-1), 2
    /// is (0,1). Both 0 and 5 mean staying put, as does any unknown digit. A Large2x2 unit with
    /// moveUnitSize has each offset doubled, so 6 gives (2,0).
    /// </summary>
    private Vector2i KeypadDigitToOffset(int number) {
      int unitSizeInt = parentUnit.unitState.form == UnitForm.Large2x2 && definition.moveUnitSize ? 2 : 1;
      
      switch (number) {
        case 0:
          return new Vector2i(0, 0);
        case 1:
          return new Vector2i(-1, 1) * unitSizeInt;
        case 2:
          return new Vector2i(0, 1) * unitSizeInt;
        case 3:
          return new Vector2i(1, 1) * unitSizeInt;
        case 4:
          return new Vector2i(-1, 0) * unitSizeInt;
        case 5:
          return new Vector2i(0, 0) * unitSizeInt;
        case 6:
          return new Vector2i(1, 0) * unitSizeInt;
        case 7:
          return new Vector2i(-1, -1) * unitSizeInt;
        case 8:
          return new Vector2i(0, -1) * unitSizeInt;
        case 9:
          return new Vector2i(1, -1) * unitSizeInt;
      }

      return new Vector2i(0, 0);
    }

    public override void StepStartTurn() {
    }

    public override void FixedUpdate() {
      // With showJumpPoints off, a marker still showing is cleared first; UpdateTarget runs
      // afterwards either way.
      if (!definition.showJumpPoints && showingTarget)
        RemoveTarget();

      UpdateTarget();
    }

    private void UpdateTarget() {
      // A marker is added only when the destination has changed since it was last shown, and any
      // old marker is cleared first.
      if (previousTeleport != nextTeleport) {
        if (showingTarget) {
          RemoveTarget();
        }

        previousTeleport = nextTeleport;
        showingTarget = true;
        ViewEvents.AddTarget(Game.Board.TargetType.MoveTarget, nextTeleport, parentUnit.size, myBoard.side);

      }

      // Once the unit stands on its destination, for example after a 0 or 5 step, the marker is
      // removed.
      if (showingTarget && parentUnit.GetPosition() == nextTeleport) {
        showingTarget = false;
        RemoveTarget();
      }
    }

    public void RemoveTarget() {
      showingTarget = false;
      ViewEvents.RemoveTarget(previousTeleport, myBoard.side);
    }

    /// <summary>
    /// With pauseIfUnitInTheWay, every cell of the unit's footprint at nextTeleport must be empty
    /// or hold this unit itself. For example, a 2x2 unit stepping one cell right overlaps its own
    /// cells, and those do not block it. A stun or a pause also blocks the move.
    /// </summary>
    private bool CanMove() {
      bool free = true;

      if (definition.pauseIfUnitInTheWay) {
        Vector2i size = parentUnit.size;
        for (int x = 0; x < size.x; ++x) {
          for (int y = 0; y < size.y; ++y) {
            var u = myBoard.GetUnit(new Vector2i(nextTeleport.x + x, nextTeleport.y + y));
            if (u != parentUnit)
              free = free && (u == null);
          }
        }
      }

      return free && !parentUnit.IsStunned() && !paused;
    }

    public override void StepEndTurn() {
      // A blocked turn keeps the same destination, so the move is tried again at the next turn
      // end.
      if (!CanMove()) return;
      if (definition.killUnitsInTheWay)
        KillUnitsInTheWay(nextTeleport);

      var unitsToBeMoved = new List<Unit>();
      var positions = new List<Vector2i>();

      // Extra units, found by comparing unit type objects with ==, are lifted off the grid before
      // the main move and then put back shifted by the same difference. Example: the unit goes
      // from (2,3) to (3,3), so dif is (1,0) and an extra unit at (5,1) is placed at (6,1).
      if (definition.extraUnitsToMove != null) {
        var allUnits = parentUnit.board.unitGrid.GetAllUnits();

        for (var i = 0; i < allUnits.Count; i++) {
          if (allUnits[i].type == definition.extraUnitsToMove) {
            unitsToBeMoved.Add(allUnits[i]);

            positions.Add(allUnits[i].GetPosition());
          }
        }

        foreach (var unitToBeMoved in unitsToBeMoved) {
          parentUnit.board.unitGrid.RemoveUnit(unitToBeMoved);
        }
      }

      // Taken before MoveUnit, since GetPosition returns the new cell afterwards.
      var dif = nextTeleport - parentUnit.GetPosition();
      parentUnit.board.MoveUnit(parentUnit.GetPosition(), nextTeleport, false);
      
      for (var i = 0; i < unitsToBeMoved.Count; i++) {
        parentUnit.board.unitGrid.SetUnit(positions[i] + dif, unitsToBeMoved[i]);
      }

      // The next destination is computed from the cell just reached, so each offset is relative to
      // where the previous step landed.
      GenerateTeleportPos();
    }

    public override void PostStepEndTurn() {
      SendUpdateMoveEvent();
    }

    private void SendUpdateMoveEvent() {
      parentUnit.SendEvent(definition.updateMoveEvent);
    }

    /// <summary>
    /// Collects each distinct unit other than this one in the footprint at position; the Contains
    /// check means a unit covering several of those cells is removed once.
    /// </summary>
    private void KillUnitsInTheWay(Vector2i position) {
      Vector2i size = parentUnit.size;
      var toBeKilled = new List<Unit>();
      for (int x= 0; x < size.x; ++x) {
        for (int y = 0; y < size.y; ++y) {
          Unit u = myBoard.GetUnit(position.x + x, position.y + y);
          if (u != null && u != parentUnit && !toBeKilled.Contains(u)) {
            toBeKilled.Add(u);
          }
        }
      }

      foreach (var u in toBeKilled) {
        myBoard.RemoveUnit(u, false);
      }
    }

    public override void Destroy() {
    }

    /// <summary>
    /// An empty pattern keeps the destination at the current cell. Otherwise the index wraps: with
    /// 3 offsets it runs 0, 1, 2, then resets to 0.
    /// </summary>
    private void GenerateTeleportPos() {
      if (movepattern.Count == 0) {
        nextTeleport = (parentUnit.GetPosition());
      } else {

        if (currentMoveIndex >= movepattern.Count)
          currentMoveIndex = 0;
        
        nextTeleport = (parentUnit.GetPosition() + movepattern[currentMoveIndex]);
        currentMoveIndex++;
      }

      parentUnit.customData.points[CUSTOM_DATA_NEXT_MOVE_POSITION] = new Vector2i(nextTeleport);
    }

    /// <summary>
    /// Updates the flag read by CanMove, mirrors it into customData, and sends the update event so
    /// listeners see the change.
    /// </summary>
    private void Pause(bool doPause) {
      paused = doPause;
      parentUnit.customData.bools[CUSTOM_DATA_PAUSED] = paused;
      SendUpdateMoveEvent();
    }

    /// <summary>
    /// The two checks are independent: if both names are the same event, the unit ends up unpaused.
    /// </summary>
    public override void OnEvent(string eventName) {
      if (eventName == definition.pauseEvent) {
        Pause(true);
      }

      if (eventName == definition.unPauseEvent) {
        Pause(false);
      }
    }
  }
}
