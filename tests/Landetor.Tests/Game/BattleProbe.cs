using System;
using System.Linq;
using System.Reflection;
using landetor;
using landetor.Game;
using landetor.GameLogic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Landetor.Tests.Game
{
    public class BattleProbe
    {
        private readonly ITestOutputHelper output;
        public BattleProbe(ITestOutputHelper output) { this.output = output; }

        static string Dump(landetor.GameLogic.Board.Board b)
        {
            var sb = new System.Text.StringBuilder(); sb.AppendLine("size " + b.unitGrid.size.x + "x" + b.unitGrid.size.y);
            for (int y = b.unitGrid.size.y - 1; y >= 0; y--)
            {
                for (int x = 0; x < b.unitGrid.size.x; x++)
                {
                    var u = b.GetUnit(x, y);
                    sb.Append(u ? (u.type.data.element.ToString().Substring(0, 1) + u.unitState.form.ToString().Substring(0, 1) + (u.IsChargingAttack() ? "*" : " ")) : " . ");
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        [Fact]
        public void Probe()
        {
            var log = new System.Text.StringBuilder();
            Application.LogCallback cb = (c, s, t) => { if (t == LogType.Exception || t == LogType.Error) log.AppendLine(t + ": " + c + "\n" + s); };
            using (var world = new GameWorld().Boot(frames: 60))
            {
                Application.logMessageReceived += cb;
                var g = world.Globals;
                Loader.LoadFirstLevel(g.userProgression, g.universe);
                EngineHost.RunFrames(120);
                output.WriteLine("scene " + EngineHost.ActiveSceneName);
                var main = GameObject.Find("Main").GetComponent<Main>();
                output.WriteLine("main " + (main != null));
                var gl = main.GetGame();
                output.WriteLine(Dump(gl.playerBoard)); output.WriteLine(Dump(gl.enemyBoard));
                main.StartOrTogglePlayerBot();
                for (int i = 0; i < 200; i++)
                {
                    EngineHost.RunFrames(30);
                    output.WriteLine($"f{i*30} state {gl.GetState()} turn {gl.GetTurn()} side {gl.GetTurnSide()} hp {gl.playerBoard?.GetHp()}/{gl.enemyBoard?.GetHp()} units {gl.playerBoard?.unitGrid.GetAllUnits().Count()}/{gl.enemyBoard?.unitGrid.GetAllUnits().Count()} moves {gl.GetNumMovesLeft()} accepts {gl.AcceptsUserInput(Side.Player)}");
                    if (i % 10 == 0) { output.WriteLine(Dump(gl.playerBoard)); output.WriteLine(Dump(gl.enemyBoard)); }
                    if (gl.GetState() == GameState.State.GameEnded) break;
                }
                Application.logMessageReceived -= cb;
                output.WriteLine(log.ToString());
            }
        }
    }
}
