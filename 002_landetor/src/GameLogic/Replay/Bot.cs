/*
 * Yields a bot's next action; BotManager pauses when it returns null.
 */
using landetor.Game.Tutorial;

namespace landetor.GameLogic.Replay
{
    public interface Bot
    {
        GameAction GetNextAction();
    }
}
