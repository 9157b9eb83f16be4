/*
 * Builds a test scene: a chosen unit type is placed on the player board in a fixed layout for one
 * PlaygroundSequence case, an enemy layout may be added, and an action is then replayed on the
 * units. SetConfig copies an incoming UnitPlaygroundConfig and rebuilds both boards through
 * RefreshPlayGround, which needs the Main component found in Start. Go starts the DelayedGo
 * coroutine. It waits, fires a one-off action such as ending the player turn, stunning, or
 * creating Kamikaze skills, then loops once a second applying damage, taps or selection. didGo,
 * goRoutine and config are shared across these steps, and didGo decides whether a later Go
 * rebuilds the boards first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using landetor.GameLogic.Core;
using landetor.Game;
using landetor.UserProgress;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Board.Definition;
using landetor.Sound;
using landetor.Scripts;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;

namespace landetor
{
	/// <summary>
	/// Scene component that owns the current playground config and drives setup and replay on the
	/// boards of the Main object's game.
	/// </summary>
	public class UnitPlayground : MonoBehaviour
	{
		public UnitType defaultUnit;	
		public UnitType enemyIndestructible;
		public UnitType enemySmall;
		public Location location;
				
		Main main;
		Coroutine goRoutine;
		/// <summary>
		/// Set when DelayedGo starts and cleared by RefreshPlayGround; Go uses it to tell a first
		/// run from a rerun, and DelayedGo's loop runs while it stays true.
		/// </summary>
		bool didGo;		
		/// <summary>
		/// Default config until SetConfig replaces it, so Update has a playback speed of 1 from the
		/// first frame.
		/// </summary>
		UnitPlaygroundConfig config = new UnitPlaygroundConfig();		

		void Awake()
		{
			// Done in Awake so the location is set before the Start methods of objects loaded with
			// this one.
			ApplicationModel.location = location;			
		}

		void Start()
		{
			// If no object named "Main" exists, main stays null and RefreshPlayGround skips all
			// board setup.
			GameObject go = GameObject.Find("Main");
			if (go)
			{
				main = go.GetComponent<Main>();
			}
		}

		public void SetConfig(UnitPlaygroundConfig config)
		{			
			// Goes through the overloaded operator, which compares only some fields, so a config
			// that differs only in playbackSpeed, disableEffects or pauseAfterGo is neither stored
			// nor rebuilt.
			if (this.config != config)
			{
				// Stores a fresh object, so later edits the caller makes to its own config reach
				// the playground only through another SetConfig call.
				this.config = new UnitPlaygroundConfig(config.unitType, config.unitRank, config.wallInFront, config.largeUnit, config.pauseAfterGo, config.disableEffects, config.sequence, config.enemySetup, config.disableUI, config.playbackSpeed, config.enemyUnit);
				ApplicationModel.disableEffects = config.disableEffects;
				RefreshPlayGround();
			}
		}	

		void RefreshPlayGround()
		{
			didGo = false;
			if (main)
			{
				// The turn state is reset to waiting for input before units are spawned, then the
				// player board is built before the enemy board, and the HUD is shown or hidden
				// last.
				main.GetGame().ResetTurnState(GameState.State.WaitForInput);
				SetupPlayer();
				SetupEnemies();      
				Globals.Get().menuSystems.GameHud.gameObject.SetActive(!config.disableUI);
			}
		}

		void Update()
		{
			// Reapplied every frame, so any other time-scale change lasts until the next Update.
			Time.timeScale = config.playbackSpeed;
		}


		void SetupPlayer()
		{
			Board board = main.GetGame().playerBoard;
			board.SetBaselineTakesDamage(false);
			board.RemoveAll(true);
			// The rank is shifted down by one before lookup and the result up by one; with the
			// default unitRank of 1, rank 0 is looked up.
			int level = UnitState.GetLevelFromRank(config.unitType, config.unitRank - 1) + 1;

			// Units walling up front
			if (config.wallInFront)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				// Fills row 0 across every column with wall-form copies of the unit at strength 3,
				// in front of whatever the sequence spawns from row 1 up.
				for (int col = 0; col < board.unitGrid.size.x; col++)
				{
					board.SpawnUnit(new Vector2i(col, 0), config.unitType, level, null, false, false, 0f, UnitForm.Wall, stats);
				}
			}


			// IdleToAttack and Stun share one unit at (3, 1); DelayedGo later ends the turn for
			// IdleToAttack or stuns every unit for Stun.
			if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.IdleToAttack || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Stun)
			{
				// Small idle unit at (3, 1)
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Freestyle) // Manual config in editor
			{
				main.GetGame().Spawn(board);
				main.GetGame().Spawn(main.GetGame().enemyBoard);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.MatchToAttack || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Match)
			{                      
				// Small unit that will be swapped down in match
				if (config.largeUnit)
				{
					// Large variant puts four single units in a 2x2 block over columns 3–4 and
					// rows 1–2 instead of a column of three.
					board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(3, 2), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(4, 1), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(4, 2), config.unitType, level, null, false, false, 0f, UnitForm.Base);
				}
				else
				{
					board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(3, 2), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(3, 3), config.unitType, level, null, false, false, 0f, UnitForm.Base);
				}
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Fuse)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				// The unit at (3, 1) is followed by two more: in column 3 (rows 2 and 3) for the
				// small form, or across row 3 in columns 3 and 4 for the large form.
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);

				if (config.largeUnit)
				{
					board.SpawnUnit(new Vector2i(3, 3), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(4, 3), config.unitType, level, null, false, false, 0f, UnitForm.Base);
				}
				else
				{
					board.SpawnUnit(new Vector2i(3, 2), config.unitType, level, null, false, false, 0f, UnitForm.Base);
					board.SpawnUnit(new Vector2i(3, 3), config.unitType, level, null, false, false, 0f, UnitForm.Base);
				}
			} 
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.MatchWall)
			{
				board.SpawnUnit(new Vector2i(2, 1), config.unitType, level);
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level);
				board.SpawnUnit(new Vector2i(4, 1), config.unitType, level);
			} 
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Grow)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				// Grow gives the unit an attack delay of 3 and growth of 1; DelayedGo then ends
				// the player turn to advance it.
				stats.attackDelay = 3;
				stats.growth = 1;
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.InjuryDie)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				// Units at columns 0 and 6 flank the strength-3 unit; DelayedGo's loop damages
				// every living unit by 1 each second.
				board.SpawnUnit(new Vector2i(0, 1), config.unitType, level);
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
				board.SpawnUnit(new Vector2i(6, 1), config.unitType, level);
			} else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Link)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 1;
				// Two units with the same stats are spawned three columns apart for the Link
				// sequence.
				stats.linkedBonus = 2;
				stats.attackDelay = 1;

				board.SpawnUnit(new Vector2i(1, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
				board.SpawnUnit(new Vector2i(4, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Reinforce || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Kamikaze)
			{
				// Units which at board refill should be replaced so each column is full with a minimum of two tiles spawned
				bool disableUnit = config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Kamikaze;

				board.SpawnUnit(new Vector2i(0, 1), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 5); // Single unit and all three will be reinforced -  spawn delay is higher to allow it to be shown for a bit
				// Row 2 units get a delay of 6 rather than 5 in Reinforce; in Kamikaze all delays
				// are 0 and the fifth argument is false.
				board.SpawnUnit(new Vector2i(0, 2), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 6);
				board.SpawnUnit(new Vector2i(1, 1), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 5);

				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 5);
				board.SpawnUnit(new Vector2i(3, 2), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 6);

				board.SpawnUnit(new Vector2i(5, 1), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 5);
				board.SpawnUnit(new Vector2i(5, 2), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 6);

				// Reinforcement on right side
				board.SpawnUnit(new Vector2i(6, 1), config.unitType, level, null, !disableUnit, false, disableUnit ? 0 : 5);
			} else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Tap)
			{			
				// Tap places one unit whose form follows largeUnit and one base unit; the loop
				// calls OnTapped on each every second.
				board.SpawnUnit(new Vector2i(1, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base);
				board.SpawnUnit(new Vector2i(4, 1), config.unitType, level);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.SelectDeselect)
			{
				board.SpawnUnit(new Vector2i(4, 1), config.unitType, level);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Block)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				// blockChance is set to 1 for this unit, and the loop then damages it every
				// second.
				stats.blockChance = 1f;
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, false, false, 0, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.ColorBomb)
			{
				board.SpawnUnit(new Vector2i(0, 1), config.unitType, level);
				// The unit at (0, 2) is the matchFiveUnit from the universe's unlocks instead of
				// the configured type.
				board.SpawnUnit(new Vector2i(0, 2), Globals.Get().universe.unlocks.matchFiveUnit, level);
				board.SpawnUnit(new Vector2i(1, 1), config.unitType, level);

				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level);
				board.SpawnUnit(new Vector2i(3, 2), config.unitType, level);

				board.SpawnUnit(new Vector2i(5, 1), config.unitType, level);
				board.SpawnUnit(new Vector2i(5, 2), config.unitType, level);
				board.SpawnUnit(new Vector2i(6, 1), config.unitType, level);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Match5)
			{
				// Six units in a row across columns 0–5, all with the fifth argument true and no
				// delay.
				board.SpawnUnit(new Vector2i(0, 1), config.unitType, level, null, true, false, 0);
				board.SpawnUnit(new Vector2i(1, 1), config.unitType, level, null, true, false, 0);
				board.SpawnUnit(new Vector2i(2, 1), config.unitType, level, null, true, false, 0);
				board.SpawnUnit(new Vector2i(3, 1), config.unitType, level, null, true, false, 0);
				board.SpawnUnit(new Vector2i(4, 1), config.unitType, level, null, true, false, 0);
				board.SpawnUnit(new Vector2i(5, 1), config.unitType, level, null, true, false, 0);
			}
		}

		void SetupEnemies()
		{
			Board board = main.GetGame().enemyBoard;
			// The enemy board is cleared on every refresh, after the player board is set up.
			board.RemoveAll(true);

			// A configured enemyUnit takes precedence over enemySetup and is spawned at level 0
			// with strength 3, spell power 3 and no attack delay.
			if (config.enemyUnit != null)
			{
				UnitStats stats = new UnitStats();
				stats.strength = 3;
				stats.spellPower = 3;
				stats.attackDelay = 0;
				board.SpawnUnit(new Vector2i(3, 1), config.enemyUnit, 0, null, false, false, 0f, config.largeUnit ? UnitForm.Large2x2 : UnitForm.Base, stats);
			}
			else if (config.enemySetup == UnitPlaygroundConfig.PlaygroundEnemySetup.MultipleSmall)
			{
				int count = 6;
				UnitStats stats = new UnitStats();
				stats.strength = 1;
				// As on the player side, row 0 is filled with wall-form units first.
				for (int col = 0; col < board.unitGrid.size.x; col++)
				{
					board.SpawnUnit(new Vector2i(col, 0), enemySmall, 0, null, false, false, 0f, UnitForm.Wall, stats);
				}

				// Keeps drawing positions until six empty cells are filled, so the area drawn from
				// must hold at least six free cells.
				while (count > 0)
				{
					// Random.Range with ints excludes its upper bound, so columns run 1..size.x-2
					// and rows 0..size.y-2; row 0 is already full, so only rows 1 and up can
					// accept a unit.
					Vector2i pos = new Vector2i(UnityEngine.Random.Range(1, board.unitGrid.size.x - 1), UnityEngine.Random.Range(0, board.unitGrid.size.y - 1));
					if (board.GetUnit(pos) == null)
					{
						board.SpawnUnit(pos, enemySmall, 0, null, false, false, 0f, UnitForm.Wall, stats);
						count--;
					}
				}
			}
			else if (config.enemySetup == UnitPlaygroundConfig.PlaygroundEnemySetup.Indestructible)
			{
				int x = 0;
				// Spawns 2x2 indestructible units every two columns while x + 2 stays below the
				// width; for a grid 7 columns wide that is x = 0, 2 and 4.
				while (x + 2 < board.unitGrid.size.x)
				{
					Vector2i pos = new Vector2i(x, 0);
					board.SpawnUnit(pos, enemyIndestructible, 0, null, false, false, 0f, UnitForm.Large2x2);
					x += 2;
				}
			}
		}

		public void Go()
		{
			// Any running DelayedGo is stopped first so two replay loops never act on the boards
			// together.
			if (goRoutine != null)
			{
				StopCoroutine(goRoutine);
			}
			// On a rerun the time scale returns to 1 and the boards are rebuilt; the delay from
			// GetGoDelay gives the fresh units time before the action.
			if (didGo)
			{
				Time.timeScale = 1f;
				RefreshPlayGround();
				goRoutine = StartCoroutine(DelayedGo(GetGoDelay()));
			}
			else
			{				
				// The first run acts at once on the board SetConfig already built.
				goRoutine = StartCoroutine(DelayedGo(0));
			}
		}

		public void GoSlow()
		{
			Time.timeScale = 0.5f;
			Go();
		}

		/// <summary>
		/// Wait before a rerun's action: 1 second by default, 0.1 for MatchToAttack and
		/// EnemyAttack, 1.5 for Stun.
		/// </summary>
		float GetGoDelay()
		{
			float delay = 1f;
			if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.MatchToAttack || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.EnemyAttack)
			{
				delay = 0.1f;
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Stun)
			{
				delay = 1.5f;
			}

			return delay;
		}

		IEnumerator DelayedGo(float time)
		{
			// Set before the wait, so a Go that arrives during the wait counts as a rerun.
			didGo = true;

			// No reliable way to wait for idle, simple sleep of seconds instead			
			yield return new WaitForSeconds(time);
			Board playerBoard = main.GetGame().playerBoard;

			// Modify units, like using cheat/skill
			if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.IdleToAttack || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.MatchToAttack ||
				config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Grow || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.EnemyAttack)
			{
				// These four sequences are replayed by ending the player's turn.
				main.GetGame().EndTurn(Side.Player);
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Stun)
			{
				List<Unit> units = playerBoard.unitGrid.GetAllUnitsSnapshot();
				for (int i = 0; i < units.Count; ++i)
				{
					// Each player unit is stunned once with a value of 1.
					units[i].Stun(1, false);
				}
			}
			else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Kamikaze)
			{
				List<Unit> units = playerBoard.unitGrid.GetAllUnitsSnapshot();
				for (int i = 0; i < units.Count; ++i)
				{
					SkillData skillData = units[i].unitSkills.GetSkill(AttackTrigger.Kamikaze);
					if (skillData != null)
					{
						// Strength is passed as at least 1, so a unit with strength 0 still fires
						// its Kamikaze skill with 1.
						SkillProperties props = new SkillProperties(units[i], Mathf.Max(units[i].GetStrength(), 1), 1, 0f, 0f);
						main.GetGame().skillHelper.CreateSkill(skillData, props);
					}
				}
			}

			bool toggle = false;
			// Repeats once a second until the coroutine is stopped by Go or didGo is cleared by a
			// refresh.
			while (didGo)
			{
				// The unit list is taken again on each pass, so units that die or spawn between
				// passes are picked up.
				List<Unit> units = playerBoard.unitGrid.GetAllUnitsSnapshot();
				for (int i = 0; i < units.Count; ++i)
				{
					if (!units[i].IsDying() && !units[i].IsDying())
					{
						if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.InjuryDie || config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Block)
						{
							// Deals 1 damage from the player board's hero unit at the unit's own
							// position.
							DamageProperties props = new DamageProperties(1, 0, new DamageSource(playerBoard.heroUnit), units[i].GetPosition());
							units[i].Damage(props);
						}
						else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.Tap)
						{
							units[i].listener.OnTapped();
						}
						else if (config.sequence == UnitPlaygroundConfig.PlaygroundSequence.SelectDeselect)
						{
							// The toggle carries over between units and passes, so with a single
							// unit it is selected and deselected on alternate seconds.
							toggle = !toggle;
							if (toggle)
							{
								playerBoard.Select(units[i]);
							}
							else
							{
								playerBoard.Deselect();
							}
							units[i].listener.OnTapped();
						}
					}
				}

				// WaitForSeconds uses scaled time, so playbackSpeed changes how often this loop
				// runs.
				yield return new WaitForSeconds(1);
			}
		}
	}

	/// <summary>
	/// Settings for one playground run; equality covers only the fields that change the board
	/// layout or the HUD.
	/// </summary>
	public class UnitPlaygroundConfig
	{
		public enum PlaygroundSequence
		{
			Freestyle,
			IdleToAttack,
			MatchToAttack,
			Fuse,
			Match,
			MatchWall,
			Grow,
			InjuryDie,
			Stun,
			Reinforce,
			Link,
			Kamikaze,
			Tap,
			SelectDeselect,
			Block,
			EnemyAttack,
			ColorBomb,
			Match5,
		}

		public enum PlaygroundEnemySetup
		{
			MultipleSmall,
			Indestructible,
			None
		}

		public UnitType unitType;
		public UnitType enemyUnit;
		/// <summary>
		/// Default rank 1, which SetupPlayer turns into rank 0 for the level lookup.
		/// </summary>
		public int unitRank = 1;
		public bool wallInFront;
		public bool largeUnit;
		public bool pauseAfterGo;
		public bool disableEffects;
		public bool goSlowMo;
		/// <summary>
		/// The HUD is hidden by default.
		/// </summary>
		public bool disableUI = true;
		public PlaygroundSequence sequence;
		public PlaygroundEnemySetup enemySetup;
		public float playbackSpeed = 1.0f;

		public UnitPlaygroundConfig()
		{
		}

		public UnitPlaygroundConfig(UnitType unitType, int unitRank, bool wallInFront, bool largeUnit, bool pauseAfterGo, bool disableEffects, PlaygroundSequence sequence, PlaygroundEnemySetup enemySetup, bool disableUI, float playbackSpeed, UnitType enemyUnit)
		{
			this.unitType = unitType;
			this.unitRank = unitRank;
			this.wallInFront = wallInFront;
			this.largeUnit = largeUnit;
			this.pauseAfterGo = pauseAfterGo;
			this.disableEffects = disableEffects;
			this.sequence = sequence;
			this.enemySetup = enemySetup;
			this.disableUI = disableUI;
			this.playbackSpeed = playbackSpeed;
			this.enemyUnit = enemyUnit;
		}


		/// <summary>
		/// After the null and exact-type checks, this defers to the == operator, so Equals and ==
		/// agree.
		/// </summary>
		public override bool Equals(object a)
		{
			if (a == null || GetType() != a.GetType())
			{
				return false;
			}

			var other = (UnitPlaygroundConfig)a;
			return this == other;
		}

		public override int GetHashCode()
		{
			// A constant hash keeps configs that compare equal hashing alike.
			return 0;
		}

		public static bool operator !=(UnitPlaygroundConfig lhs, UnitPlaygroundConfig rhs)
		{
			return !(lhs == rhs);
		}

		public static bool operator ==(UnitPlaygroundConfig lhs, UnitPlaygroundConfig rhs)
		{
			// Compares unit type, rank, wall, size, sequence, enemy setup, UI and enemy unit;
			// pauseAfterGo, disableEffects, goSlowMo and playbackSpeed are left out.
			return lhs.unitType == rhs.unitType && lhs.unitRank == rhs.unitRank && lhs.wallInFront == rhs.wallInFront
						&& lhs.largeUnit == rhs.largeUnit && lhs.sequence == rhs.sequence && lhs.enemySetup == rhs.enemySetup && lhs.disableUI == rhs.disableUI &&
						lhs.enemyUnit == rhs.enemyUnit;
		}
	}
}
