/*
 * Drives a level's tutorial popups. It builds one modal state per configured tutorial part and
 * queues parts when a game event (level start, player turn start, player input enabled, after a
 * move, end of turn) matches the part's trigger, turn and move count. Queued modals are kept
 * sorted by priority and shown one at a time: a modal's close callback pulls the next entry, and a
 * per-part frame delay is counted down in FixedUpdate before the modal is actually shown.
 * Separately, IsValidAction filters player actions against the tutorial's forced-move list unless
 * the tutorial was dismissed without keeping forced moves.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Game;
using landetor.Client.Services;
using landetor.Game.Tutorial;
using landetor.GameLogic;
using landetor.GameLogic.Core;
using landetor.Menu;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;

namespace landetor.Game
{
    public class TutorialState
    {
        /// <summary>
        /// Start cell of the last Select that an entry of type Move accepted; a later Drop is only
        /// accepted if its matching entry starts from this same cell.
        /// </summary>
        private Vector2i activeForcedMoveFromPosition;
        /// <summary>
        /// Modal currently shown or waiting out its delay, or null when there is none;
        /// IsPausingGame clears it once the modal reports closed.
        /// </summary>
        private TutorialModalState activeModal;
        /// <summary>
        /// Modals waiting to show, in ascending part priority; index 0 is shown next.
        /// </summary>
        private readonly List<TutorialModalState> queue = new List<TutorialModalState>();
        /// <summary>
        /// One entry per tutorial modal in config order; StepNextModal walks this order and wraps
        /// around.
        /// </summary>
        private readonly List<TutorialModalState> modalStates = new List<TutorialModalState>();
        /// <summary>
        /// While set, ShowModal drops modals, and IsValidAction lets every action through unless
        /// forcedMovesWhenDismissed is set.
        /// </summary>
        private bool dismissed;
        private bool forcedMovesWhenDismissed;
        /// <summary>
        /// FixedUpdate ticks left before the active modal is shown; while it is positive, nothing
        /// new is dequeued.
        /// </summary>
        private int delay;
        private readonly string tutorialId;
        /// <summary>
        /// Grows by one per shown modal and is only reset by the constructor, so ids stay distinct
        /// for this object's lifetime.
        /// </summary>
        private int currentTutorialModalId = 0;
        private GameLogic.Tutorial tutorial;


        //*************************************************
        //
        // Initialization
        //
        //*************************************************

        public TutorialState(TutorialContainer tutorialContainer, GameLogic.Tutorial tutorial, FtueTrackingService ftueTrackingService, SoundManager soundManager, SoundSetup soundSetup, MenuSetup menuSetup, TweakValues tweakValues, string tutorialId, GameLogic.GameLogic gameLogic, GameViews gameViews)
        {
			this.tutorial = tutorial;
            this.tutorialId = tutorialId;
            currentTutorialModalId = 0;
            tutorialContainer.tutorial = tutorial;

            // All modals are built up front against the container's canvas, content and world, and
            // live until Destroy.
            var modals = tutorial.modals;
            for (var i = 0; i < modals.Count; i++)
            {
                modalStates.Add(new TutorialModalState(tutorial, tutorialContainer.canvas.transform, tutorialContainer.content, tutorialContainer.world, modals[i], soundManager, soundSetup, ftueTrackingService, menuSetup, tweakValues, gameLogic, gameViews));
            }
        }
        
        //*************************************************
        //
        // Static methods
        //
        //*************************************************

        public static bool IsTutorialCompleted(GameLogic.Tutorial tutorial, UserProgression userProgression) 
        {
            // A tutorial whose completedFlag is None never counts as completed, even if the
            // progression has that flag.
            return tutorial != null && tutorial.completedFlag != FtueProgressionData.Flags.None && userProgression.ftueProgression.CheckFtueProgressFlag(tutorial.completedFlag);
        }

        //*************************************************
        //
        // Lifetime
        //
        //*************************************************
        
        public void Update()
        {
            for (var i = 0; i < modalStates.Count; i++)
            {
                modalStates[i].Update();
            }
        }

        /// <summary>
        /// Clears the tutorial reference as well, so the forced-move and completion getters belong
        /// before this call.
        /// </summary>
        public void Destroy()
        {
            for (var i = 0; i < modalStates.Count; i++)
            {
                modalStates[i].Destroy();
            }
            modalStates.Clear();
            tutorial = null;
        }

        //*************************************************
        //
        // Callbacks
        //
        //*************************************************
        
        public void LevelStart()
        {
            dismissed = false;
        }
        
        /// <summary>
        /// The queue is not cleared; FixedUpdate keeps pulling queued entries one per tick, and
        /// ShowModal discards each while dismissed, so they drain without showing.
        /// </summary>
        public void Dismiss()
        {
            dismissed = true;
            if (activeModal != null)
            {
                activeModal.Dismiss();
            }
            activeModal = null;
        }

        public void KeepForcedMovesWhenDismissed()
        {
            forcedMovesWhenDismissed = true;
        }

        public int GetNumQueuedTutorials()
        {
            return queue.Count;
        }

        /// <summary>
        /// Post-increment uses the current counter first: for tutorialId "intro" the ids run
        /// "intro_0", "intro_1", and so on.
        /// </summary>
        private string GetNextTutorialId()
        {
            return (tutorialId + "_" + (currentTutorialModalId++));
        }

        public List<ForcedMove> GetForcedMoves()
        {
            return tutorial.forcedMoves;
        }

        public FtueProgressionData.Flags GetCompleteFlag()
        {
            return tutorial.completedFlag;
        }

        public int GetCompletedOnTurn()
        {
            return tutorial.completedOnTurn;
        }

        /// <summary>
        /// Passed to Show as the close callback, so several queued parts play back to back.
        /// </summary>
        private void OnModalClose()
        {
            ShowNextModal();
        }

        /// <summary>
        /// The M key advances to the next modal in config order. Once delay reaches zero the
        /// waiting modal is shown; for example, a delay of 3 shows it on the third tick after
        /// ShowModal.
        /// </summary>
        public void FixedUpdate()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                StepNextModal();
            }

            if (delay > 0)
            {
                delay--;
                if (delay <= 0)
                {
                    if (activeModal != null)
                    {
                        ShowActiveModal();
                    }
                }
            }
            else
            {
                if (queue.Count > 0)
                {
                    TryShowModal();
                }
            }

        }
        
        /// <summary>
        /// Queues each BeforePlayerInput part whose turn and move count both match, then tries to
        /// show one at once.
        /// </summary>
        public void OnPlayerInputEnabled(int turn, int movesThisTurn)
        {
            for (int i = 0; i < modalStates.Count; i++)
            {
                TutorialModalState modal = modalStates[i];
                if (modal.tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.BeforePlayerInput && modal.tutorialPart.turn == turn && modal.tutorialPart.moves == movesThisTurn)
                {
                    QueueModal(modal);
                }
            }

            TryShowModal();
        }

        /// <summary>
        /// Only dequeues when no modal is open, so an open modal is never replaced; its close
        /// callback resumes the chain.
        /// </summary>
        private void TryShowModal()
        {
            if (activeModal == null || !activeModal.IsOpen())
            {
                ShowNextModal();
            }
        }
        
        private void ShowNextModal()
        {
            if (queue.Count > 0)
            {
                ShowModal( queue[0]);
                queue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Disabled parts are skipped. The insert point is the first entry with strictly higher
        /// priority, so lower values show first and ties keep arrival order: with priorities [1,3],
        /// a 3 goes to index 2 and a 2 to index 1. A modal already queued is inserted again.
        /// </summary>
        private void QueueModal(TutorialModalState modal)
        {
            if (!modal.tutorialPart.disabled)
            {
                var i = 0;
                for (; i < queue.Count; i++)
                {
                    if (queue[i].tutorialPart.priority > modal.tutorialPart.priority)
                    {
                        break;
                    }
                }
                queue.Insert(i, modal);
            }
        }
        
        /// <summary>
        /// Modals without a close button disappear as soon as the player starts a move; ones with a
        /// close button stay.
        /// </summary>
        public void OnPlayerStartMove()
        {
            if (activeModal != null && !activeModal.tutorialPart.dialog.closeButton)
            {
                activeModal.Close();
                activeModal = null;
            }
        }

        public void OnPlayerMoved(int turn, int movesThisTurn)
        {
            for (int i = 0; i < modalStates.Count; i++)
            {
                TutorialModalState modal = modalStates[i];
                if (modal.tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.AfterMoves && modal.tutorialPart.turn == turn && modal.tutorialPart.moves == movesThisTurn)
                {
                    QueueModal(modal);
                }
            }
            
            TryShowModal();
        }
        
        /// <summary>
        /// Each shown modal gets a fresh id. With a positive part delay it only calls ShowDelayed,
        /// leaving the real Show to FixedUpdate. When dismissed, the modal is lost, since the
        /// caller has already removed it from the queue.
        /// </summary>
        private void ShowModal(TutorialModalState modal)
        {
            if (!dismissed)
            {
                activeModal = modal;
                activeModal.SetTutorialId(GetNextTutorialId());
                if (modal.tutorialPart.delay > 0)
                {
                    delay = modal.tutorialPart.delay;
                    activeModal.ShowDelayed();
                }
                else
                {
                    ShowActiveModal();
                }
            }
        }

        private void ShowActiveModal()
        {
            activeModal.Show(OnModalClose);
        }
        
        /// <summary>
        /// Only the player side does anything, queuing StartOfTurn parts for this turn. Nothing is
        /// shown here; the next FixedUpdate with no delay running dequeues them.
        /// </summary>
        public void OnTurnStart(Side side, int turn)
        {
            if (side == Side.Player)
            {
                for (int i = 0; i < modalStates.Count; i++)
                {
                    TutorialModalState modal = modalStates[i];
                    if (modal.tutorialPart.turn == turn  && ((side == Side.Player && modal.tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.StartOfTurn) || (side == Side.Enemy && modal.tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.StartOfEnemyTurn)))
                    {
                        QueueModal(modal);
                    }
                }
            }

        }

        public void OnPlayerTurnForceEnd()
        {
            if (activeModal != null && !activeModal.tutorialPart.dialog.closeButton)
            {
                activeModal.Close();
                activeModal = null;
            }
        }
        
        /// <summary>
        /// Queues EndOfTurn parts for this turn and tries to show one.
        /// </summary>
        public void OnPlayerTurnEnd(int turn)
        {
            for (int i = 0; i < modalStates.Count; i++)
            {
                TutorialModalState modal = modalStates[i];
                if (modal.tutorialPart.turn == turn && modal.tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.EndOfTurn)
                {
                    QueueModal(modal);
                }
            }
            
            TryShowModal();
        }
        

        /// <summary>
        /// StartOfLevel parts are queued regardless of turn or move count.
        /// </summary>
        public void OnLevelStart()
        {
            for (int i = 0; i < modalStates.Count; i++)
            {
                TutorialModalState modal = modalStates[i];
                if (modal.tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.StartOfLevel)
                {
                    QueueModal(modal);
                }
            }
            
            TryShowModal();
        }

        public bool IsShowingModal()
        {
            if (activeModal != null && activeModal.IsOpen())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the part's pausesGame flag while open. Unlike IsShowingModal, it also clears
        /// activeModal once that modal has closed.
        /// </summary>
        public bool IsPausingGame()
        {
            if (activeModal != null)
            {
                if (activeModal.IsOpen())
                {
                    return activeModal.tutorialPart.pausesGame;
                }
                else
                {
                    activeModal = null;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Clears dismissed, then closes the current modal and queues the next one in config order.
        /// With 3 modals and index 2 active, (2+1)%3 queues index 0; if the active modal is not
        /// found, index stays 0 and modal 1 is queued. With no active modal, the first is queued.
        /// QueueModal still skips disabled parts.
        /// </summary>
        public void StepNextModal()
        {
            if (dismissed)
            {
                dismissed = false;
            }

            if (activeModal != null)
            {
                var index = 0;
                for (var i = 0; i < modalStates.Count; i++)
                {
                    if (modalStates[i] == activeModal)
                    {
                        index = i;
                        break;
                    }
                }

                activeModal.Close();
                QueueModal(modalStates[(index + 1) % modalStates.Count]);
                
            }
            else
            {
                if (modalStates.Count > 0)
                {
                    QueueModal(modalStates[0]);
                }
            }
        }
        
        /// <summary>
        /// Each forced-move entry for this exact turn and move index votes on the action, and the
        /// loop stops at the first accepting entry. The action passes if any entry accepts it or
        /// none rejects it, so turns without entries are free. Example: a Move from (1,1) to (1,2)
        /// at turn 2, move 0 accepts a Select at (1,1), then a Drop at (1,2); a Select at (0,0) is
        /// rejected.
        /// </summary>
        public bool IsValidAction(int turn, int move, GameAction action)
        {
            if (dismissed && !forcedMovesWhenDismissed)
            {
                return true;
            }

            var validAction = false;
            var invalidAction = false;
            var forcedMoves = tutorial.forcedMoves;
            for (var i = 0; !validAction && i < forcedMoves.Count; i++)
            {
                if (forcedMoves[i].turn == turn && forcedMoves[i].move == move)
                {
                    if (action.type == GameActionType.Delete) 
                    {
                        // Delete must target the entry's fromPosition.
                        var valid = forcedMoves[i].type == ForcedMove.Type.Delete && action.target == forcedMoves[i].fromPosition;
                        validAction |= valid;
                        invalidAction |= !valid;
                    }
                    if (action.type == GameActionType.Reinforce)
                    {
                        // Reinforce matches on type alone; the target is not checked.
                        var valid = forcedMoves[i].type == ForcedMove.Type.Reinforce;
                        validAction |= valid;
                        invalidAction |= !valid;
                    }
                    if (action.type == GameActionType.EndTurn)
                    {
                        var valid = forcedMoves[i].type == ForcedMove.Type.EndTurn;
                        validAction |= valid;
                        invalidAction |= !valid;
                    }
                    if (action.type == GameActionType.Select)
                    {
                        var valid = forcedMoves[i].type == ForcedMove.Type.Move && action.target == forcedMoves[i].fromPosition;
                        validAction |= valid;
                        invalidAction |= !valid;
                        if (valid)
                        {
                            activeForcedMoveFromPosition = forcedMoves[i].fromPosition;
                        }
                    }
                    if (action.type == GameActionType.Drop)
                    {
                        // A Drop is judged against Move entries; only the target cell and the cell
                        // recorded at the drag start are compared.
                        var valid = forcedMoves[i].type == ForcedMove.Type.Move && action.target == forcedMoves[i].toPosition;
                        if (valid)
                        {
                            valid = forcedMoves[i].fromPosition == activeForcedMoveFromPosition;
                        }
                        validAction |= valid;
                        invalidAction |= !valid;
                    }
                }
            }
            return validAction || !invalidAction;
        }

        /// <summary>
        /// True while a modal exists and either reports itself active or is still waiting on its
        /// delay.
        /// </summary>
        public bool IsActive()
        {
            return activeModal != null && (activeModal.IsActive() || delay > 0);
        }
        
        /// <summary>
        /// With activeModal cleared, StepNextModal queues modalStates[0], and ShowNextModal shows
        /// the queue head. Because the queue is priority-sorted, that head may be an earlier entry
        /// instead.
        /// </summary>
        public void Show()
        {
            dismissed = false;
            if (activeModal != null)
            {
                activeModal.Hide();
            }
            activeModal = null;
            StepNextModal();
            ShowNextModal();
        }
        
        /// <summary>
        /// Always targets the first modal in config order, whichever one is active.
        /// </summary>
        public void SetHighlightPosition(Vector2 position)
        {
            modalStates[0].SetHightlightPosition(position);

        }
        
        /// <summary>
        /// Unlike Dismiss, this keeps activeModal and leaves dismissed unchanged.
        /// </summary>
        public void Hide()
        {
            if (activeModal != null)
            {
                activeModal.Hide();
            }
        }
    }
}
