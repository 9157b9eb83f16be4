/*
 * Runs bot playtests of one location and summarizes them. GameTesterComponent waits for Go, then
 * on its next FixedUpdate plays config.numRuns games through BotLevelTester. It appends each
 * LevelTestResult to results and recomputes the summary with Calculate. Results build up across Go
 * calls until Clear empties them.
 */
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.Menu;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using landetor.Game;

namespace landetor
{
  public class GameTesterConfig
  {
    public int numRuns = 1;
    public int timeoutMs = 2000;
    public Game.Location testLocation;
    public Game.Difficulty difficulty;
    public bool includeAllDev;
    public bool validateReplay = true;
    public UserProgressionData.HeroProgressionData heroProgress;
    public List<UserProgressionData.UnitProgress> units;
  }

  public class GameTesterResults
  {
    public int winPercent;
    public int losePercent;
    public float averageHpLeftOnWin;
    public float averageEnemyHpLeftOnLoss;
    public List<LevelTestResult> results = new List<LevelTestResult>();

    /// <summary>
    /// Recomputes every figure from the whole results list, so calling it again after more runs
    /// covers all of them without counting anything twice.
    /// </summary>
    public void Calculate()
    {
      int totalWins = 0;
      int totalLoses = 0;
      int totalHpOnWin = 0;
      int totalHpOnLoss = 0;

      foreach (var r in results)
      {
        // Runs without a game result are skipped and count toward neither percentage nor average.
        if (r.gameResult == null)
          continue;
        var result = r.gameResult;
        if (result.IsVictory())
        {
          totalWins++;
          totalHpOnWin += result.playerHpLeft;
        }
        else
        {
          totalLoses++;
          totalHpOnLoss += result.enemyHpLeft;
        }
      }

      var total = totalLoses + totalWins;
      // With no counted runs, the percentages are not touched and keep whatever they held.
      if (total > 0)
      {
        // Integer division truncates each share: 2 wins and 1 loss give 66 and 33, so the two can
        // sum to less than 100.
        this.winPercent = totalWins * 100 / total;
        this.losePercent = totalLoses * 100 / total;
      }

      // Each average divides by its own count: wins with 30 and 50 hp left give 40.0; with no wins
      // it is 0.
      this.averageHpLeftOnWin = totalWins > 0 ? (float) totalHpOnWin / totalWins : 0;
      this.averageEnemyHpLeftOnLoss = totalLoses > 0 ? (float) totalHpOnLoss / totalLoses : 0;
    }

    public void Clear()
    {
      results.Clear();
      this.winPercent = 0;
      this.losePercent = 0;
      this.averageHpLeftOnWin = 0;
      this.averageEnemyHpLeftOnLoss = 0;
    }
  }

  public class GameTesterComponent : MonoBehaviour
  {
    public GameTesterConfig config;
    public GameTesterResults results = new GameTesterResults();
    bool go = false;

    public void Go()
    {
      go = true;
    }

    public void FixedUpdate()
    {
      if (go)
      {
        // Every run plays to the end inside this single FixedUpdate call, so that step lasts as
        // long as all runs together.
        for (int i = 0; i < config.numRuns; i++)
        {
          var botTester = new BotLevelTester();
          var result =botTester.TestPlay(config.testLocation, config.difficulty, config.units,
            config.heroProgress, config.validateReplay, config.timeoutMs);
          results.results.Add(result);
        }

        results.Calculate();
        // Cleared only after all runs, so one Go starts exactly one batch. A later Go adds another
        // batch to the same results list.
        go = false;
      }
    }
  }
}
