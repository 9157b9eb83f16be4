/*
 * Turns each command into a GameAction with a type, side, position and integer argument, and
 * passes it to GameLogic.DoAction. Every wrapper goes through DoAndRecord, so an action is
 * recorded only after DoAction accepts it, and the replay keeps the order of accepted calls.
 */
using landetor.Game.Tutorial;
using landetor.GameLogic.Core;
using landetor.GameLogic.Replay;

namespace landetor.GameLogic
{
    public class GameCommander
    {
        private readonly GameLogic gameLogic;
        private readonly ReplayData replayData;
        /// <summary>
        /// Passed unchanged to every ReplayData.Record call.
        /// </summary>
        private readonly bool serializeReplay;

        public GameCommander(GameLogic gameLogic, ReplayData replayData, bool serializeReplay)
        {
            this.gameLogic = gameLogic;
            this.replayData = replayData;
            this.serializeReplay = serializeReplay;
        }

        /// <summary>
        /// Applies the action before recording it, so a rejected action never reaches the replay.
        /// Returns DoAction's verdict.
        /// </summary>
        public bool DoAndRecord(GameAction action)
        {
            bool isAllowedAction = gameLogic.DoAction(action);
            if (isAllowedAction)
            {
                Record(action);
            }
            return isAllowedAction;
        }

        private void Record(GameAction action)
        {
            // Relies on ReplayData's own conversion to bool; when it yields false, the action
            // still takes effect but is not recorded.
            if (replayData)
            {
                replayData.Record(action, serializeReplay);
            }
        }

        public void Delete(int unitId, Side side)
        {
            // Actions without a target cell use Vector2i.Zero, and the integer slot carries the
            // unit id.
            GameAction action = new GameAction(side, GameActionType.Delete, Vector2i.Zero, unitId);
            DoAndRecord(action);
        }

        /// <summary>
        /// The only wrapper that returns whether the action was allowed; the others discard that
        /// result.
        /// </summary>
        public bool Select(int unitId, Side side)
        {
            GameAction action = new GameAction(side, GameActionType.Select, Vector2i.Zero, unitId);
            return DoAndRecord(action);
        }

        public void DropUnit(Vector2i position, Side side)
        {
            // The position carries the target, and the unused integer slot is 0.
            GameAction action = new GameAction(side, GameActionType.Drop, position, 0);
            DoAndRecord(action);
        }

        public void Deselect(Side side)
        {
            GameAction action = new GameAction(side, GameActionType.Deselect, Vector2i.Zero, 0);
            DoAndRecord(action);
        }

        public void Reinforce(Side side)
        {
            GameAction action = new GameAction(side, GameActionType.Reinforce, Vector2i.Zero, 0);
            DoAndRecord(action);
        }

        public void EndTurn(Side side)
        {
            GameAction action = new GameAction(side, GameActionType.EndTurn, Vector2i.Zero, 0);
            DoAndRecord(action);
        }

        public void ActivateSkill(int index, Side side)
        {
            // Here the integer slot holds the skill index, not a unit id.
            GameAction action = new GameAction(side, GameActionType.SkillActivate, Vector2i.Zero, index);
            DoAndRecord(action);
        }

        public void TargetSkill(Vector2i position, Side side)
        {
            GameAction action = new GameAction(side, GameActionType.SkillTarget, position, 0);
            DoAndRecord(action);
        }

        public void KillUnit(int unitId, Side side)
        {
            GameAction action = new GameAction(side, GameActionType.KillUnit, Vector2i.Zero, unitId);
            DoAndRecord(action);
        }

        public void AddMove()
        {
            // Takes no side and always acts as Side.Player.
            GameAction action = new GameAction(Side.Player, GameActionType.AddMove, Vector2i.Zero, 0);
            DoAndRecord(action);
        }
    }
}
