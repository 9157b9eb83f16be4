/*
 * Relays board-level game events and one named unit event into up to three events on its own unit.
 * The constructor subscribes to the baseline-damaged, baseline-destroyed and board-HP-zero events
 * chosen in the definition, and Destroy unsubscribes the same set, so those flags must not change
 * between the two calls. Each game-event handler filters by board side, while a spawn notice or
 * receiveEvent relays without any side check.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class EventRelayBehavior : UnitBehavior
    {
        private readonly EventRelayBehaviorDefinition definition;
        private readonly GameEvents gameEvents;

        public EventRelayBehavior(EventRelayBehaviorDefinition definition, Unit unit, GameEvents gameEvents) : base(definition, unit)
        {
            this.definition = definition;
            this.gameEvents = gameEvents;
            // Subscribing here makes the relay live as soon as the behavior exists, so Destroy
            // must run to detach these handlers.
            RegisterGameEvent();
        }

        private void RegisterGameEvent()
        {
            if (definition.baselineAttackedEvent)
            {
                gameEvents.onBaselineDamaged += BaselineDamaged;
            }

            if (definition.baselineDestroyedEvent)
            {
                gameEvents.onBaselineDestroyed += BaselineDestroyed;
            }

            if (definition.boardHPZeroEvent)
            {
                gameEvents.onBoardHpZero += BoardHPZero;
            }
        }

        public override void OnSpawnedAndStill()
        {
            if (definition.spawnedEvent)
            {
                SendEvent();
            }
        }

        public void BaselineDamaged(Board.Board board, int damage, bool isCrit, int column)
        {
            // The side checks are independent. With both playerSide and enemySide set, a board of
            // either side relays; with neither set, game events never relay.
            if (definition.playerSide && board.side == Side.Player)
            {
                SendEvent();
            }

            if (definition.enemySide && board.side == Side.Enemy)
            {
                SendEvent();
            }
        }

        public void BaselineDestroyed(Board.Board board)
        {
            if (definition.playerSide && board.side == Side.Player)
            {
                SendEvent();
            }

            if (definition.enemySide && board.side == Side.Enemy)
            {
                SendEvent();
            }
        }

        public void BoardHPZero(Board.Board board)
        {
            if (definition.playerSide && board.side == Side.Player)
            {
                SendEvent();
            }

            if (definition.enemySide && board.side == Side.Enemy)
            {
                SendEvent();
            }
        }

        /// <summary>
        /// All three names are sent every time, including any left empty in the definition.
        /// </summary>
        private void SendEvent()
        {
            parentUnit.SendEvent(definition.sendEvent);
            parentUnit.SendEvent(definition.sendEvent2);
            parentUnit.SendEvent(definition.sendEvent3);
        }

        /// <summary>
        /// Mirrors RegisterGameEvent flag by flag, so each handler added there is removed here.
        /// </summary>
        public override void Destroy()
        {
            if (definition.baselineAttackedEvent)
            {
                gameEvents.onBaselineDamaged -= BaselineDamaged;
            }

            if (definition.baselineDestroyedEvent)
            {
                gameEvents.onBaselineDestroyed -= BaselineDestroyed;
            }

            if (definition.boardHPZeroEvent)
            {
                gameEvents.onBoardHpZero -= BoardHPZero;
            }
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.receiveEvent)
            {
                SendEvent();
            }
        }
    }
}
