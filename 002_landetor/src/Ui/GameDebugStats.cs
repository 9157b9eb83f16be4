using System.Text;
using landetor.Game.Events;
using UnityEngine.UI;

namespace landetor.Ui
{
    /// <summary>
    /// Debug readout of the running battle's GameStats in a HUD text. It starts hidden;
    /// ToggleActive shows or hides it, and DrawGameStats refreshes the text only while shown.
    /// </summary>
    public class GameDebugStats
    {
        private readonly Text text;
        private readonly StringBuilder builder = new StringBuilder();
        private GameLogic.GameLogic gameLogic;
        private bool active;

        public GameDebugStats(Text text)
        {
            this.text = text;
            SetActive(false);
        }

        public void Init(GameLogic.GameLogic gameLogic)
        {
            this.gameLogic = gameLogic;
            SetActive(active);
        }

        public void ToggleActive()
        {
            SetActive(!active);
        }

        private void SetActive(bool active)
        {
            this.active = active;
            if (text)
            {
                text.gameObject.SetActive(active);
            }
        }

        public void DrawGameStats()
        {
            if (!active || !text || gameLogic == null)
            {
                return;
            }

            GameStats stats = gameLogic.gameStats;
            builder.Length = 0;
            builder.Append("Turn: ").Append(gameLogic.GetTurn() + 1).Append('\n');
            builder.Append("Moves: ").Append(stats.numMoves).Append('\n');
            builder.Append("Spells: ").Append(stats.numSpells).Append('\n');
            builder.Append("Reinforcements: ").Append(stats.numReinforcements).Append('\n');
            builder.Append("Discarded: ").Append(stats.numDiscarded).Append('\n');
            builder.Append("Matches: ").Append(stats.numMatches).Append('\n');
            builder.Append("Column matches: ").Append(stats.numColumnMatches).Append('\n');
            builder.Append("Walls: ").Append(stats.numWalls).Append('\n');
            builder.Append("Merges: ").Append(stats.numMerges).Append('\n');
            builder.Append("2x2 matches: ").Append(stats.num2x2Matches).Append('\n');
            builder.Append("2x2 merges: ").Append(stats.num2x2Merges).Append('\n');
            builder.Append("Color bombs: ").Append(stats.numColorBombs).Append('\n');
            builder.Append("TL matches: ").Append(stats.numTlMatches).Append('\n');
            builder.Append("Enemies killed: ").Append(stats.playerStats.numUnitsKilled).Append('\n');
            builder.Append("Own units killed: ").Append(stats.enemyStats.numUnitsKilled).Append('\n');
            builder.Append("Spam inputs: ").Append(stats.numSpamInputs).Append('\n');
            builder.Append("Wrong tutorial moves: ").Append(stats.numMoveWrongTutorials).Append('\n');
            builder.Append("Invalid tutorial drops: ").Append(stats.numInvalidDropsInTutorial).Append('\n');
            builder.Append("Drops on full column: ").Append(stats.numInvalidDropsOnFullColumn).Append('\n');
            builder.Append("Cancelled moves: ").Append(stats.numCancelledMoves).Append('\n');
            builder.Append("Invalid reinforce: ").Append(stats.numInvalidReinforce);
            text.text = builder.ToString();
        }
    }
}
