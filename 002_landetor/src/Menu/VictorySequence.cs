/*
 * Plays the end-of-level sequence on a board as a timer-driven state machine advanced by
 * FixedUpdate. Units are sorted into rows by y. One random unit at a time is then taken from the
 * first row that still has units, and active units are queued so that Kamikaze is called on them
 * half a second later, along with any Kamikaze skill they have. Once every row is empty, the
 * sequence waits through the hero zoom timings and then reports IsDone. The caller polls
 * ShouldDestroyBaselineWhenAttacksAreFinished, which turns true when picking ends, and calls
 * BaselineDestroyed to clear it.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Tutorial;
using landetor.GameLogic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using Unit = landetor.GameLogic.Board.Unit.Unit;

namespace landetor.Menu
{
  public class VictorySequence
  {
    private enum State
    {
      Init,
      Attacks,
      KamikazeAttacks,
      Zoom,
      Wait,
      Done
    }

    readonly Board board;
    float timer;
    /// <summary>
    /// Starts at Init with the timer at 0, so Init and Attacks each last a single step before the
    /// kamikaze phase begins.
    /// </summary>
    State state;
    /// <summary>
    /// Holds one list per board row, indexed by y. It is filled on the first kamikaze step and
    /// emptied as units are picked.
    /// </summary>
    readonly List<List<Unit>> rowItems = new List<List<Unit>>();
    /// <summary>
    /// Active units waiting out their delay before their kamikaze fires.
    /// </summary>
    readonly List<QueuedItem> queued = new List<QueuedItem>();
    int row;
    bool shouldDestroyBaselineWhenAttacksAreFinished;

    class QueuedItem
    {
      public readonly Unit unit;
      /// <summary>
      /// Seconds left before firing, counted down by UpdateQueue.
      /// </summary>
      public float time;

      public QueuedItem(Unit unit, float time)
      {
        this.unit = unit;
        this.time = time;
      }
    }

    public VictorySequence(Board board)
    {
      this.board = board;
      this.state = State.Init;
      this.shouldDestroyBaselineWhenAttacksAreFinished = false;
    }

    public void Destroy()
    { }

    public bool ShouldDestroyBaselineWhenAttacksAreFinished()
    {
      return this.shouldDestroyBaselineWhenAttacksAreFinished;
    }

    public void FixedUpdate()
    {
      timer -= Time.deltaTime;

      // The queue runs before the state check, so units already queued keep firing during the Zoom
      // and Wait phases.
      UpdateQueue();

      if (timer <= 0f)
      {
        if (state == State.Init)
        {
          state = State.Attacks;
        }
        else if (state == State.Attacks)
        {
          state = State.KamikazeAttacks;
        }
        else if (state == State.KamikazeAttacks)
        {
          var next = KamikazeAttacks();

          // True means every row is used up. The zoom delay then replaces the 0.05 s step that
          // KamikazeAttacks just set.
          if (next)
          {
            timer = Globals.Get().tweakValues.zoomOnHeroDelay;
            state = State.Zoom;
            this.shouldDestroyBaselineWhenAttacksAreFinished = true;
          }
        }
        else if (state == State.Zoom)
        {
          // Wait lasts the zoom delay plus the zoom duration, so values of 1 and 2 seconds give 3
          // seconds before Done.
          timer = Globals.Get().tweakValues.zoomOnHeroDelay + Globals.Get().tweakValues.zoomedOnHeroDuration;
          state = State.Wait;
        }
        else if (state == State.Wait)
        {
          state = State.Done;
        }
      }
    }

    private bool KamikazeAttacks()
    {
      // One pick every 0.05 s, so in a row of 4 active units the last one is queued 0.15 s after
      // the first.
      timer = 0.05f;

      if (rowItems.Count == 0)
      {
        row = 0;

        for (int y = 0; y < board.unitGrid.size.y; y++)
        {
          rowItems.Add(new List<Unit>());
        }

        var units = board.unitGrid.GetAllUnits();

        for (int i = 0; i < units.Count; i++)
        {
          rowItems[units[i].GetPosition().y].Add(units[i]);
        }
      }

      // Skips empty rows. The row index only moves forward, so rows are cleared in ascending y,
      // and moving past the last row ends the phase.
      while (rowItems[row].Count == 0)
      {
        row += 1;

        if (row >= board.unitGrid.size.y)
        {
          return true;
        }
      }

      var index = board.GetGameRandom().Next(0, rowItems[row].Count - 1);
      var unit = rowItems[row][index];
      rowItems[row].RemoveAt(index);

      // An inactive unit is removed from its row without being queued, but its pick still uses up
      // one 0.05 s step.
      if (unit.active)
      {
        queued.Add(new QueuedItem(unit, 0.5f));
      }

      return false;
    }

    private void UpdateQueue()
    {
      // Removing at i and then stepping i back stops the loop from skipping the item that shifts
      // into slot i.
      for (int i = 0; i < queued.Count; i++)
      {
        queued[i].time -= Time.deltaTime;

        if (queued[i].time <= 0f)
        {
          queued[i].unit.Kamikaze();

          var skill = queued[i].unit.unitSkills.GetSkill(AttackTrigger.Kamikaze);

          if (skill != null && queued[i].unit.unitState != null)
          {
            // Strength is floored at 1, so a unit with 0 strength still creates its skill at
            // strength 1.
            var properties = new SkillProperties(queued[i].unit, Mathf.Max(queued[i].unit.GetStrength(), 1), 1, 0f, 0f);
            board.skillHelper.CreateSkill(skill, properties);
          }

          queued.RemoveAt(i);
          i--;
        }
      }
    }

    public bool IsDone()
    {
      return this.state == State.Done;
    }

    public void BaselineDestroyed()
    {
      this.shouldDestroyBaselineWhenAttacksAreFinished = false;
    }
  }
}
