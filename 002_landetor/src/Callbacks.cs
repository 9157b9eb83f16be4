/*
 * Declares the shared delegate signatures the game uses for callbacks. They range from
 * parameterless and name-plus-sender triggers to one- or two-argument handlers for flags, numbers,
 * boards, units, vectors, quests and board positions. Every one returns void, so a listener can
 * react but cannot hand a result back.
 */
using landetor.Content;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor
{
    public delegate void VoidFunction();

    public delegate void Trigger(string name, GameObject sender);
    public delegate void LocatedTrigger(string name, Transform locator);

    public delegate void BoolFunction(bool boolean);
    public delegate void IntFunction(int value);
    public delegate void Float2Function(float f1, float f2);
    public delegate void BoardFunction(Board board);
    public delegate void BoardBoolFunction(Board board, bool value);
    public delegate void UnitFunction(Unit unit);
    public delegate void Vector3Function(Vector3 vector);
    public delegate void Vector3BoolFunction(Vector3 vector, bool boolean);
    public delegate void QuestFunction(Quest quest);
    /// <summary>
    /// Pairs a grid coordinate with the board side that the coordinate belongs to.
    /// </summary>
    public delegate void BoardPosFunction(Vector2i value, Side boardSide);

}
