/*
 * Tells whether a board target is meant for a move or for an attack.
 */
namespace landetor.Game.Board
{
    public enum TargetType
    {
        MoveTarget = 0,
        AttackTarget = 1
    }
}
