using System.Collections.Generic;
using ArabicSupport;
using PG.Client;
using Landetor.ServiceLayer.JsonConverters;
using landetor.Assets.Scripts;
using landetor.Assets.Scripts.Loot;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.Loot.Data;
using landetor.Menu;
using landetor.Menu.Navigation;
using landetor.Newtonsoft.Json;
using landetor.Newtonsoft.Json.Converters;
using landetor.Services;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using NetworkManager = landetor.Services.NetworkManager;
using Object = UnityEngine.Object;
using landetor.Game;
using UnityEngine.Assertions;
using landetor.Game.Achievements_;
using landetor.Game.Logic;
using landetor.Game.Story;
using landetor.GameLogic.Board.Grid;
using landetor.GameLogic.Combat;
using landetor.GameLogic.Core.BezierPath;
using landetor.GameLogic.Movement;
using landetor.Loot.Data.LootSources;
using landetor.Menu.Cards;
using landetor.Menu.MissionStart;
using landetor.Test.TestHelpers;
using landetor.GameLogic.Core.Helpers;
using landetor.GameLogic.Maps;
using landetor.Game.Models;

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

    public void Calculate()
    {
      int totalWins = 0;
      int totalLoses = 0;
      int totalHpOnWin = 0;
      int totalHpOnLoss = 0;

      foreach (var r in results)
      {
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
      if (total > 0)
      {
        this.winPercent = totalWins * 100 / total;
        this.losePercent = totalLoses * 100 / total;
      }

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
        for (int i = 0; i < config.numRuns; i++)
        {
          var botTester = new BotLevelTester();
          var result =botTester.TestPlay(config.testLocation, config.difficulty, config.units,
            config.heroProgress, config.validateReplay, config.timeoutMs);
          results.results.Add(result);
        }

        results.Calculate();
        go = false;
      }
    }
  }
}
