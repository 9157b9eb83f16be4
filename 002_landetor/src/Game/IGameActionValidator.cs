/*
 * Decides whether a GameAction is allowed, given the current turn and move counts.
 */
using landetor.Game.Tutorial;

namespace landetor.Game
{
    public interface IGameActionValidator
    {
        bool IsValidAction(int turn, int moves, GameAction action);
    }
}
