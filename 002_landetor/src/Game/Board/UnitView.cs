/*
 * Presents one board unit in the Unity scene and keeps that presentation in step with the
 * game-side Unit it listens to. The Unit reports events such as type changes, damage, selection,
 * moves, links and death through the listener callbacks, and the callbacks answer by setting
 * Animator parameters and playing named effects from the model's UnitViewDefinition. Update must
 * be called every frame: it follows the unit's offset, stun and link state, finishes moves and
 * reinforcements, eases rotation back and places the containers. After Destroy, a timer stops that
 * per-frame work and later reports the view as done.
 */
using System.Collections.Generic;
using TeltaRex.Core.Logging;
using landetor.Common;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.GameLogic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;
using Logger = TeltaRex.Core.Logging.SPLogger;

namespace landetor.Game.Board
{
    public class UnitView : IUnitListener
	{
		/// <summary>
		/// Root object, parented to the board view and placed at the unit's slot world position
		/// plus the shake offset.
		/// </summary>
		private GameObject container;
		/// <summary>
		/// Root and model holder of the previous model while a type switch plays; they follow the
		/// same position until their delayed destruction.
		/// </summary>
		private GameObject oldContainer;
		/// <summary>
		/// Child of container holding the model, shifted by the unit's size offset so multi-cell
		/// units sit centred on their cells.
		/// </summary>
		private GameObject unitContainer;
		private GameObject oldUnitContainer;
		/// <summary>
		/// The game-side unit this view mirrors; it is read every frame and never replaced.
		/// </summary>
		private readonly Unit unit;
		private UnitType unitType;
		private readonly GameViewSetup gameViewSetup;
		private GameObject debugEffect;
		private GameObject unitGameObject;
		private UnitStatus unitStatus;
		private readonly BoardView boardView;

	    private Vector3 shakeOffset;
		private bool shake;
		/// <summary>
		/// Set once a delete starts; from then on selection changes are ignored.
		/// </summary>
		private bool deleting;

		/// <summary>
		/// Previous frame's link state, used by Update to spot the moment a link ends.
		/// </summary>
		private bool wasLinked;
		private Scripts.UnitViewDefinition unitViewDefinition;

		private Animator animator;
		/// <summary>
		/// Previous frame's stun state, so the stun effects play only on transitions and not on
		/// every frame.
		/// </summary>
		private bool isStunned;
		private bool isReinforcing;
		private bool isMoving;
		private bool isMovingIntoMatch;
		private bool selected;
		/// <summary>
		/// Set by OnImmune and consumed by the next Update, so at most one immune effect spawns per
		/// frame.
		/// </summary>
		private bool wasImmuneToSomething;

		/// <summary>
		/// Set when a skill starts; Update then turns the model back toward neutralRotation one
		/// degree per frame until it arrives.
		/// </summary>
		private bool resetRotation;
		private bool overrideResetRotation;
		private float neutralRotation;
		/// <summary>
		/// Started at two seconds by Destroy; when it runs out, done becomes true and IsDone
		/// reports it.
		/// </summary>
		private float doneTimer;
		private bool done;
		/// <summary>
		/// Pending single-tap countdown; the Tapped trigger fires only if no other action clears it
		/// first.
		/// </summary>
		private float tapDelay;

		/// <summary>
		/// Animator parameter ids are hashed once and shared by all views, so no string lookups
		/// happen per frame.
		/// </summary>
		private static readonly int largeUnit = Animator.StringToHash("LargeUnit");
		private static readonly int diesAfterAttack = Animator.StringToHash("DiesAfterAttack");
		private static readonly int attackingUnit = Animator.StringToHash("AttackingUnit");
		private static readonly int enemy = Animator.StringToHash("Enemy");
		private static readonly int facingOpponent = Animator.StringToHash("FacingOpponent");
		private static readonly int immortal = Animator.StringToHash("Immortal");
		private static readonly int leftSide = Animator.StringToHash("LeftSide");
		private static readonly int delete = Animator.StringToHash("Delete");
		private static readonly int moveDirection = Animator.StringToHash("MoveDirection");
		private static readonly int linked = Animator.StringToHash("Linked");
		private static readonly int stunned = Animator.StringToHash("Stunned");
		private static readonly int moveDone = Animator.StringToHash("MoveDone");
		private static readonly int health = Animator.StringToHash("Health");
		private static readonly int healthPercent = Animator.StringToHash("HealthPercent");
		private static readonly int select = Animator.StringToHash("Select");
		private static readonly int deselect = Animator.StringToHash("Deselect");
		private static readonly int tutorialInvalidAction = Animator.StringToHash("TutorialInvalidAction");
		private static readonly int movable = Animator.StringToHash("Movable");
		private static readonly int moveIntoMatch = Animator.StringToHash("MoveIntoMatch");
		private static readonly int move = Animator.StringToHash("Move");
		private static readonly int attackMelee = Animator.StringToHash("AttackMelee");
		private static readonly int attackProjectile = Animator.StringToHash("AttackProjectile");
		private static readonly int reinforce = Animator.StringToHash("Reinforce");
		private static readonly int tapped = Animator.StringToHash("Tapped");
		private static readonly int spawn = Animator.StringToHash("Spawn");
		private static readonly int hit = Animator.StringToHash("Hit");
		private static readonly int fuse = Animator.StringToHash("Fuse");
		private static readonly int merge = Animator.StringToHash("Merge");
		private static readonly int mergeInto = Animator.StringToHash("MergedInto");
		private static readonly int powerUp = Animator.StringToHash("PowerUp");
		private static readonly int vanish = Animator.StringToHash("Vanish");
		private static readonly int switchUnit = Animator.StringToHash("SwitchUnit");
		private static readonly int victory = Animator.StringToHash("Victory");
		/// <summary>
		/// Effect started by a delete or a player-side death; Update sets up its trail children and
		/// then clears this field.
		/// </summary>
		private Scripts.EffectsPlayer.ActiveEffect disappearEffect;
		private Vector3 disappearEffectStartPos;

		public UnitView(Unit unit, BoardView boardView, GameViewSetup gameViewSetup)
		{
			// Only the empty container is built here, because no type is set yet; the model itself
			// is built when OnSetType supplies one.
			this.unit = unit;
			this.boardView = boardView;
			this.gameViewSetup = gameViewSetup;
			CreateUnit(null, false);
			// Registers for the unit's callbacks only after the container exists, because the
			// callbacks move or fill that container.
			unit.SetListener(this);
			deleting = false;
		}

	    public GameObject GetGameObject()
		{
			return unitContainer;
		}
		
		public List<Transform> GetAttackLocators()
		{
			return unitViewDefinition.attackLocators;
		}

		/// <summary>
		/// Works out the unit's world position without reading any transform: the slot's board
		/// position is converted to game space and then to world space, and the size offset is
		/// added to the result.
		/// </summary>
		public Vector3 GetPosition()
		{
			var gameOffset = UnitGridViewUtils.GetUnitGameOffset(unit);
			var offsetWorldPosition = CoordinateConverter.GameDistanceToWorld(gameOffset);
			var startPosWorldPos = boardView.coordinateConverter.GameToWorld(CoordinateConverter.BoardToGame(unit.slot.position, unit.board.side));

			var pos = startPosWorldPos + offsetWorldPosition;

			return pos;
		}

		public void OnImmune()
		{
			wasImmuneToSomething = true;
		}

		/// <summary>
		/// With annihilate set, every object is destroyed at once; otherwise destruction waits one
		/// second so the closing animations can play. In both cases the two-second done timer
		/// outlasts the destruction, and the status reference is dropped.
		/// </summary>
		public void Destroy(bool annihilate)
		{
		    HideUnitStatus();
			if (annihilate)
			{
				UnityEngine.Object.Destroy(container);
				UnityEngine.Object.Destroy(unitContainer);
				UnityEngine.Object.Destroy(unitGameObject);
			    if (unitStatus)
			    {
			        UnityEngine.Object.Destroy(unitStatus.gameObject);
			    }
			}
			else
			{
				UnityEngine.Object.Destroy(container, 1f);
				UnityEngine.Object.Destroy(unitContainer, 1f);
				UnityEngine.Object.Destroy(unitGameObject, 1f);
			    if (unitStatus)
			    {
			        UnityEngine.Object.Destroy(unitStatus.gameObject, 1f);
			    }
			}

		    doneTimer = 2f;
			unitStatus = null;
		}

		/// <summary>
		/// Keeps the old containers alive for one second so the switch animation can play while the
		/// new model is built. The references are cleared so CreateUnit makes fresh containers.
		/// unitStatus is kept and is later reparented into the new container before the old one
		/// goes.
		/// </summary>
		private void SwitchUnit()
		{
			oldContainer = container;
			oldUnitContainer = unitContainer;

			UnityEngine.Object.Destroy(oldContainer, 1f);
			UnityEngine.Object.Destroy(oldUnitContainer, 1f);

			container = null;
			unitContainer = null;
			unitGameObject = null;
			selected = false;
		}


        public void OnSetType(UnitType unitType, bool transformed)
        {
            // The view uses the database entry for the id it is given, not the instance passed in.
            this.unitType = Globals.Get().unitDatabase.GetUnitType(unitType.data.id);

            // A model already exists only when the type changes after the first one; that case
            // plays the switch effect and trigger on the old model before it is retired.
            if (unitGameObject)
            {
                TriggerEffect("CT_SwitchUnit");
                Trigger(switchUnit);
                SwitchUnit();
            }

            // CreateUnit has to run before the animator calls below, because it sets animator from
            // the new model's definition.
            CreateUnit(this.unitType, transformed);

            if (!animator)
        	{ 
                Logger.LogError("Failed to find animator for: " + unitGameObject.name);            
            }

            UpdatePosition();

            UpdateNumTurnsUntilAttack(unit.unitState.stats.attackDelay);
            UpdateStrength(unit.GetStrength());

            animator.SetBool(largeUnit, unit.size.y > 1);
            animator.SetBool(attackingUnit, unit.unitState.IsChargingAttack());
            animator.SetBool(enemy, boardView.board.side == Side.Enemy);
            // Player-side units always face the opponent; enemy units do so only while charging an
            // attack.
            animator.SetBool(facingOpponent, boardView.board.side == Side.Player || unit.unitState.IsChargingAttack());
            animator.SetBool(immortal, unitType.data.immortal);

            OnSpawn();
        }

        /// <summary>
        /// Does nothing while the unit has no slot. Both the current and the retiring containers
        /// get the same position, so a switching model does not jump. The status HUD offset is the
        /// definition's unitStatusOffset scaled component by component by the unit container's
        /// scale: for example, scale (2,2,2) and offset (0,1.5,0) give (0,3,0).
        /// </summary>
        private void UpdatePosition()
		{
            if (unit.slot)
            {
                // LeftSide is true for units whose x is at or below half the grid width.
                animator.SetBool(leftSide, unit.GetPosition().x <= (unit.board.unitGrid.size.x / 2));

                var gameOffset = UnitGridViewUtils.GetUnitGameOffset(unit);
                var offsetWorldPosition = CoordinateConverter.GameDistanceToWorld(gameOffset);
				var startPosWorldPos = boardView.coordinateConverter.GameToWorld(CoordinateConverter.BoardToGame(unit.slot.position, boardView.board.side));

				container.transform.localPosition = startPosWorldPos + shakeOffset;
				if (oldContainer)
				{
					oldContainer.transform.localPosition = startPosWorldPos + shakeOffset;
				}
                if (unitContainer)
                {
                    unitContainer.transform.localPosition = offsetWorldPosition;
					unitContainer.transform.rotation = Quaternion.identity;
					if (oldUnitContainer)
					{
						oldUnitContainer.transform.localPosition = offsetWorldPosition;
						oldUnitContainer.transform.rotation = Quaternion.identity;
					}
				}
                if (unitStatus)
                {
                    var offset = Vector3.zero;
                    if (unitViewDefinition)
                    {
                        offset = unitContainer.transform.localScale;
                        offset.x *= unitViewDefinition.unitStatusOffset.x;
                        offset.y *= unitViewDefinition.unitStatusOffset.y;
                        offset.z *= unitViewDefinition.unitStatusOffset.z;

                    }
                    unitStatus.gameObject.transform.localPosition = offsetWorldPosition + offset;
                }
            }
        }

        /// <summary>
        /// Also clears any pending tap, so a unit being deleted never plays Tapped.
        /// </summary>
        public void OnDelete()
        {
            Trigger(delete);
			StopEffect("CT_Select");
            
		    var gameOffset = UnitGridViewUtils.GetUnitGameOffset(unit);
		    var offsetWorldPosition = CoordinateConverter.GameDistanceToWorld(gameOffset);
        		    
            // The delete effect is kept in disappearEffect so that Update can aim its trail from
            // the unit toward the hero.
            disappearEffect = TriggerEffect("CT_Delete", offsetWorldPosition);
            disappearEffectStartPos = GetPosition();
            
            deleting = true;
            tapDelay = 0f;
        }

		public void OnSetStrength(int str)
		{
			UpdateStrength(str);
		}

		public void OnSetNumTurnsUntilAttack(int numTurnsUntilAttack)
		{
			UpdateNumTurnsUntilAttack(numTurnsUntilAttack);
		}

		public void OverrideResetRotation(bool doOverride)
		{
			overrideResetRotation = doOverride;
		}

		public void Update()
		{
			// The effect may not have its components yet; the check is repeated every frame until
			// at least one entry exists. Then every trail in it is started at the unit's position
			// and ended at the hero, and the field is cleared so this runs only once.
			if (disappearEffect != null)
			{
				bool hasComponents = false;
				foreach (GameObject g in disappearEffect.components)
				{
					if (g != null)
					{
						UnitTrailEffect trail = g.GetComponentInChildren<UnitTrailEffect>();
						if (trail != null && boardView.GetBaselinePresenter().GetHero() != null)
						{
							trail.Init(disappearEffectStartPos, boardView.GetBaselinePresenter().GetHero().transform.position);
						}
					}

					hasComponents = true;
				}

				if (hasComponents)
				{
					disappearEffect = null;
				}
			}

			if (tapDelay > 0f)
			{
				tapDelay -= Time.deltaTime;
				// Fires only once, on the frame the countdown drops below zero, and only when the
				// unit is standing still at that moment.
				if (tapDelay < 0f)
				{
					tapDelay = 0f;
					if (unit.state == Unit.State.Still)
					{
						Trigger(tapped);
					}
				}
			}

			// Once destruction is scheduled, the rest of Update is skipped, so no animator or
			// transform is touched on objects about to be destroyed.
			if (doneTimer > 0f)
			{
				doneTimer -= Time.deltaTime;
				if (doneTimer <= 0f)
				{
					done = true;
				}
				return;
			}

			// A non-zero offset means the unit is still sliding between cells; MoveTo and
			// OnReinforce rely on this to detect arrival.
			bool isMovingNow = unit.offset != Vector2.zero;

			// MoveDirection is the sign of the vertical offset: -1, 0 or 1.
			animator.SetInteger(moveDirection, unit.offset.y == 0f ? 0 : (unit.offset.y > 0f ? 1 : -1));
			animator.SetBool(linked, unit.IsLinked());

		    // Stun effects play only on a change: the stunned effect when a stun starts, and the
		    // awake effect when a stun ends or the unit starts dying.
		    if (unit.IsStunned() && !isStunned)
		    {
		        TriggerEffect("CT_Stunned");
		    }
		    else if (unit.IsStunned() == false || unit.IsDying())
		    {
		        if (isStunned)
		        {
		            TriggerEffect("CT_StunnedAwake");
		            StopEffect("CT_Stunned");
		        }
		    }

            animator.SetBool(stunned, unit.IsStunned());

		    isStunned = unit.IsStunned();

			if (shake)
			{
				var shakeSize = 0f;
				shakeOffset.Set(
                    Random.Range(-1.0f, 1.0f) * shakeSize, 
                    Random.Range(-1.0f, 1.0f) * shakeSize, 
                    Random.Range(-1.0f, 1.0f) * shakeSize
                );
			}
			else
			{
			    shakeOffset.Set(0, 0, 0);
			}

		    UpdatePosition();

		    // The move ends on the first frame the offset is zero again: the model goes back to
		    // its type's start rotation and selection is cleared. No move-done effect plays for
		    // moves into a match.
		    if (isMoving && !isMovingNow)
		    {
                if (!isMovingIntoMatch)
                {
                    TriggerEffect("CT_MoveDone");
                }
                StopEffect("CT_Move");
				unitGameObject.transform.rotation = Quaternion.AngleAxis(unitType.startRotation, unitGameObject.transform.up);
				Trigger(moveDone);
				selected = false;
				isMoving = false;
				isMovingIntoMatch = false;
			}
			else if (isReinforcing && !isMovingNow)
			{
				TriggerEffect("CT_Spawn");
				StopEffect("CT_Reinforce");
				Trigger(moveDone);
				isReinforcing = false;
			}

			// When a link breaks, the strength shown is refreshed and the link effect matching the
			// unit's form is stopped.
			if (wasLinked && !unit.IsLinked())
			{
				UpdateStrength(unit.GetStrength());
				if (unit.unitState.form == UnitForm.Large2x2)
				{
					StopEffect("CT_LinkedLarge");
				}
				else
				{
					StopEffect("CT_Linked");
				}
			}
			wasLinked = unit.IsLinked();

		    // The unit type with this id gets no immune effect, and it also never gets a status
		    // HUD in CreateUnit.
		    if (wasImmuneToSomething && unit.type.data.id != "unit_enemy_invisible_dragon")
		    {
		        CreateImmuneEffect();
		    }

			wasImmuneToSomething = false;

			// Turns back at one degree per frame. Example: neutral 0 and current yaw 350 give dir
			// -10 and diff 10, which shrinks to 9, so the yaw is set to -9; the next frame gives
			// -8, and so on. When the gap is within one degree, diff becomes 0, the yaw snaps to
			// neutral and the reset ends.
			if (resetRotation && !overrideResetRotation)
			{
				float dir = GetRotation();
				if (dir > 180f)
				{
					dir -= 360f;
				}
				float diff = neutralRotation - dir;
				float sign = Mathf.Sign(diff);
				diff = Mathf.Max(0f, Mathf.Abs(diff) - 1f);
				diff *= sign;

				SetRotation(neutralRotation - diff, false);
				if (diff == 0f)
				{
					resetRotation = false;
				}
			}
		}

		/// <summary>
		/// Spawned unparented at the container's current position, so it stays in place if the unit
		/// moves; it removes itself after three seconds.
		/// </summary>
		private void CreateImmuneEffect()
		{
			var go = (GameObject)UnityEngine.Object.Instantiate(gameViewSetup.immuneEffect, container.transform.position, 
                Quaternion.Euler(new Vector3(0f, 0f, 0f)));
			
            UnityEngine.Object.Destroy(go, 3f);
		}

		/// <summary>
		/// Switches shaking on when the attack is imminent: at one turn left on the player side and
		/// at zero on the enemy side. Without a status HUD the previous shake state is kept.
		/// </summary>
		private void UpdateNumTurnsUntilAttack(int numTurnsUntilAttack)
		{
			if (unitStatus)
			{
				if ((unit.board.side == Side.Player ? (numTurnsUntilAttack == 1) : (numTurnsUntilAttack == 0)))
				{
					shake = true;
				}
				else
				{
					shake = false;
				}
			}
		}

		/// <summary>
		/// HealthPercent is measured against the unit's base strength, with 1 used when that is
		/// zero or less to avoid dividing by zero. Example: strength 3 of 4 gives 300/4 = 75.
		/// </summary>
		private void UpdateStrength(int str)
		{
            if (animator)
            {
                animator.SetInteger(health, str);
                float s = unit.unitState.stats.strength > 0 ? unit.unitState.stats.strength : 1;
                animator.SetInteger(healthPercent, (int)(str * 100 / s));
            }
		}

		public void SetUnitStatusValue(int value)
		{
            unitStatus.SetDisplayValue(value);
		}

        public void ResetUnitStatusValue()
        {
            unitStatus.ResetDisplayValue();
        }


		/// <summary>
		/// Shows a white floating "+n" as a child of the unit container, so it moves with the unit,
		/// and removes it after two seconds.
		/// </summary>
		public void OnStrengthAdded(int strengthAdded)
		{
			var go = UnityEngine.Object.Instantiate(gameViewSetup.strengthIncreased);
			go.transform.SetParent(unitContainer.transform, false);

			var t = go.transform.FindChild("Text").gameObject;
			var tm = t.GetComponent<TextMesh>();
			tm.color = Color.white;
			tm.text = "+" + strengthAdded;

			UnityEngine.Object.Destroy(go, 2f);
		}

		/// <summary>
		/// Unlike the strength popup, this green "+n" is spawned at the status HUD position without
		/// a parent, so a status HUD must exist.
		/// </summary>
		public void OnStunned(int increase)
		{
			TriggerEffect("CT_Stunned");


			var go = (GameObject)UnityEngine.Object.Instantiate(gameViewSetup.strengthIncreased, unitStatus.transform.position,
                Quaternion.Euler(new Vector3(0f, 0f, 0f)));

            var t = go.transform.FindChild("Text").gameObject;
			var tm = t.GetComponent<TextMesh>();
			tm.color = Color.green;
			tm.text = "+" + increase;

			UnityEngine.Object.Destroy(go, 2f);
		}

		public void Trigger(int triggerHash)
		{
		    if (animator)
		    {
		        animator.SetTrigger(triggerHash);
		    }
		}

		private Scripts.EffectsPlayer.ActiveEffect TriggerEffect(string name)
		{
			return TriggerEffect(name, Vector3.zero);
		}

		/// <summary>
		/// Returns null when the model's definition has no effects player, so callers that keep the
		/// result must allow for null.
		/// </summary>
		private Scripts.EffectsPlayer.ActiveEffect TriggerEffect(string name, Vector3 offset)
		{
			if (unitViewDefinition.effects)
			{
				return unitViewDefinition.effects.PlayEffectWithOffset(name, offset);
			}
			else
			{
				return null;
			}
		}

		private void StopEffect(string name)
		{
			if (unitViewDefinition.effects)
			{
				unitViewDefinition.effects.StopEffect(name);
			}
		}

		public void SetFloat(int animationId, float value)
		{
			animator.SetFloat(animationId, value);
		}

		public void SetBool(int boolHash, bool value)
		{
			animator.SetBool(boolHash, value);
		}

		public void Vanish()
		{
			StopEffect("CT_MoveIntoMatch");
			Trigger(vanish);
		}

		/// <summary>
		/// While deleting, selection is frozen. A deselect during a move is ignored; the end of the
		/// move in Update clears the selection instead.
		/// </summary>
		public void OnSetSelected(bool selected)
		{
			if (deleting)
			{
				return;
			}
			if (selected)
			{
				Trigger(UnitView.select);
				TriggerEffect("CT_Select");
				this.selected = true;
			}
			else if (!isMoving)
			{
				Trigger(UnitView.deselect);
			    StopEffect("CT_Select");
				TriggerEffect("CT_Deselect");
				this.selected = false;
			}
		}

		public void OnInvalidAction()
		{
			Trigger(UnitView.tutorialInvalidAction);
		}

		/// <summary>
		/// A selected unit stays marked movable even when the caller passes false.
		/// </summary>
		public void SetMovable(bool movable)
		{
			animator.SetBool(UnitView.movable, movable || selected);
		}

		/// <summary>
		/// The model is faced straight for the move, and Update restores its start rotation on
		/// arrival. willMatch picks both the trigger and the effect, and also suppresses the
		/// move-done effect later.
		/// </summary>
		public void MoveTo(Vector2i to, float duration, bool willMatch)
		{
			isMoving = true;
			unitGameObject.transform.rotation = Quaternion.identity;
			Trigger(willMatch ? moveIntoMatch : UnitView.move);
            TriggerEffect(willMatch ? "CT_MoveIntoMatch" : "CT_Move");
            isMovingIntoMatch = willMatch;
            StopEffect("CT_Select");
        }

		/// <summary>
		/// Flags the rotation reset so that, once the attack turns the model, Update eases it back
		/// to neutralRotation unless OverrideResetRotation is on.
		/// </summary>
		public void OnStartSkill(Skill skill)
		{
			resetRotation = true;
			animator.SetBool(diesAfterAttack, skill.data.unitDiesAfterUse);
			var def = skill.data.definition;
			Trigger((def.type == AttackType.Melee) ? UnitView.attackMelee : UnitView.attackProjectile);
		}

		public void OnReinforce()
		{
			isReinforcing = true;
            TriggerEffect("CT_Reinforce");
            Trigger(reinforce);
        }

		/// <summary>
		/// Starts the delayed tap instead of triggering it at once; Update fires Tapped after the
		/// double-tap window.
		/// </summary>
		public void OnTapped()
		{
			tapDelay = MouseInput.doubleTapDelay;
		}

		/// <summary>
		/// Large units take the large spawn effect before the attack-charging one, so a large
		/// charging unit shows only the large effect. Leftover move and reinforce effects are
		/// stopped before the spawn trigger.
		/// </summary>
		public void OnSpawn()
		{
			if (unit.unitState.form == UnitForm.Large2x2)
			{
				TriggerEffect("CT_SpawnLarge");
			}
			else if (unit.IsChargingAttack())
			{
				TriggerEffect("CT_SpawnAttack");
			}

			StopEffect("CT_Move");
			StopEffect("CT_Reinforce");
			Trigger(spawn);
		}

		/// <summary>
		/// Each renderer gets its own copy of its material before the shader changes, so other
		/// units sharing that material are unaffected. Highlighted takes precedence over ignore.
		/// </summary>
		public void SetIgnoreVignette(bool ignore, bool highlighted)
		{
			foreach (var skinnedMeshRenderer in unitGameObject.GetComponentsInChildren<SkinnedMeshRenderer>())
			{
				if (skinnedMeshRenderer != null)
				{
					skinnedMeshRenderer.material = new Material(skinnedMeshRenderer.material);
					string shader = highlighted ? "Bifrost/Unit Highlighted" : ignore ? "Bifrost/Unit No Vignette" : "Bifrost/Unit";
					skinnedMeshRenderer.material.shader = Shader.Find(shader);
				}
			}
		}

		/// <summary>
		/// A null result means damage without an attack; it clears the immortal flag and plays only
		/// the hit trigger.
		/// </summary>
		public void OnDamage(AttackResult attackResult)
		{
		    if (attackResult == null)
		    {
		        animator.SetBool(immortal, false);
		    }

		    Trigger(hit);

		    if (attackResult != null)
		    {
		        // The popup is pushed horizontally toward the point of impact: the height
		        // difference is zeroed before the offset is converted to world space.
		        var diff = attackResult.pointOfImpact - unit.GetPosition();
		        diff.y = 0;

		        var offsetWorldPosition = CoordinateConverter.GameDistanceToWorld(diff);


		        var g = (GameObject)UnityEngine.Object.Instantiate(attackResult.isCrit ? gameViewSetup.damageReceivedCritical : gameViewSetup.damageReceived,
		            container.transform.position + offsetWorldPosition, Quaternion.Euler(new Vector3(0f, 0f, 0f)));

                var damageText = g.transform.FindChild("Root").FindChild("Text").gameObject;
		        var blockedText = g.transform.FindChild("Root").FindChild("BlockedText").gameObject;

		        // Blocked damage is shown only for units that can take damage, and only when some
		        // damage was actually blocked.
		        var showBlockedText = attackResult.blockedDamage > 0 && !unit.unitState.doesNotTakeDamage;

		        blockedText.SetActive(showBlockedText);
                if (showBlockedText)
                {
                    blockedText.GetComponent<TextMesh>().text = "(-" + attackResult.blockedDamage + ")";
                }

                var tm = damageText.GetComponent<TextMesh>();

		        tm.text = string.Empty + attackResult.damage;

		        UnityEngine.Object.Destroy(g, 3f);

			    // A dead or dying unit is faced straight and loses its status HUD right after the
			    // popup is spawned.
			    if (unit.IsDead() || unit.IsDying())
			    {
					unitGameObject.transform.rotation = Quaternion.identity;
			        HideUnitStatus();
			    }
		    }
		}

        private void HideUnitStatus()
        {
            if (unitStatus)
            {
                unitStatus.Hide();
            }
        }

        /// <summary>
        /// Toggles both the object's active state and its shown state; a status HUD must exist.
        /// </summary>
        public void SetUnitStatusActive(bool active)
        {
            if (!active)
            {
                unitStatus.gameObject.SetActive(false);
                unitStatus.Hide();
            }
            else
            {
                unitStatus.gameObject.SetActive(true);
                unitStatus.Show();
            }
        }

        public void SetUnitStatusMode(UnitStatus.DisplayMode unitStatusDisplayMode)
        {
            unitStatus.SetDisplayMode(unitStatusDisplayMode);
        }

        public void OnFuse()
		{
			Trigger(fuse);
			TriggerEffect(unit.size.x > 1 ? "CT_FuseLarge" : "CT_Fuse");
		}

		public void OnMerged()
		{
			TriggerEffect("CT_Merge");
			Trigger(merge);
            HideUnitStatus();
        }

		public void OnMatchInto(UnitForm form)
		{
			Trigger(mergeInto);
			TriggerEffect(form == UnitForm.Large2x2 ? "CT_MatchedIntoNewLarge" : "CT_MatchedIntoNew");
            HideUnitStatus();
        }

		/// <summary>
		/// Always makes a new container, but stops there when no type has been set yet, as in the
		/// constructor. Otherwise it builds the unit container, picks and instantiates a prefab,
		/// takes the animator from its UnitViewDefinition, and sets rotation, jitter, scale, layer
		/// and status HUD.
		/// </summary>
		private void CreateUnit(UnitType unitType, bool transformed)
		{
			container = new GameObject();
			container.name = "Container";
			container.transform.SetParent(boardView.gameObject.transform, true);

			if (this.unitType == null)
			{
				return;
			}

			unitContainer = new GameObject();
			unitContainer.name = "UnitContainer";
			unitContainer.transform.SetParent(container.transform);

			// The first unit prefab is the default. The player side uses its own first prefab when
			// one exists, and walls pick a random wall prefab, falling back to the default with an
			// error if that entry is empty.
			GameObject prefab = unitType.unitPrefabs[0];

			if (unit.board.side == Side.Player && unitType.playerSideOnlyPrefabs.Count > 0)
			{
				prefab = unitType.playerSideOnlyPrefabs[0];
			}

			if (unit.IsWall())
			{
				var rand = Random.Range(0, unitType.wallPrefabs.Count);
				if (unitType.wallPrefabs[rand])
			    {
			        prefab = unitType.wallPrefabs[rand];
			    }
				else
			    {
			        prefab = unitType.unitPrefabs[0];
			        Logger.LogError("Missing wall game object for unit type: " + unitType.name);
			    }
			}

			unitGameObject = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            unitGameObject.SetActive(true);
            unitGameObject.name += " - " + unitType;

            unitGameObject.SetSkinnedRendererMaterial(unitType.overrideMaterial);

            unitViewDefinition = unitGameObject.GetComponent<Scripts.UnitViewDefinition>();

			animator = unitViewDefinition.mainAnimator;

			// A random yaw is skipped only for a transformed wall on the player side.
			if (!transformed || !unit.IsWall() || unit.board.side != Side.Player)
			{
				SetRandomRotation();
			}

			var faceForward = boardView.board.side == Side.Player && unit.unitState.IsChargingAttack();
			if (unitGameObject.transform.childCount > 0)
			{
				// The animated child faces forward (0°) for player-side charging units, and every
				// other unit's animated child faces backward (180°).
				animator.transform.localRotation = Quaternion.Euler(0f, faceForward ? 0f : 180f, 0f);
			}
			if (faceForward)
			{
				unitGameObject.transform.rotation = Quaternion.identity;
			}

			var tstart = unitType.positionRange;
			// Adds a random position jitter of up to ±positionRange on x and z; it becomes local
			// once the model is parented below with worldPositionStays false.
			unitGameObject.transform.position = new Vector3(Random.Range(-tstart, tstart), 0f, Random.Range(-tstart, tstart));

			var size = unit.size;

			unitGameObject.transform.SetParent(unitContainer.transform, false);

			var scaleTransform = unitViewDefinition.scaleTransform != null ? unitViewDefinition.scaleTransform : unitContainer.transform;
			// Single-width units use the tweak scale for attacking or regular units, except on the
			// player side, where the scale stays 1. Wider units grow with their width only if
			// their type asks for it.
			if (size.x == 1)
			{
				var scale = unit.unitState.IsChargingAttack() ? Globals.Get().tweakValues.attackingUnitScale : Globals.Get().tweakValues.regularUnitScale;
				if (boardView.board.side == Side.Player)
				{
					scale = 1f;
				}

				scaleTransform.localScale *= scale;
			}
			else if (unitType.data.scaleWithSize)
			{
				scaleTransform.localScale *= size.x;
			}

			UnitGridViewUtils.SetLayer(unitGameObject, boardView.board.side == Side.Player);

		    if (unit.type.data.id != "unit_enemy_invisible_dragon")
		    {
                // An existing status HUD, kept through a type switch, is moved into the new
                // container instead of being created again.
                if (unitStatus == null)
                {
                    unitStatus = RenderUtil.InstantiatePrefab<UnitStatus>(gameViewSetup.unitHud, container.transform);
                }
                else
                {
                    unitStatus.transform.SetParent(container.transform, false);
                }
                unitStatus.Init(gameViewSetup, unit);
            }
		    UpdatePosition();
		}

		/// <summary>
		/// Picks a yaw in the range startRotation ± rotationRange: for example, start 180 and range
		/// 15 give a yaw between 165 and 195.
		/// </summary>
		private void SetRandomRotation()
		{
			var rate = unitType.rotationRange;
			var rt = unitType.startRotation;
			SetRotation(Random.Range(-rate + rt, rate + rt), false);
		}

		/// <summary>
		/// With useWhenAttacking set, the angle also becomes the neutral rotation that the reset in
		/// Update returns to.
		/// </summary>
		public void SetRotation(float angle, bool useWhenAttacking = false)
		{
			if (useWhenAttacking)
			{
				neutralRotation = angle;
			}

			unitGameObject.transform.rotation = Quaternion.AngleAxis(angle, unitGameObject.transform.up);
		}

		public float GetRotation()
		{
			return unitGameObject.transform.rotation.eulerAngles.y;
		}

		public void OnAttackLinked()
		{
			if (unit.unitState.form == UnitForm.Large2x2)
			{
				TriggerEffect("CT_LinkedLarge");
			}
			else
			{
				TriggerEffect("CT_Linked");
			}
			UpdateStrength(unit.GetStrength());
		}

		public void OnGrowUnit()
		{
			Trigger(powerUp);
			TriggerEffect("CT_PowerUp");
		}

		/// <summary>
		/// The debug marker is created once and then only recoloured; turning it off destroys it
		/// but leaves the field holding the destroyed object, which counts as false on the next
		/// toggle.
		/// </summary>
		public void ToggleDebugEffect(bool toggleDebugEffect, Color color)
		{
			if (toggleDebugEffect)
			{
				if (!debugEffect)
				{
                    debugEffect = (GameObject)UnityEngine.Object.Instantiate(gameViewSetup.debugEffect, Vector3.zero, Quaternion.Euler(new Vector3(-85f, 0f, 0f)));
					debugEffect.transform.SetParent(unitContainer.transform, false);
				}

			    debugEffect.ColorChildrenParticleEffects(color);
			}
			else
			{
				UnityEngine.Object.Destroy(debugEffect);
			}
		}

		/// <summary>
		/// Player units always play a disappear effect, tracked so that its trail can fly to the
		/// hero. Enemy units play the fast effect only when they die after attacking, and nothing
		/// otherwise.
		/// </summary>
		public void OnDie(bool afterAttack)
		{
		    if (unit.board.side == Side.Player)
		    {
			    DisappearEffect(afterAttack);
		    }
			else if (afterAttack)
			{
                var gameOffset = UnitGridViewUtils.GetUnitGameOffset(unit);
                var offsetWorldPosition = CoordinateConverter.GameDistanceToWorld(gameOffset);
                TriggerEffect("CT_DisappearFast", offsetWorldPosition);
            }
		}

		private void DisappearEffect(bool afterAttack)
    	{
    	    var effect = afterAttack ? "CT_DissapearAttacked" : "CT_DissapearKilled";
    	        	    		    
    	    var gameOffset = UnitGridViewUtils.GetUnitGameOffset(unit);
    	    var offsetWorldPosition = CoordinateConverter.GameDistanceToWorld(gameOffset);
    	    
            disappearEffect = TriggerEffect(effect, offsetWorldPosition);
            disappearEffectStartPos = GetPosition();
    	}
    	
        public void HideStatus()
        {
            if (unitStatus)
            {
                unitStatus.Hide();
            }
        }

        public void Cheer()
        {
            if (animator)
            {
                Trigger(victory);
            }
        }

        /// <summary>
        /// Becomes true two seconds after Destroy, once the delayed destruction has finished.
        /// </summary>
        public bool IsDone()
        {
            return done;
        }
    }
}
