using System;
using System.Collections.Generic;
using landetor.Client.Data;
using landetor.Game;
using landetor.Game.Baseline;
using landetor.Game.Events;
using landetor.Game.Skills.Buffs;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior;
using landetor.UserProgress;
using TeltaRex.Core;
using UnityEngine;

namespace landetor.GameLogic.Board
{
	/// <summary>
	/// One side of a battle: the grid of units with its spawners, the baseline behind it with the
	/// side's hp, the side's mana and hero, and what the player holds. Units are placed, moved,
	/// removed and settled here; the turn steps are passed on to every unit on the grid. All
	/// randomness comes from the round's game random, so the same seed and moves give the same
	/// battle.
	/// </summary>
	public class Board
	{
		public readonly Side side;
		public readonly UnitGrid unitGrid;
		public readonly SkillHelper skillHelper;
		public readonly BoardSelection selection = new BoardSelection();
		public readonly DataDictionaries customData = new DataDictionaries();

		/// <summary>
		/// The side's hp; the baseline loses it when hit, and the side loses at 0.
		/// </summary>
		public int hp;

		/// <summary>
		/// Population cost of the units on the grid; units add theirs when they spawn or change
		/// form and give it back when removed.
		/// </summary>
		public int population;

		/// <summary>
		/// Stands for the hero behind the baseline when the side casts a spell. It has no slot,
		/// so its position is the middle column just behind the grid.
		/// </summary>
		public Unit.Unit heroUnit;

		private readonly GameLogicConfig gameLogicConfig;
		private readonly Universe universe;
		private readonly GameRoundValues gameRoundValues;
		private readonly GameEvents gameEvents;
		private readonly IGameRandomProvider gameRandomProvider;

		private UnitPool unitPool;
		private Baseline.Baseline baseline;
		private int mana;
		private int latestActionColumn = -1;

		public Board(GameStats gameStats, GameLogicConfig gameLogicConfig, Universe universe, GameRoundValues gameRoundValues, Side side, GameEvents gameEvents, IGameRandomProvider gameRandomProvider, SkillHelper skillHelper, TweakValues tweakValues)
		{
			this.gameLogicConfig = gameLogicConfig;
			this.universe = universe;
			this.gameRoundValues = gameRoundValues;
			this.side = side;
			this.gameEvents = gameEvents;
			this.gameRandomProvider = gameRandomProvider;
			this.skillHelper = skillHelper;

			Level level = gameRoundValues.level;
			unitGrid = new UnitGrid(side == Side.Player ? level.gridDefinition : level.enemyGridDefinition);
			hp = side == Side.Player ? gameRoundValues.GetPlayerMaxHp() : gameRoundValues.enemyHp;
		}

		/// <summary>
		/// Second step of setting up, once both boards exist: the unit pool, the baseline (the
		/// level's, else the universe default for the side) and the hero.
		/// </summary>
		public void Init(Board otherBoard, BehaviorFactory behaviorFactory, TweakValues tweakValues)
		{
			unitPool = new UnitPool(this, otherBoard, behaviorFactory, gameEvents, tweakValues);

			Level level = gameRoundValues.level;
			BaselineDefinition baselineDefinition = side == Side.Player
				? (level.playerBaseline != null ? level.playerBaseline : universe.defaultPlayerBaseline)
				: (level.enemyBaseline != null ? level.enemyBaseline : universe.defaultEnemyBaseline);
			if (baselineDefinition != null)
			{
				baseline = baselineDefinition.CreateBaseline(this, otherBoard);
			}
			else
			{
				baseline = new Baseline.DefaultBaseline(this);
				baseline.takesDamage = true;
			}

			heroUnit = new Unit.Unit(this, otherBoard, behaviorFactory, gameEvents, tweakValues);
			heroUnit.SetType(CreateHeroType(gameRoundValues.heroStats), 0, null);
		}

		/// <summary>
		/// The hero is not a unit of the universe; it gets a plain type whose strength and spell
		/// power are the hero's spell power.
		/// </summary>
		private static UnitType CreateHeroType(Menu.HeroStats heroStats)
		{
			UnitType heroType = ScriptableObject.CreateInstance<UnitType>();
			heroType.name = "Hero";
			heroType.data = new UnitTypeData();
			heroType.data.id = "hero";
			heroType.data.startingForm = UnitForm.Base;
			heroType.data.baseStats = new BaseStats();
			heroType.data.baseStats.vanilla = new UnitStats();
			heroType.data.baseStats.vanilla.strength = heroStats.spellPower;
			heroType.data.baseStats.vanilla.spellPower = heroStats.spellPower;
			return heroType;
		}

		public IntBasedMersenneTwister GetGameRandom()
		{
			return gameRandomProvider.GetGameRandom();
		}

		public Difficulty GetDifficulty()
		{
			return gameRoundValues.difficulty;
		}

		/// <summary>
		/// How far the baseline is drawn behind the last row, as the level sets it for the side.
		/// </summary>
		public float boardOffset
		{
			get
			{
				return side == Side.Player ? gameRoundValues.level.playeryBaselineOffset : gameRoundValues.level.enemyBaselineOffset;
			}
		}

		public void FixedUpdate()
		{
			unitPool.FixedUpdate();
			baseline.FixedUpdate();
		}

		public void Destroy()
		{
			Deselect();
			unitGrid.Destroy();
		}

		#region Units on the grid

		/// <summary>
		/// Null for an empty cell and for a cell outside the grid (rows above the visible ones
		/// included up to the extra rows).
		/// </summary>
		public Unit.Unit GetUnit(int x, int y)
		{
			if (x < 0 || y < 0 || x >= unitGrid.size.x || y >= unitGrid.size.y + unitGrid.extraRows)
			{
				return null;
			}
			return unitGrid[x, y].unit;
		}

		public Unit.Unit GetUnit(Vector2i position)
		{
			return GetUnit(position.x, position.y);
		}

		/// <summary>
		/// The live unit with this id, or null once it went back to the pool.
		/// </summary>
		public Unit.Unit GetUnit(int unitId)
		{
			return unitPool.GetActiveUnit(unitId);
		}

		/// <summary>
		/// The unit furthest back in a column, the only one the player can pick up there.
		/// </summary>
		public Unit.Unit GetLastUnitInColumn(int x)
		{
			for (int y = unitGrid.size.y + unitGrid.extraRows - 1; y >= 0; y--)
			{
				Unit.Unit unit = GetUnit(x, y);
				if (unit)
				{
					return unit;
				}
			}
			return null;
		}

		/// <summary>
		/// The unit at the front of a column, the first one an attack down the column meets.
		/// </summary>
		public Unit.Unit GetFirstUnitInColumn(int x)
		{
			for (int y = 0; y < unitGrid.size.y + unitGrid.extraRows; y++)
			{
				Unit.Unit unit = GetUnit(x, y);
				if (unit)
				{
					return unit;
				}
			}
			return null;
		}

		/// <summary>
		/// Where a unit of the given unit's size (1x1 without a unit) would go in a column. By
		/// default this is where a unit dropped in from the back lands: the lowest free cell
		/// before the first unit met from the back, passing over void cells. With searchFromFront
		/// it is the first free cell from row 0. The unit's own cells count as free. slot has row
		/// -1 when nothing fits.
		/// </summary>
		public bool GetFirstEmptySlotInColumnThatCanFitUnit(int x, Unit.Unit unit, bool searchFromFront, out Vector2i slot)
		{
			Vector2i size = unit ? unit.size : Vector2i.One;
			slot = new Vector2i(x, -1);
			if (x < 0 || x + size.x > unitGrid.size.x)
			{
				return false;
			}

			if (searchFromFront)
			{
				for (int y = 0; y + size.y <= unitGrid.size.y; y++)
				{
					if (IsFree(x, y, size, unit))
					{
						slot = new Vector2i(x, y);
						return true;
					}
				}
				return false;
			}

			bool found = false;
			for (int y = unitGrid.size.y - size.y; y >= 0; y--)
			{
				if (IsFree(x, y, size, unit))
				{
					slot = new Vector2i(x, y);
					found = true;
				}
				else if (HasOtherUnit(x, y, size, unit))
				{
					break;
				}
			}
			return found;
		}

		private bool IsFree(int x, int y, Vector2i size, Unit.Unit ignore)
		{
			for (int dx = 0; dx < size.x; dx++)
			{
				for (int dy = 0; dy < size.y; dy++)
				{
					UnitGridSlot gridSlot = unitGrid[x + dx, y + dy];
					if (gridSlot.IsVoid() || (gridSlot.unit != null && gridSlot.unit != ignore))
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool HasOtherUnit(int x, int y, Vector2i size, Unit.Unit ignore)
		{
			for (int dx = 0; dx < size.x; dx++)
			{
				for (int dy = 0; dy < size.y; dy++)
				{
					Unit.Unit other = unitGrid[x + dx, y + dy].unit;
					if (other != null && other != ignore)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The level a unit gets when the caller gives none: enemy units (outside pvp) get the
		/// level's enemy level for the round, others level 0 or the editor player level.
		/// </summary>
		public int GetSpawnLevel(UnitType type)
		{
			if (side == Side.Enemy && !gameRoundValues.level.data.pvp)
			{
				return gameRoundValues.level.GetEnemyLevel(type, gameRoundValues.GetEnemyLevel());
			}
			return Globals.Get().settings.UseEditorLevel() ? gameRoundValues.level.data.editorPlayerLevel : 0;
		}

		public Unit.Unit SpawnUnit(Vector2i position, UnitType type, UnitForm form = UnitForm.Invalid, UnitStats overrideStats = null)
		{
			return SpawnUnit(position, type, GetSpawnLevel(type), null, false, false, 0f, form, overrideStats);
		}

		/// <summary>
		/// Places a new unit with its anchor at position. The views hear of it before it gets its
		/// type, so they can build it. It starts spawnDelay rows behind its cell and walks in;
		/// a unit fromBehind starts behind the back of the board and plays its reinforce
		/// animation; an instant unit starts on its cell and is settled at once. matchIntoWall
		/// plays the matched-into animation, for a unit that replaces a matched row.
		/// </summary>
		public Unit.Unit SpawnUnit(
			Vector2i position,
			UnitType type,
			int level,
			UnitConfig unitConfig = null,
			bool fromBehind = false,
			bool instant = false,
			float spawnDelay = 0f,
			UnitForm form = UnitForm.Invalid,
			UnitStats overrideStats = null,
			WaveItemInstanceData instanceData = null,
			bool matchIntoWall = false)
		{
			Unit.Unit unit = unitPool.GetUnit();
			gameEvents.UnitSpawned(unit);

			unit.SetType(type, level, unitConfig, form, overrideStats, instanceData);
			unitGrid.SetUnit(position, unit);
			population += unit.GetPopulationCost();

			if (!instant)
			{
				unit.offset.y = spawnDelay + (fromBehind ? unitGrid.size.y - position.y : 0);
			}

			// Behaviors are made once the unit is on the grid, since they may read its position or
			// spawn units next to it.
			unit.Init();

			if (fromBehind)
			{
				unit.listener.OnReinforce();
			}
			if (matchIntoWall)
			{
				unit.listener.OnMatchInto(UnitForm.Wall);
			}
			if (instant)
			{
				unit.UpdateStable();
			}

			return unit;
		}

		/// <summary>
		/// Takes a unit off the grid and tears it down (annihilate skips its fade-out), giving
		/// back its population cost. A null unit is ignored.
		/// </summary>
		public void RemoveUnit(Unit.Unit unit, bool annihilate = false)
		{
			if (!unit)
			{
				return;
			}

			if (unit.slot)
			{
				unitGrid.RemoveUnit(unit);
				population -= unit.GetPopulationCost();
			}
			if (selection.selectedUnit == unit)
			{
				Deselect();
			}
			unit.Destroy(annihilate);
		}

		/// <summary>
		/// The player's delete: the unit starts its delete animation from its cell (the view takes
		/// its start position there), then leaves the grid; it destroys itself once the animation
		/// is over.
		/// </summary>
		public void UserRemoveUnit(Unit.Unit unit)
		{
			latestActionColumn = unit.GetPosition().x;
			unit.Delete();
			unitGrid.RemoveUnit(unit);
			population -= unit.GetPopulationCost();
			if (selection.selectedUnit == unit)
			{
				Deselect();
			}
		}

		public void RemoveAll(bool annihilate)
		{
			foreach (Unit.Unit unit in GetUnitsCopy())
			{
				RemoveUnit(unit, annihilate);
			}
		}

		/// <summary>
		/// Moves the unit at from so its anchor is at to; the unit is shown at from and walks
		/// over. The column of to becomes the latest action column.
		/// </summary>
		public void MoveUnit(Vector2i from, Vector2i to, bool willMatch = false)
		{
			Unit.Unit unit = GetUnit(from);
			if (!unit)
			{
				return;
			}

			unitGrid.RemoveUnit(unit);
			unitGrid.SetUnit(to, unit);
			unit.Move(from, to, willMatch);
			unit.OnMoved();
			latestActionColumn = to.x;
		}

		public void SwapUnits(Vector2i from, Vector2i to)
		{
			unitGrid.SwapUnits(from, to);
		}

		public int GetLatestActionColumn()
		{
			return latestActionColumn;
		}

		/// <summary>
		/// Settles the grid (see GridSorter); true when a unit moved.
		/// </summary>
		public bool Sort()
		{
			return GridSorter.Sort(unitGrid);
		}

		/// <summary>
		/// A copy of the units on the grid, safe to use while units are added or removed.
		/// </summary>
		private List<Unit.Unit> GetUnitsCopy()
		{
			return new List<Unit.Unit>(unitGrid.GetAllUnits());
		}
		#endregion

		#region Stability

		/// <summary>
		/// Stable when every unit on the grid is at rest.
		/// </summary>
		public bool IsStable()
		{
			foreach (Unit.Unit unit in unitGrid.GetAllUnits())
			{
				if (!unit.IsStable())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Lets every unit update whether it is at rest; true when the board's stability changed.
		/// </summary>
		public bool UpdateStable()
		{
			bool wasStable = IsStable();
			foreach (Unit.Unit unit in GetUnitsCopy())
			{
				unit.UpdateStable();
			}
			return IsStable() != wasStable;
		}
		#endregion

		#region Turn steps

		public void StepStartTurn()
		{
			unitGrid.StepStartTurn();
			List<Unit.Unit> units = GetUnitsCopy();
			foreach (Unit.Unit unit in units)
			{
				unit.PreStepStartTurn();
			}
			foreach (Unit.Unit unit in units)
			{
				unit.StepStartTurn();
			}
		}

		/// <summary>
		/// Grows every unit and counts charging units down; true when any attack countdown moved.
		/// </summary>
		public bool Grow()
		{
			bool grew = false;
			foreach (Unit.Unit unit in GetUnitsCopy())
			{
				grew |= unit.Grow();
			}
			return grew;
		}

		public bool AnyUnitWillCountDown()
		{
			foreach (Unit.Unit unit in unitGrid.GetAllUnits())
			{
				if (unit.WillCountDown())
				{
					return true;
				}
			}
			return false;
		}

		public void StepEndTurn()
		{
			List<Unit.Unit> units = GetUnitsCopy();
			foreach (Unit.Unit unit in units)
			{
				unit.PreStepEndTurn();
			}
			foreach (Unit.Unit unit in units)
			{
				unit.StepEndTurn();
			}
		}

		public void PostStepEndTurn()
		{
			foreach (Unit.Unit unit in GetUnitsCopy())
			{
				unit.PostStepEndTurn();
			}
		}

		/// <summary>
		/// Charging units of one element standing side by side in the same row with the same
		/// countdown attack together and get their linked bonus. The enemy links only when the config allows it.
		/// </summary>
		public void UpdateLinkedAttacks()
		{
			if (side == Side.Enemy && !gameLogicConfig.allowEnemyLinkedAttacks)
			{
				return;
			}

			List<Unit.Unit> units = GetUnitsCopy();
			foreach (Unit.Unit unit in units)
			{
				if (!unit.IsChargingAttack())
				{
					continue;
				}
				Vector2i position = unit.GetPosition();
				foreach (Unit.Unit other in units)
				{
					if (other == unit || !other.IsChargingAttack())
					{
						continue;
					}
					Vector2i otherPosition = other.GetPosition();
					if (otherPosition.y == position.y && otherPosition.x == position.x + unit.size.x
						&& other.unitState.element == unit.unitState.element && other.GetAttackDelay() == unit.GetAttackDelay())
					{
						unit.AddLinkedUnit(other);
						other.AddLinkedUnit(unit);
					}
				}
			}
		}

		/// <summary>
		/// Runs every spawner cell once for this turn, row by row; true when any spawned.
		/// </summary>
		public bool ActivateSpawners(int turn)
		{
			bool spawned = false;
			for (int y = 0; y < unitGrid.size.y; y++)
			{
				for (int x = 0; x < unitGrid.size.x; x++)
				{
					Spawner spawner = unitGrid[x, y].spawner;
					if (spawner != null)
					{
						spawned |= spawner.Activate(this, turn);
					}
				}
			}
			return spawned;
		}

		public Wave GetWave(int turn)
		{
			List<Wave> waves = unitGrid.gridDefinition.waves;
			return turn >= 0 && turn < waves.Count ? waves[turn] : null;
		}

		public Wave GetReinforcement(int reinforceNo)
		{
			List<Wave> reinforcements = unitGrid.gridDefinition.reinforcements;
			return reinforceNo >= 0 && reinforceNo < reinforcements.Count ? reinforcements[reinforceNo] : null;
		}

		public bool HasTileEffects()
		{
			return unitGrid.HasTileEffects();
		}

		public bool IsTileAffected(Vector2i position)
		{
			return unitGrid[position.x, position.y].HasTileEffects();
		}
		#endregion

		#region Selection

		public bool Select(Unit.Unit unit)
		{
			if (!unit || unit.board != this)
			{
				return false;
			}

			Deselect();
			selection.selectedUnit = unit;
			unit.SetSelected(true);
			return true;
		}

		public void Deselect()
		{
			if (selection.selectedUnit)
			{
				selection.selectedUnit.SetSelected(false);
			}
			selection.selectedUnit = null;
			selection.target = false;
			selection.targetUnitGridSlot = null;
		}

		/// <summary>
		/// Points the held unit at a cell; the target slot is where it would land in that cell's
		/// column, or null.
		/// </summary>
		public void UpdateSelectionTarget(bool target, Vector2i targetPoint)
		{
			selection.target = target;
			selection.targetPosition = targetPoint;
			selection.targetUnitGridSlot = null;

			Vector2i slot;
			if (target && selection.selectedUnit && GetFirstEmptySlotInColumnThatCanFitUnit(targetPoint.x, selection.selectedUnit, false, out slot))
			{
				selection.targetUnitGridSlot = unitGrid[slot.x, slot.y];
			}
		}
		#endregion

		#region Hp, baseline, mana

		public int GetHp()
		{
			return hp;
		}

		/// <summary>
		/// Takes damage off the side's hp (negative damage heals), never below 0. column is the
		/// baseline column hit, or -1.
		/// </summary>
		public void DealDamage(int damage, bool isCrit = false, int column = -1)
		{
			bool wasAlive = hp > 0;
			hp = Math.Max(0, hp - damage);

			gameEvents.BaselineDamaged(this, damage, isCrit, column);
			if (damage > 0)
			{
				TutorialEvents.BoardTakeDamage(this);
				if (side == Side.Player)
				{
					TutorialEvents.PlayerTakeDamage();
				}
			}
			if (wasAlive && hp <= 0)
			{
				gameEvents.BoardHpZero(this);
			}
		}

		public void SetHpToZero()
		{
			hp = 0;
		}

		/// <summary>
		/// An attack got past the last unit of a column; the baseline decides what it does.
		/// </summary>
		public void HitBaseline(int column, DamageProperties damageProperties)
		{
			gameEvents.BaselineHit(this, column);
			baseline.OnHit(column, damageProperties);
		}

		public bool BaselineTakesDamage()
		{
			return baseline.takesDamage;
		}

		public void SetBaselineTakesDamage(bool takesDamage)
		{
			baseline.takesDamage = takesDamage;
		}

		public void GameEnded()
		{
			baseline.OnGameEnded();
		}

		public int GetMana()
		{
			return mana;
		}

		/// <summary>
		/// Adds (or with a negative amount spends) mana, kept between 0 and maxMana.
		/// </summary>
		public void AddMana(int amount, int maxMana)
		{
			mana = Mathf.Clamp(mana + amount, 0, maxMana);
		}
		#endregion
	}
}
