/*
 * Formats counters from GameLogic into a Text, reusing one StringBuilder. The constructor hides
 * the text. Init binds a battle and reapplies the current visibility, so a readout shown before a
 * battle stays shown. DrawGameStats does nothing until Init has bound a battle.
 */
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
            // Reapplies the stored flag rather than resetting it, so a toggle made before Init
            // survives the new battle.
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
            // Setting Length to 0 empties the builder but keeps its buffer for the next draw.
            builder.Length = 0;
            // Shown one higher than GetTurn: a GetTurn of 0 displays "Turn: 1".
            builder.Append("Turn: ").Append(gameLogic.GetTurn() + 1).Append('\n');
            builder.Append("Moves: ").Append(stats.numMoves).Append('\n');
            builder.Append("Matches: ").Append(stats.numMatches).Append('\n');
            // The labels cross over: "Enemies killed" reads playerStats and "Own units killed"
            // reads enemyStats.
            builder.Append("Enemies killed: ").Append(stats.playerStats.numUnitsKilled).Append('\n');
            builder.Append("Own units killed: ").Append(stats.enemyStats.numUnitsKilled);
            text.text = builder.ToString();
        }
    }
}
