/*
 * Runs the turn flow as a frame-driven state machine with two transition tables, one for the
 * player side and one for the AI side. NextState picks the table from turnSide, or always uses the
 * player table when enemyIsPlayer is set. A transition into StartTurn flips the side. Set parks
 * the machine in Delay with a pending state whenever a delay is given or the game is paused.
 * FixedUpdate must be called every fixed frame; it counts frames and releases the pending state
 * once the delay has passed and the game is unpaused. Enemy turns are padded up to a minimum frame
 * count.
 */
using System.Collections.Generic;
using System;
using landetor.Game;
using TeltaRex.Core.Logging;

namespace landetor.GameLogic
{
	public class GameState
	{
		public State state;
		public int turn;
		public int frame;
		/// <summary>
		/// Counts fixed updates while the enemy side is active and is reset on every transition
		/// into EndSubTurn2.
		/// </summary>
		public int enemyTurnFrames;
		private int delayFrame;
		private State nextState;
		public Side turnSide;

		private readonly StateTransitions playerTransitions;
		private readonly StateTransitions aiTransitions;
		private bool enemyIsPlayer;
		private bool introReplay;
		private readonly TweakValues tweakValues;
		private bool isPaused;

		public GameState(bool enemyIsPlayer, bool introReplay, TweakValues tweakValues)
		{
			this.enemyIsPlayer = enemyIsPlayer;
			this.introReplay = introReplay;
			this.tweakValues = tweakValues;
			playerTransitions = new StateTransitions();
			// Only the player table has an entry for StartLevel. The player grows and spawns
			// before waiting for input.
			playerTransitions.AddTransition(State.StartLevel, State.StartTurn);
			playerTransitions.AddTransition(State.StartTurn, State.StartTurn2);
			playerTransitions.AddTransition(State.StartTurn2, State.GrowPhase);
			playerTransitions.AddTransition(State.GrowPhase, State.Spawn);
			playerTransitions.AddTransition(State.Spawn, State.WaitForInput);
			playerTransitions.AddTransition(State.WaitForInput, State.Attack);
			playerTransitions.AddTransition(State.Attack, State.EndSubTurn);
			playerTransitions.AddTransition(State.EndSubTurn, State.EndSubTurn2);
			playerTransitions.AddTransition(State.EndSubTurn2, State.StartTurn);

			// The AI attacks before growing and spawning, and it passes through EndTurn before the
			// next StartTurn.
			aiTransitions = new StateTransitions();
			aiTransitions.AddTransition(State.StartTurn, State.StartTurn2);
			aiTransitions.AddTransition(State.StartTurn2, State.WaitForInput);
			aiTransitions.AddTransition(State.WaitForInput, State.Attack);
			aiTransitions.AddTransition(State.Attack, State.GrowPhase);
			aiTransitions.AddTransition(State.GrowPhase, State.Spawn);
			aiTransitions.AddTransition(State.Spawn, State.EndSubTurn);
			aiTransitions.AddTransition(State.EndSubTurn, State.EndSubTurn2);
			aiTransitions.AddTransition(State.EndSubTurn2, State.EndTurn);
			aiTransitions.AddTransition(State.EndTurn, State.StartTurn);

			state = State.StartLevel;
			turnSide = Side.Player;
		}

		public void SetPaused(bool paused)
		{
			isPaused = paused;
		}

		public void NextState(int delay = 0)
		{
			StateTransitions transitions = (turnSide == Side.Player || enemyIsPlayer) ?  playerTransitions : aiTransitions;
			var stateForNextState = transitions.GetNextState(state);
			// Leaving StartLevel never flips the side, so the first StartTurn stays with the
			// player.
			if (state != State.StartLevel)
			{
				// Example: player EndSubTurn2 to StartTurn raises turn and hands over to Enemy,
				// while AI EndTurn to StartTurn hands back to Player without counting. So turn
				// counts full player-plus-enemy rounds.
				if (stateForNextState == State.StartTurn)
				{
					if (turnSide == Side.Player)
					{
						turn++;
					}
					turnSide = turnSide == Side.Player ? Side.Enemy : Side.Player;
				}
				else if (stateForNextState == State.EndSubTurn2)
				{
					if (turnSide == Side.Enemy)
					{
						var minEnemyFrames = introReplay ? tweakValues.minFramesInEnemyTurnForIntroSequence : tweakValues.minFramesInEnemyTurn;
						// With a minimum of 60 frames and 45 already spent, the delay becomes at
						// least 15. If the enemy already used more than the minimum, the
						// difference is negative and the passed delay stands.
						delay = Math.Max(delay, minEnemyFrames - this.enemyTurnFrames);
					}
					enemyTurnFrames = 0;
				}
			}
			Set(stateForNextState, delay);
		}

		/// <summary>
		/// Assigns the fields directly instead of calling Set, so turn, frame and any pending delay
		/// are left as they were.
		/// </summary>
		public void Restart()
		{
			state = State.StartLevel;
			turnSide = Side.Player;
		}

		public void EndGame()
		{
			Set(State.GameEnded);
		}

		public void Victory()
		{
			Set(State.VictorySequence);
		}

		public void Defeat()
		{
			Set(State.DefeatSequence);
		}

		public void SetEditor()
		{
			Set(State.Editor);
		}

		private void Set(State state, int delay = 0)
		{
			// A pause routes even a zero-delay transition through Delay, so the new state only
			// takes effect after unpausing.
			if (delay > 0 || isPaused)
			{
				this.state = State.Delay;
				this.nextState = state;
				this.delayFrame = delay;
			}
			else
			{
				this.state = state;
			}
			// frame restarts on every Set, including the release from Delay, so it counts frames
			// spent in the current state.
			frame = 0;
		}

		public void FixedUpdate()
		{
			if (turnSide == Side.Enemy)
			{
				enemyTurnFrames++;
			}
			// Trace: after Set with delay 3, frame goes 0, 1, 2, 3 across the updates. The fourth
			// FixedUpdate sees 3 >= 3 and enters the pending state; that new state then ends the
			// call at frame 1.
			if (state == State.Delay && frame >= delayFrame && !isPaused)
			{
				Set(nextState);
			}
			frame ++;
		}

		/// <summary>
		/// Unlike Restart, this also zeroes turn and enters StartLevel through Set, so the delay
		/// applies.
		/// </summary>
		public void Start(int delay)
		{	
			turnSide = Side.Player;
			turn = 0;
			Set(State.StartLevel, delay);
		}

		public void Delay(int delay)
		{
			// Re-enters the current state (or the pending one, if already delayed) after the delay.
			Set(state == State.Delay ? nextState : state, delay);
		}

		/// <summary>
		/// Jumps straight back to the player's StartTurn without touching the turn counter.
		/// </summary>
		public void Revive()
		{
			turnSide = Side.Player;
			Set(State.StartTurn);
		}

		#region Types
		private struct StateTransition
		{
			public State from;
			public State to;
		}

		private class StateTransitions
		{
			private readonly List<StateTransition> transitions = new List<StateTransition>();
			public StateTransitions ()
			{}

			public void AddTransition(State from, State to)
			{	
				StateTransition stateTransition;
				stateTransition.from = from;
				stateTransition.to = to;
				transitions.Add(stateTransition);
			}

			/// <summary>
			/// Linear search in which the first entry added for a state wins. States with no entry,
			/// such as Delay or VictorySequence, and StartLevel in the AI table, log an error and
			/// yield StartTurn.
			/// </summary>
			public State GetNextState(State from)
			{
				for (int i = 0; i < transitions.Count; i++)
				{
					if (transitions[i].from == from)
					{
						return transitions[i].to;
					}
				}
				SPLogger.LogError("tried to find state transition without destination state");
				return State.StartTurn;
			}

		}

		public enum State
		{
			Editor,
			StartLevel,
			StartTurn,
			StartTurn2,
			GrowPhase,
			Spawn,
			WaitForInput,
			Attack,
			EndSubTurn,
			EndSubTurn2,
			EndTurn,
			VictorySequence,
			DefeatSequence,
			GameEnded,
			Exit,
			Delay,
			None
		}
		#endregion
	}
}
