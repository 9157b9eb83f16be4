/*
 * Bit-flag colours that combine: RED|BLUE is 5, and ALL (65535) sets all 16 low bits.
 */
using System;

namespace landetor.GameLogic.Board.Unit
{
    [Flags]
    public enum UnitElement
    {
        NONE = 0, // filled slot without an element
        RED = 1,
        GREEN = 2,
        BLUE = 4, 
        YELLOW = 8,
        PURPLE = 16,
        ALL = 65535,
    }
}
