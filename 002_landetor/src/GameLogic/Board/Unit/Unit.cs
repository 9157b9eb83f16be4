/*
 * Models one piece on the battle board: its form, stats and strength, its per-frame slide, merge
 * and death animation, its turn counters for charging attacks and stuns, and the links that pool
 * attack strength between units. FixedUpdate advances animation and state each fixed step, and
 * UpdateStable recomputes the stable flag that IsMovable and IsSelectable read. The turn flow runs
 * through PreStepStartTurn, StepStartTurn, Grow, TryAttack, PreStepEndTurn, StepEndTurn and
 * PostStepEndTurn, and attackedThisTurn ties these steps together. Per-type logic lives in
 * UnitBehavior objects built by Init and in IBuff objects, which receive most lifecycle calls;
 * behaviors receive them only while enabled. Visual feedback goes out through the IUnitListener,
 * and each attack becomes a Skill made by the board's skill helper, which FixedUpdate polls until
 * it is done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UnityEngine;

using landetor.UserProgress;

using landetor.Game.Skills.Buffs;
using landetor.Game.Skills.Logic;

using Debug = UnityEngine.Debug;
using landetor.Game;
using landetor.GameLogic.Attacks;
using landetor.UserProgress;
using landetor.GameLogic.Core;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.UnitBehavior;
using landetor.Game.Events;
using landetor.GameLogic.Board.Definition;

namespace landetor.GameLogic.Board.Unit
{
	using UnitBehavior = global::landetor.GameLogic.UnitBehavior.UnitBehavior;

	public class Unit : SortableItem
	{
		/// <summary>
		/// Moving, Merging, Dying and Deleting are advanced in FixedUpdate. Dying becomes Dead
		/// after the type's death delay, Deleting ends in Destroy after 100 frames, and Attacking
		/// returns to Still, or to Dying through Die, once the skill reports done.
		/// </summary>
		public enum State
		{
			Still,
			Moving,
			Merging,
			Attacking,
			Dying,
			Deleting,
			Dead,
		}

		public bool active;

		public Board board;

		public Board otherBoard;

		public UnitGridSlot slot;

		readonly List<UnitBehavior> behaviors = new List<UnitBehavior>();

		private bool selected;

		public UnitType type;

		public UnitState unitState;

		public IUnitListener listener;

		/// <summary>
		/// Displacement from the slot, in grid cells. FixedUpdate drives it to zero, or to mergeTo
		/// while merging, and the unit counts as stable only once it is exactly zero.
		/// </summary>
		public Vector2 offset = new Vector2(0f, 0f);

		/// <summary>
		/// Frames to wait before FixedUpdate moves the unit. SetForm sets it to spawnDelay on a
		/// spawned unit, and MergeInto sets it to mergeStartDelay. TryAttack also holds back while
		/// it is positive.
		/// </summary>
		int moveDelay;

		public State state;

		/// <summary>
		/// Frames since the last SetState. Vanish seeds it with a high value so that the death
		/// delay runs out sooner.
		/// </summary>
		private int stateFrame;

		/// <summary>
		/// Merge destination in board coordinates: the target's slot position plus the offset given
		/// to MergeInto.
		/// </summary>
		private Vector2 mergeTo;

		/// <summary>
		/// Form that SetForm applies when framesToTransformation reaches zero.
		/// mergeIntoBonusStrength is added on that change and then zeroed.
		/// </summary>
		private UnitForm mergeIntoForm = UnitForm.Invalid;

		private int mergeIntoBonusStrength;

		/// <summary>
		/// Cells per second while merging, computed by MergeInto so that both axes arrive within
		/// mergeTime.
		/// </summary>
		float mergeSpeed;

		private int framesToTransformation;

		/// <summary>
		/// Input to the type's move curve. It is advanced by fixedDeltaTime / moveDuration, and the
		/// move ends at 1.
		/// </summary>
		private float moveTween;

		private Vector2 startOffset = new Vector2(0f, 0f);

		public Vector2 renderOffset = new Vector2(0f, 0f);

		/// <summary>
		/// Set by AttackIfCharging. It lets TryAttack(true) fire, keeps the unit out of the
		/// charging sort bucket, and is cleared once Attack starts a skill.
		/// </summary>
		private bool instantAttack;

		/// <summary>
		/// Units added through AddLinkedUnit. While the list is non-empty, GetAttackStrength adds
		/// linkedBonus.
		/// </summary>
		readonly List<Unit> linkedAttacks = new List<Unit>();

		private IAttack attack;

		private Skill activeSkill;

		private readonly List<IBuff> buffs = new List<IBuff>();

		public event UnitFunction onDie = delegate { };

		/// <summary>
		/// Stays true until the unit first becomes stable, so the spawned-and-still notification
		/// fires only once.
		/// </summary>
		private bool spawning = true;

		private bool still;

		private readonly TweakValues tweakValues;

		/// <summary>
		/// Turns of stun left. It counts down in PostStepEndTurn and can go below zero; only values
		/// above zero mean stunned.
		/// </summary>
		private int stunnedTurns;

		private readonly BehaviorFactory behaviorFactory;

		private readonly GameEvents gameEvents;

		public UnitConfig unitConfig;

		public WaveItemInstanceData instanceData;

		public UnitSkills unitSkills;

		/// <summary>
		/// Set when a direct attack or a kamikaze starts. While true, Attack refuses to run and
		/// Grow does not count down; PostStepEndTurn clears it.
		/// </summary>
		private bool attackedThisTurn;

		public DataDictionaries customData = new DataDictionaries();

		/// <summary>
		/// Snapshot of buffs used by the turn steps, so a buff that adds or removes buffs during
		/// its callback does not change the list being enumerated.
		/// </summary>
		private readonly List<IBuff> buffWorker = new List<IBuff>();

		public int id = -1;

        /// <summary>
        /// The listener starts as a dummy until SetListener replaces it. Reset runs before board
        /// and the factory are stored; with a null type, SetType skips SetForm, so Reset never
        /// touches the board. The unit needs SetType and Init before it can be used.
        /// </summary>
        public Unit(
				Board board,
				Board otherBoard,
				BehaviorFactory behaviorFactory,
				GameEvents gameEvents,
				TweakValues tweakValues)
		{
			this.listener = new DummyUnitListener(this);
			this.tweakValues = tweakValues;
			this.Reset();
			this.board = board;
			this.otherBoard = otherBoard;
			this.behaviorFactory = behaviorFactory;
			this.gameEvents = gameEvents;
		}

		/// <summary>
		/// Reads unitState, so it needs a form to have been set first.
		/// </summary>
		public Vector2i size
		{
			get
			{
				return this.unitState.size;
			}
		}

		public Skill GetActiveSkill()
		{
			return activeSkill;
		}

		public void SetListener(IUnitListener listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// An empty name is ignored. Each behavior first gets EnableDisable with the name, and only
		/// then is OnEvent sent if the behavior is enabled, so an event can switch a behavior on
		/// and reach it in the same call.
		/// </summary>
		public void SendEvent(string name)
		{
			if (name == string.Empty)
			{
				return;
			}

			foreach (UnitBehavior behavior in behaviors)
			{
				behavior.EnableDisable(name);

				if (behavior.enabled)
				{
					behavior.OnEvent(name);
				}
			}
		}

		/// <summary>
		/// Appends the buff and calls OnAdded with this unit. In the shown code the result is
		/// always true; callers that need to skip duplicates use TransferBuffs.
		/// </summary>
		public bool AddBuff(IBuff buff)
		{
			bool valid = true;
			if (valid)
			{
				buffs.Add(buff);
				buff.OnAdded(this);
			}

			return valid;
		}

		public void RemoveBuff(IBuff buff)
		{
			buffs.Remove(buff);
			buff.OnRemoved();
		}

		/// <summary>
		/// Returns the object to an empty, formless state: no type, a null unitState, no behaviors
		/// or buffs, and zero offsets and counters.
		/// </summary>
		private void Reset()
		{
			customData.Clear();
			active = false;
			attack = null;
			stunnedTurns = 0;
			slot = null;
			SetType(null, 0, null);
			behaviors.Clear();
			buffs.Clear();

			SetState(State.Still);
			offset.y = 0.0f;
			offset.x = 0.0f;
			renderOffset.x = 0.0f;
			renderOffset.y = 0.0f;
			moveDelay = 0;
			instantAttack = false;
			still = false;
			mergeIntoForm = UnitForm.Invalid;
			unitState = null;
			attackedThisTurn = false;
		}

		/// <summary>
		/// Order matters: onDie subscribers and linked units are told first, then the view, then
		/// every behavior and buff. Reset runs last, so those callbacks still see the unit's state.
		/// </summary>
		public void Destroy(bool annihilate = false)
		{
            this.onDie(this);
			ClearLinkedAttacks();
			this.listener.Destroy(annihilate);

			foreach (UnitBehavior behavior in behaviors)
			{
				behavior.Destroy();
			}

			foreach (IBuff buff in buffs)
			{
				buff.Destroy();
			}

			Reset();
		}

		public bool IsStable()
		{
			return still;
		}

		/// <summary>
		/// The listener is only notified when the value actually changes.
		/// </summary>
		public void SetSelected(bool selected)
		{
			if (this.selected != selected)
			{
				this.listener.OnSetSelected(selected);
			}

			this.selected = selected;
		}

		public bool IsSelected()
		{
			return selected;
		}

		/// <summary>
		/// A unit can move only if its type falls, it is in Still, and UpdateStable found it
		/// stable.
		/// </summary>
		public bool IsMovable()
		{
			return this.type.data.fall && state == State.Still && still;
		}

		public bool IsSelectable()
		{
			return IsMovable() && !IsChargingAttack() && type.data.selectable && !IsWall();
		}

		/// <summary>
		/// A missing instanceData is replaced by a fresh one. A null type only clears the fields,
		/// with no form set; otherwise the override form, or the type's starting form, goes to
		/// SetForm.
		/// </summary>
		public void SetType(
				UnitType type,
				int level,
				UnitConfig unitConfig,
				UnitForm overrideForm = UnitForm.Invalid,
				UnitStats overrideUnitStats = null,
				WaveItemInstanceData instanceData = null)
		{
			this.unitConfig = unitConfig;
			this.type = type;
			if (instanceData == null)
			{
				instanceData = new WaveItemInstanceData();
			}
			this.instanceData = instanceData;

			if (type != null)
			{
				UnitForm form = overrideForm != UnitForm.Invalid ? overrideForm : type.data.startingForm;

				SetForm(
						form,
						level,
						overrideUnitStats);
			}
		}

		/// <summary>
		/// Keeps the current level, so it needs an existing unitState.
		/// </summary>
		public void ChangeForm(UnitForm newForm)
		{
			SetForm(newForm, unitState.level);
		}


		/// <summary>
		/// Builds a new UnitState and swaps it in. For a unit that already had a state, this also
		/// updates board population, claims the grid cells of the new footprint, applies the
		/// pending merge bonus and fires the form's trigger attack. An Invalid form is logged and
		/// ignored.
		/// </summary>
		public void SetForm(
				UnitForm form, 
				int level, 
				UnitStats overrideUnitStats = null, 
				bool disableFormAttacks = false, 
				UnitElement overrideElement = UnitElement.NONE)
		{
			if (UnitForm.Invalid == form)
			{
				TeltaRex.Core.Logging.SPLogger.LogError("Tried to set invalid unit form on Unit! pobably on location: " + (ApplicationModel.location != null ? ApplicationModel.location.id : "null"));
				return;
			}

			// The old form's population cost is read before the state is replaced, so that only
			// the difference is added to board.population.
			int prevPopulationCost = 0;
			if (unitState != null)
			{
				prevPopulationCost = GetPopulationCost();
			}

			bool alreadySpawned = unitState != null;
			UnitState newState = new UnitState(
					type, 
					form, 
					level, 
					unitConfig,
					overrideUnitStats);

			// Enabled behaviors see both the old and the new state before the swap; on the first
			// call the old one is null.
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.OnSetForm(form, this.unitState, newState);
				}
			}

			unitState = newState;
			if (overrideElement != UnitElement.NONE)
			{
				this.unitState.element = overrideElement;
			}
			// Only a unit that already existed waits spawnDelay frames before moving again; a
			// fresh unit can move at once.
			moveDelay = alreadySpawned ? this.tweakValues.spawnDelay : 0;
			active = true;

			this.renderOffset.x = 0;
			this.renderOffset.y = 0;

			this.SetState(State.Still);
			this.SetSelected(false);

			if (alreadySpawned)
			{
				board.population += GetPopulationCost() - prevPopulationCost;

				// Clears every other unit inside the new footprint, anchored at the slot position.
				// A Large2x2 at (3,4) claims (3,4), (4,4), (3,5) and (4,5).
				Vector2i pos = slot.position;
				for (int x = 0; x < unitState.size.x; x++)
				{
					for (int y = 0; y < unitState.size.y; y++)
					{
						Unit other = board.GetUnit(pos.x + x, pos.y + y);
						if (other != this)
						{
							board.RemoveUnit(other);
						}
					}
				}
				board.unitGrid.SetUnit(pos, this);

				if (mergeIntoBonusStrength > 0)
				{
					AddStrength(mergeIntoBonusStrength);
					mergeIntoBonusStrength = 0;
				}

				foreach (IBuff buff in this.buffs)
				{
					buff.OnTargetChangeForm();
				}
			}

			unitSkills = new UnitSkills(type, unitState.rank);

			if (listener != null)
			{
				listener.OnSetType(type, alreadySpawned);
				listener.Update();
			}

			// Fires the trigger for Column, Large2x2, TorL and Wall forms unless
			// disableFormAttacks is set. These triggers are not direct attacks, so they do not set
			// attackedThisTurn.
			if (alreadySpawned && !disableFormAttacks)
			{
				switch (form)
				{
					case UnitForm.Column:
						this.Attack(AttackTrigger.OnColumnForm);
						break;

					case UnitForm.Large2x2:
						this.Attack(AttackTrigger.OnSquareForm);
						break;

					case UnitForm.TorL:
						this.Attack(AttackTrigger.OnTLForm);
						break;

					case UnitForm.Wall:
						this.Attack(AttackTrigger.OnWallForm);
						break;
				}
			}

			// A charging form starts with its stat attack delay, clamped at zero.
			if (this.unitState.IsChargingAttack())
			{
				this.ChargeAttack();
			}
		}

		/// <summary>
		/// A non-negative attackDelay becomes the value PostStepEndTurn restores after an attack.
		/// The current countdown is replaced only if the unit has not attacked this turn, because
		/// PostStepEndTurn will reset it in that case anyway.
		/// </summary>
		public void SetActiveSkill(landetor.Game.Skills.SkillDefinition definition, int attackDelay = -1)
		{
			if (attackDelay >= 0)
			{
				unitState.resetAttackDelay = attackDelay;
				if (!attackedThisTurn)
				{
					SetAttackDelay(attackDelay);
				}
			}
			this.unitSkills.SetSkill(definition, unitState.rank);
		}

		public void Delete()
		{
			SetState(State.Deleting);
			this.listener.OnDelete();
		}

		/// <summary>
		/// Runs once per fixed step. When a pending form change becomes due, it applies SetForm and
		/// returns early, skipping movement, behaviors and state checks for that frame.
		/// </summary>
		public void FixedUpdate()
		{
			this.stateFrame++;

			if (moveDelay > 0)
			{
				moveDelay--;
			}

			if (framesToTransformation > 0)
			{
				framesToTransformation--;

				if (framesToTransformation == 0)
				{
					SetForm(this.mergeIntoForm, this.unitState.level);
					return;
				}
			}

			if (moveDelay <= 0 && slot)
			{
				if (this.state == State.Moving)
				{
					// The offset follows startOffset scaled by one minus the curve. With
					// moveDuration 0.5 s and a 0.02 s step, the tween advances 0.04 per frame, so
					// the move ends after 25 frames.
					moveTween += UnityEngine.Time.fixedDeltaTime / type.data.moveDuration;
					float mul = 1.0f - type.data.moveTween.Evaluate(moveTween);
					offset.x = mul * this.startOffset.x;
					offset.y = mul * this.startOffset.y;
					if (offset == Vector2.zero || moveTween >= 1.0f)
					{
						offset = Vector2.zero;
						SetState(State.Still);
					}
				}
				else
				{
					// Outside a move, the target is zero, which slides the unit back onto its
					// slot; while merging, the target is mergeTo relative to the slot. walkSpeed
					// is scaled by 60, so at a 1/60 s step each frame covers walkSpeed cells.
					float travel = (this.state == State.Merging ? this.mergeSpeed : tweakValues.walkSpeed * 60.0f) * UnityEngine.Time.fixedDeltaTime;
					Vector2 target = new Vector2();
					if (this.state == State.Merging)
					{
						target.x = mergeTo.x - slot.position.x;
						target.y = mergeTo.y - slot.position.y;
					}

					// Each axis steps toward its target and is clamped, so it never overshoots.
					if (offset.y > target.y)
					{
						offset.y = Math.Max(offset.y - travel, target.y);
					}
					if (offset.y < target.y)
					{
						offset.y = Math.Min(offset.y + travel, target.y);
					}
					if (offset.x > target.x)
					{
						offset.x = Math.Max(offset.x - travel, target.x);
					}
					if (offset.x < target.x)
					{
						offset.x = Math.Min(offset.x + travel, target.x);
					}
				}
			}

			for (int i = 0; i < behaviors.Count; i++)
			{
				if (behaviors[i].enabled)
				{
					behaviors[i].FixedUpdate();
				}
			}

			// Death waits until the elapsed frame time exceeds deathDelay. With a 1/60 s step and
			// a delay of 0.5, the unit is removed after frame 30.
			if (this.state == State.Dying && (this.stateFrame * UnityEngine.Time.fixedDeltaTime) > this.type.data.deathDelay)
			{
				board.RemoveUnit(this);
				SetState(State.Dead);
			}

			else if (this.state == State.Attacking && ((this.attack != null && this.attack.IsDone()) || (this.activeSkill != null && this.activeSkill.IsDone())))
			{
				// Either an IAttack or the active skill reporting done ends the attack.
				this.AttackDone(this.activeSkill);
			}
			else if (this.state == State.Deleting && this.stateFrame > 100)
			{
				this.Destroy();
			}

			// Finished buffs are dropped. i is stepped back so the element that shifts into the
			// freed index is not skipped.
			for (int i = 0; i < this.buffs.Count; i++)
			{
				if (this.buffs[i].IsDone())
				{
					this.buffs.RemoveAt(i);
					i--;
				}
			}

			// A merging unit leaves the board once its slot position plus offset is within 0.01
			// cells of mergeTo on both axes.
			if (slot && System.Math.Abs(slot.position.y + this.offset.y - this.mergeTo.y) < 0.01f && System.Math.Abs(slot.position.x + this.offset.x - this.mergeTo.x) < 0.01f && state == State.Merging) {
				board.RemoveUnit(this);
			}
		}

		/// <summary>
		/// Stable means: zero offset, in Still or Dead, no move delay and no pending form change.
		/// The first time this becomes true, the spawned event is sent, and then OnSpawnedAndStill
		/// is called on every behavior, enabled or not.
		/// </summary>
		public void UpdateStable()
		{
			bool wasStill = this.still;
			still = offset == Vector2.zero && (state == State.Still || state == State.Dead) && moveDelay <= 0 && framesToTransformation <= 0;
			if (still && !wasStill && spawning)
			{
				spawning = false;
				this.SendEvent(UnitEvents.UNIT_SPAWNED_AND_STILL);

				foreach (UnitBehavior behavior in behaviors)
				{
					behavior.OnSpawnedAndStill();
				}
			}
		}

		/// <summary>
		/// The new form is applied after the merge travel time plus the start delay, in frames.
		/// With mergeTime 0.25 and mergeStartDelay 6, that is 15 + 6 = 21 frames.
		/// </summary>
		public void MatchInto(UnitForm intoForm, int bonusStrength)
		{
			this.SetFormAfterFrames(intoForm, (int)(tweakValues.mergeTime * 60.0f) + tweakValues.mergeStartDelay);
			this.mergeIntoBonusStrength = bonusStrength;

			if (listener != null)
			{
				this.listener.OnMatchInto(intoForm);
			}
		}

		private void SetFormAfterFrames(UnitForm intoForm, int frames)
		{
			this.mergeIntoForm = intoForm;
			this.framesToTransformation = frames;
		}

		public void FuseInto()
		{
			this.listener.OnFuse();
		}

		/// <summary>
		/// The unit gives up its links and strength and slides toward the target. The speed is the
		/// larger axis distance over mergeTime: a target 2 cells across and 1 down with mergeTime
		/// 0.25 gives 8 cells per second.
		/// </summary>
		public void MergeInto(Unit targetUnit, UnityEngine.Vector2 offset) {
			this.ClearLinkedAttacks();
			this.SetState(State.Merging);
			mergeTo = new UnityEngine.Vector2(targetUnit.slot.position.x, targetUnit.slot.position.y) + offset;
			mergeSpeed = Math.Max(Math.Abs(mergeTo.x - this.slot.position.x), Math.Abs(mergeTo.y - this.slot.position.y)) / this.tweakValues.mergeTime;
			moveDelay = this.tweakValues.mergeStartDelay;
			SetStrength(0);
			this.listener.OnMerged();
		}

		public bool IsChargingAttack()
		{
			// Returns false when there is no state yet or while dying.
			return unitState != null && unitState.IsChargingAttack() && !IsDying();
		}

		public bool IsMatched()
		{
			return unitState.IsMatched();
		}

		public bool IsWall()
		{
			return this.unitState.form == UnitForm.Wall || this.type.data.alwaysWall;
		}

		/// <summary>
		/// A unit primed for an instant attack is sorted as not charging.
		/// </summary>
		public int GetSortOrder()
		{
			bool isWall = IsWall();
			bool isCharging = unitState.IsChargingAttack() && !instantAttack;
			return UnitCalculator.GetSortOrder(isWall, isCharging, slot.position.y, unitState.sortValue);
		}

		private void ChargeAttack()
		{
			this.SetAttackDelay(Math.Max(0, this.GetUnitStats().attackDelay));
		}

		/// <summary>
		/// Growth is skipped while stunned. The listener is told only if AddStrength actually
		/// raised strength, which a strength ceiling can prevent.
		/// </summary>
		private void GrowUnit()
		{
			bool grew = false;
			if (stunnedTurns <= 0 && this.GetUnitStats().growth > 0)
			{
				grew = AddStrength(GetUnitStats().growth);
			}

			if (grew)
			{
				this.listener.OnGrowUnit();
			}
		}

		/// <summary>
		/// The OnDeath trigger runs before the state becomes Dying. It is skipped if the unit
		/// already attacked this turn, because Attack refuses then. Setting Dying afterwards
		/// overrides any Attacking state that this skill set.
		/// </summary>
		private void Die(bool afterAttack)
		{
			this.ClearLinkedAttacks();
			Attack(AttackTrigger.OnDeath);

			this.listener.OnDie(afterAttack);

			this.SetState(State.Dying);
		}

		private void SetState(State state, int stateFrame = 0)
		{
			this.state = state;
			this.stateFrame = stateFrame;
		}

		/// <summary>
		/// Each linked unit removes this unit from its own list and refreshes its strength display,
		/// since its bonus may have changed.
		/// </summary>
		private void ClearLinkedAttacks()
		{
			foreach (Unit linkedUnit in linkedAttacks)
			{
				linkedUnit.OnLinkedUnitDied(this);
			}
			this.linkedAttacks.Clear();
		}

		private void OnLinkedUnitDied(Unit unit)
		{
			this.linkedAttacks.Remove(unit);
			if (listener != null)
			{
				listener.OnSetStrength(unitState.stats.strength);
			}
		}

		public int GetStrength()
		{
			return unitState != null ? unitState.stats.strength : 0;
		}

		public void SetStrength(int strength)
		{
			this.unitState.stats.strength = strength;
			this.listener.OnSetStrength(strength);
		}

		public int GetSpellPower()
		{
			return unitState.stats.spellPower;
		}

		/// <summary>
		/// A ceiling of zero means no cap. With strength 8, +5 and ceiling 10, the gain is
		/// min(13,10) - 8 = 2. A unit at or above the cap, or a non-positive amount, gains nothing
		/// and gets false.
		/// </summary>
		public bool AddStrength(int addStrength)
		{
			int gainedStrength = addStrength;

			if (GetUnitStats().strengthCeiling > 0)
			{
				gainedStrength = System.Math.Min(unitState.stats.strength + addStrength, GetUnitStats().strengthCeiling) - unitState.stats.strength;
			}

			if (gainedStrength > 0)
			{
				listener.OnStrengthAdded(gainedStrength);
				SetStrength(unitState.stats.strength + gainedStrength);
			}

			return gainedStrength > 0;
		}

		/// <summary>
		/// Dying, dead or ethereal units take nothing and get an empty result. Buffs may adjust the
		/// properties first; then every enabled behavior that handles damage contributes, and their
		/// results are summed.
		/// </summary>
		public AttackResult Damage(DamageProperties damageProperties)
		{
			if (!IsDying() && !IsDead() && !this.IsEthereal())
			{
				AttackResult attackResult = null;

				foreach (IBuff buff in buffs)
				{
					buff.OnDamage(damageProperties);
				}
				foreach (UnitBehavior behavior in behaviors)
				{
					if (behavior.enabled && behavior.HandlesDamage())
					{
						AttackResult behaviorResult = behavior.Damage(damageProperties, 0);
						if (attackResult != null)
						{
							attackResult.Add(behaviorResult);
						}
						else
						{
							attackResult = behaviorResult;
						}
					}
				}

				// With no handling behavior, DefaultDamage applies the hit and notifies the
				// listener itself, so the listener is called here only for behavior results.
				if (attackResult == null)
				{
					attackResult = this.DefaultDamage(damageProperties);
				}
                else
                {
					this.listener.OnDamage(attackResult);
                }


				// Positive incoming damage that produced no damage and was not blocked is shown as
				// immunity.
				if (attackResult.damage == 0 && damageProperties.damage > 0 && attackResult.blockedDamage == 0)
				{
					this.listener.OnImmune();
				}

				if (this.IsDying())
				{
					foreach (UnitBehavior behavior in behaviors)
					{
						if (behavior.enabled)
						{
							behavior.OnKilled();
						}
					}
				}

				return attackResult;
			}

			return new AttackResult();
		}

		public TeltaRex.Core.IntBasedMersenneTwister GetGameRandom()
		{
			return this.board.GetGameRandom();
		}

		/// <summary>
		/// The result computes damage from the properties, the state and the board's game random.
		/// With doesNotTakeDamage, strength is left unchanged. Otherwise, a unit with strength, or
		/// an immortal one, loses strength floored at zero.
		/// </summary>
		public AttackResult DefaultDamage(DamageProperties skillProperties)
		{
			AttackResult attackResult = new AttackResult(
					skillProperties,
					unitState,
					board.GetGameRandom());

			if (unitState.doesNotTakeDamage)
			{

			}
			else if (GetStrength() > 0 || type.data.immortal)
			{
				if (state != State.Dying)
				{
					// With strength 5 and 7 damage, the new strength is 0, which kills a mortal
					// unit; an immortal one just stays at 0.
					int newStrength = Math.Max(0, GetStrength() - attackResult.damage );
					if (newStrength <= 0 && !type.data.immortal)
					{
						this.Kill();
					}
					SetStrength(newStrength);
					listener.OnDamage(attackResult);
				}
			}

			return attackResult;
		}

		/// <summary>
		/// Stops any running skill, notifies onDie subscribers and game events, zeroes strength and
		/// stun, then goes through Die so the OnDeath trigger can fire.
		/// </summary>
		public void Kill()
		{
			if (activeSkill != null)
			{
				this.activeSkill.Destroy();
			}
			this.onDie(this);

			stunnedTurns = 0;

			SetStrength(0);
			listener.OnDamage(null);
			this.gameEvents.UnitKilled(this);
			Die(false);
		}

		/// <summary>
		/// Removes the unit without Die, so no OnDeath attack and no kill event. The frame counter
		/// starts 0.1 s short of deathDelay at 60 frames per second, so removal follows about six
		/// frames later.
		/// </summary>
		public void Vanish()
		{
			this.onDie(this);

			stunnedTurns = 0;

			SetStrength(0);
			listener.Vanish();
			ClearLinkedAttacks();
			SetState(State.Dying, (int)((type.data.deathDelay - 0.1f) * 60.0f));
		}

		/// <summary>
		/// Clears stun and links and hides the view, but keeps the state; Kamikaze relies on this
		/// to stay Attacking.
		/// </summary>
		public void Hide()
		{
			stunnedTurns = 0;
			listener.Vanish();
			ClearLinkedAttacks();
		}

		/// <summary>
		/// A stun applies only to stunnable units, or when forced, and only if it is longer than
		/// the stun already running; otherwise immunity is shown. It pushes the attack back: a
		/// delay of 2 with a 3-turn stun becomes 5.
		/// </summary>
		public void Stun(int stunDelay, bool forceStun = false)
		{
			if ((this.type.data.stunnable || forceStun) && stunnedTurns < stunDelay)
			{
				this.ClearLinkedAttacks();
				stunnedTurns = stunDelay;
				listener.OnStunned(stunDelay);
				SetAttackDelay(unitState.stats.attackDelay + stunDelay);
			}
			else
			{
				listener.OnImmune();
			}
		}

		public void PreStepStartTurn()
		{
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.PreStepStartTurn();
				}
			}
		}

		/// <summary>
		/// Behaviors run before buffs, and buffs run from the snapshot in buffWorker.
		/// </summary>
		public void StepStartTurn()
		{
			this.buffWorker.Clear();

			// The turn flag is cleared here only on the enemy side. PostStepEndTurn clears it for
			// every side.
			if (board.side == Side.Enemy)
			{
				attackedThisTurn = false;
			}
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.StepStartTurn();
				}
			}
			foreach (IBuff buff in buffs)
			{
				buffWorker.Add(buff);
			}
			foreach (IBuff buff in buffWorker)
			{
				buff.StepStartTurn();
			}
		}

		/// <summary>
		/// Returns true only when the attack countdown moved, not when strength grew. A charging
		/// unit that has not attacked goes from, say, 2 to 1.
		/// </summary>
		public bool Grow()
		{
			bool grew = false;
			if (!IsDying())
			{
				GrowUnit();

				if (IsChargingAttack() && !attackedThisTurn)
				{
					SetAttackDelay(unitState.stats.attackDelay - 1);
					grew = true;
				}
			}
			return grew;
		}

		public bool WillCountDown()
		{
			return IsChargingAttack() && !attackedThisTurn;
		}

		public void PreStepEndTurn()
		{
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.PreStepEndTurn();
				}
			}
		}

		public void StepEndTurn()
		{
			this.buffWorker.Clear();

			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.StepEndTurn();
				}
			}
			foreach (IBuff buff in buffs)
			{
				buffWorker.Add(buff);
			}
			foreach (IBuff buff in buffWorker)
			{
				buff.StepEndTurn();
			}
		}

		/// <summary>
		/// The stun counter drops by one each turn. A unit that attacked this turn gets its
		/// countdown reset to resetAttackDelay before the flag is cleared.
		/// </summary>
		public void PostStepEndTurn()
		{
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.PostStepEndTurn();
				}
			}
			stunnedTurns--;

			if (attackedThisTurn)
			{
				SetAttackDelay(unitState.resetAttackDelay);
			}
			attackedThisTurn = false;
		}

		/// <summary>
		/// With directAttack true, only a unit primed by AttackIfCharging fires. Otherwise a ready
		/// unit has a countdown at or below zero, is in Still, and has not attacked this turn.
		/// </summary>
		public bool TryAttack(bool directAttack)
		{
			bool attacked = false;

			if (directAttack)
			{
				attacked = IsChargingAttack() && state == State.Still && instantAttack;
				if (attacked)
				{
					attacked = this.Attack(unitState.form == UnitForm.Large2x2 ? AttackTrigger.Square2x2Attack : AttackTrigger.NormalAttack);
				}

				return attacked;
			}

			attacked |= IsChargingAttack() && unitState.stats.attackDelay <= 0 && state == State.Still && !attackedThisTurn;

			// Linked units fire their own attack first. While moveDelay is still counting, the
			// readiness result is returned without starting any attack.
			if (attacked && moveDelay <= 0)
			{
				foreach (Unit linkedUnit in linkedAttacks)
				{
					linkedUnit.Attack(linkedUnit.unitState.form == UnitForm.Large2x2 ? AttackTrigger.Square2x2Attack : AttackTrigger.NormalAttack);
				}

				attacked = this.Attack(unitState.form == UnitForm.Large2x2 ? AttackTrigger.Square2x2Attack : AttackTrigger.NormalAttack);
			}

			return attacked;
		}

		/// <summary>
		/// Runs the countdown to zero in one call. With instantChargeup, the unit also grows once
		/// per step, so a delay of 3 gives three growths before the attack.
		/// </summary>
		public void AttackIfCharging(bool instantAttack, bool instantChargeup)
		{
			if (IsChargingAttack())
			{
				while (unitState.stats.attackDelay > 0)
				{
					if (instantChargeup)
					{
						GrowUnit();
					}
					SetAttackDelay(unitState.stats.attackDelay - 1);
				}

				this.instantAttack = instantAttack;
				this.Attack(AttackTrigger.NormalAttack);
			}
		}

		public bool IsDead()
		{
			return state == State.Dead;
		}

		public bool IsDying()
		{
			return state == State.Dying;
		}

		/// <summary>
		/// Ignored while dying, so a dying unit's counter and display stay as they were.
		/// </summary>
		private void SetAttackDelay(int turnsUntilAttack)
		{
			if (!IsDying())
			{
				this.unitState.stats.attackDelay = turnsUntilAttack;
				listener.OnSetNumTurnsUntilAttack(turnsUntilAttack);
			}
		}

		public int GetAttackDelay()
		{
			return unitState.stats.attackDelay;
		}

		/// <summary>
		/// A unit without a slot reports the middle column, one row past the padded grid height.
		/// </summary>
		public Vector2i GetPosition()
		{
			if (this.slot)
			{
				return this.slot.position;
			}
			return new Vector2i(board.unitGrid.size.x / 2, board.unitGrid.sizePaddedY + 1);
		}

		public void SetSlot(UnitGridSlot slot)
		{
			this.slot = slot;
		}

		/// <summary>
		/// Ignored while either unit is merging or the other unit is attacking. A unit is never
		/// added twice.
		/// </summary>
		public void AddLinkedUnit(Unit unit)
		{
			if (this.state == State.Merging || unit.state == State.Merging || unit.state == Unit.State.Attacking)
			{
				return;
			}
			if (!this.linkedAttacks.Contains(unit))
			{
				this.linkedAttacks.Add(unit);
				this.listener.OnAttackLinked();
			}
		}

		/// <summary>
		/// Base strength plus linkedBonus while any link exists: strength 4 with a bonus of 2 gives
		/// 6.
		/// </summary>
		public int GetAttackStrength()
		{
			return unitState != null ? unitState.stats.strength + GetAttackStrengthBonus() : 0;
		}

		public int GetAttackStrengthBonus()
		{
			return linkedAttacks.Count > 0 ? GetUnitStats().linkedBonus : 0;
		}

		public void OnMoved()
		{
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.OnUnitMoved();
				}
			}
		}

		public void SetSortValue(int sortValue)
		{
			unitState.sortValue = sortValue;
		}

		public bool IsStunned()
		{
			return stunnedTurns > 0;
		}

		public int GetStunnedTurns()
		{
			return stunnedTurns;
		}

		public bool IsStunnable()
		{
			return type.data.stunnable && IsChargingAttack() && !IsStunned();
		}

		public bool IsMarkedForStun()
		{
			return false;
		}

		/// <summary>
		/// Runs the kamikaze skill with at least strength 1, spell power 1 and no crit. It marks
		/// the unit as attacked and hides it. Without such a skill, nothing happens.
		/// </summary>
		public void Kamikaze()
		{
			SkillData kamikazeSkill = unitSkills.GetSkill(AttackTrigger.Kamikaze);

			if (kamikazeSkill != null && unitState != null)
			{
				SkillProperties skillProperties = new SkillProperties(
						this,
						Mathf.Max(GetStrength(), 1),
						1,
						0.0f,
						0.0f);

				activeSkill = board.skillHelper.CreateSkill(
						kamikazeSkill,
						skillProperties);

				SetState(State.Attacking);
				attackedThisTurn = true;
				this.Hide();

				return;
			}
		}

		/// <summary>
		/// Returns true only when a skill was created. For NormalAttack and Square2x2Attack, the
		/// link bonus is folded into strength before the stats are read, and the turn is marked
		/// used even if the unit has no skill for that trigger. Other triggers leave the flag
		/// alone.
		/// </summary>
		public bool Attack(AttackTrigger moment)
		{
			if (attackedThisTurn)
			{
				return false;
			}
            SkillData skillData = unitSkills.GetSkill(moment);
			bool directAttack = moment == AttackTrigger.NormalAttack || moment == AttackTrigger.Square2x2Attack;
			if (directAttack)
			{
				ConsumeLinkedAttacksRoot();
			}

			if (skillData != null)
			{
				SkillProperties skillProperties = new SkillProperties(
						this,
						unitState.stats.strength,
						unitState.stats.spellPower,
						unitState.stats.critChance,
						unitState.stats.critMultiplier);

				foreach (UnitBehavior behavior in behaviors)
				{
					if (behavior.enabled)
					{
						behavior.PreAttack(skillProperties, directAttack);
					}
				}

				this.activeSkill = board.skillHelper.CreateSkill(
						skillData,
						skillProperties);
				SetState(State.Attacking);
				if (directAttack)
				{
					this.listener.OnStartSkill(this.activeSkill);
					this.attackedThisTurn = true;

					foreach (UnitBehavior behavior in behaviors)
					{
						if (behavior.enabled)
						{
							behavior.OnAttack(this.activeSkill);
						}
					}
				}

				instantAttack = false;
			}
			else
			{
				if (directAttack)
				{
					this.attackedThisTurn = true;
				}
				return false;
			}

			return true;
		}

		private void ConsumeLinkedAttacksRoot()
		{
			ConsumeLinkedAttacks();
			foreach (Unit linkedUnit in linkedAttacks)
			{
				linkedUnit.ConsumeLinkedAttacks();
			}
		}

		/// <summary>
		/// Makes the link bonus permanent: strength 4 with a bonus of 2 becomes stored strength 6,
		/// and clearing the links drops the bonus back to 0.
		/// </summary>
		private void ConsumeLinkedAttacks()
		{
			unitState.stats.strength = GetAttackStrength();
			linkedAttacks.Clear();
			listener.OnSetStrength(unitState.stats.strength);
		}

		/// <summary>
		/// Dies after the attack if the IAttack asks for it or the skill data says the unit dies
		/// after use; otherwise returns to Still.
		/// </summary>
		private void AttackDone(Skill skill)
		{
			foreach (UnitBehavior behavior in behaviors)
			{
				if (behavior.enabled)
				{
					behavior.OnAttackDone(skill);
				}
			}

			bool dieAfterAttack = this.attack != null && this.attack.IsDieAfterAttack() || (skill != null && skill.data.unitDiesAfterUse);
			if (dieAfterAttack)
			{
				this.Die(true);
			}
			else
			{
				this.SetState(State.Still);
			}
			this.attack = null;
			this.activeSkill = null;
		}

		/// <summary>
		/// The offset starts at from minus to, so the unit is drawn at its old cell and tweens to
		/// its new slot. Moving from (2,5) to (2,3) gives an offset of (0,2).
		/// </summary>
		public void Move(Vector2i from, Vector2i to, bool willMatch)
		{
			this.SetState(State.Moving);
			this.offset.y = from.y - to.y;
			this.offset.x = from.x - to.x;
			this.startOffset.x = this.offset.x;
			this.startOffset.y = this.offset.y;

			float duration = this.type.data.moveDuration;
			moveTween = 0.0f;

			this.listener.MoveTo(to, duration, willMatch);
		}

		public UnitStats GetUnitStats()
		{
			return unitState.stats;
		}

		/// <summary>
		/// Matches the exact runtime type only, so subclasses of T are not found; returns the first
		/// match or null.
		/// </summary>
		public T GetBehavior<T>() where T : UnitBehavior
		{
			for (int i = 0; i < behaviors.Count; i++)
			{
				if (behaviors[i].GetType() == typeof(T))
				{
					return (T)behaviors[i];
				}
			}

			return null;
		}

		public bool CanBeDeleted()
		{
			return !IsChargingAttack() && this.state == State.Still;
		}

		public Side GetSide()
		{
			return board.side;
		}

		public Side GetEnemySide()
		{
			return board.side == Side.Enemy ? Side.Player : Side.Enemy;
		}

		public bool AttackedThisTurn()
		{
			return this.attackedThisTurn;
		}

		/// <summary>
		/// Needs the type set first. Behaviors are appended, and entries without a definition are
		/// skipped.
		/// </summary>
		public void Init()
		{
			for (int i = 0; i < type.behaviors.Count; i++)
			{
				if (this.type.behaviors[i].definition != null)
				{
					this.behaviors.Add(behaviorFactory.CreateBehavior(this.type.behaviors[i], this));
				}
			}
		}

		public bool IsLinked()
		{
			return this.linkedAttacks.Count > 0;
		}

		public List<IBuff> GetBuffs()
		{
			return buffs;
		}

		/// <summary>
		/// While charging, every buff is added, even if its id is already present. Otherwise, buffs
		/// whose id matches an existing buff are skipped.
		/// </summary>
		public void TransferBuffs(List<IBuff> newBuffs)
		{
			foreach (var newBuff in newBuffs) {
				bool newBuffValid = true;
				if (!IsChargingAttack()) {
					foreach (var iBuff in buffs) {
						if (newBuff.id == iBuff.id) {
							newBuffValid = false;
							break;
						}
					}
				}
				if (newBuffValid) {
					AddBuff(newBuff);
				}
			}
		}

		public int GetPopulationCost()
		{
			return unitState != null ? UnitCalculator.GetPopulationCost(unitState.form, Globals.Get().gameLogicConfig) : 0;
		}

		/// <summary>
		/// Sums the answers of enabled behaviors that handle damage; the result is 0 when there are
		/// none.
		/// </summary>
		public int GetDamageToBaseline(int damage, int critDamage)
		{
			int dmg = 0;
			for (int i = 0; i < behaviors.Count; i++)
			{
				if (behaviors[i].enabled && behaviors[i].HandlesDamage())
				{
					dmg += behaviors[i].GetDamageToBaseline(damage, critDamage);
				}
			}
			return dmg;
		}

		public bool IsEthereal() {
			return unitState.ethereal;
		}

		/// <summary>
		/// Lets a unit reference be tested directly as a condition for null.
		/// </summary>
		public static implicit operator bool(Unit unit)
		{
			return unit != null;
		}
	}

	public static class UnitEvents
	{
		/// <summary>
		/// Sent once by UpdateStable when a spawned unit first becomes stable.
		/// </summary>
		public static string UNIT_SPAWNED_AND_STILL = "unit.onSpawnedAndStill";
	}
}
