/*
 * Serializable record of one game action: side, action type, target cell and an optional integer
 * value. The empty constructor leaves the defaults, and Set overwrites all four fields.
 */
using landetor.GameLogic;
using landetor.GameLogic.Core;

namespace landetor.Game.Tutorial {

[System.Serializable]
public class GameAction {
    public Side side;
    public GameActionType type;
    public Vector2i target;
    public int value;

    public GameAction() {}

    public GameAction(Side side, GameActionType type, Vector2i target, int value = 0) {
        Set(side, type, target, value);
    }

    public void Set(Side side, GameActionType type, Vector2i target, int value) {
        this.side = side;
        this.type = type;
        this.target = target;
        this.value = value;
    }
}

}
