/*
 * GridMark is an empty class with only a parameterless constructor.
 */
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Board {
    public class GridMark {

        public GridMark()

        {
        }
    }
}
