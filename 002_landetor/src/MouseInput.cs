/*
 * Turns left and right mouse input, plus touch pressure, into board commands each frame through
 * raycasts limited to layerMask. Update routes presses to the down, up, drag, right-button and
 * double-click handlers. With the level editor enabled, each handler forwards to the editor and
 * stops. Otherwise a press selects a unit, a release drops or deselects it, a quick second tap
 * deletes a unit, and a Ctrl-click kills one. Timing state (currentTime, lastClickedTime,
 * lastDownTime) and the last clicked or pressed objects carry over between frames.
 */
using TeltaRex.Core.Logging;
using landetor;
using landetor.Common;
using landetor.Game;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.Menu;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using UnityEngine;

public class MouseInput {
	public LayerMask layerMask;
	private readonly Camera camera;
	private readonly GameCommander commander;
	private readonly GameLogic gameLogic;
	private readonly GameViews gameViews;

	private readonly LevelEditorState levelEditorState;


	private GameObject lastClicked;
	private float lastClickedTime;
	/// <summary>
	/// Grows by unscaled delta time, so double-tap timing ignores Time.timeScale; lastDownTime uses
	/// Time.time instead.
	/// </summary>
	private float currentTime;
	private float lastDownTime;
	private bool tapSelected;
	private GameObject downObject;
	private bool didSqueezeDelete;

	private readonly MenuSystems menuSystems;

	private TutorialManager tutorialManager;

	public static readonly float doubleTapDelay = 0.4f;

	public MouseInput(GameCommander commander, GameLogic gameLogic, GameViews gameViews, LevelEditorState levelEditorState, Camera camera, LayerMask layerMask, MenuSystems menuSystems) {
		this.commander = commander;
		this.gameLogic = gameLogic;
		this.gameViews = gameViews;
		this.levelEditorState = levelEditorState;
		this.camera = camera;
		this.layerMask = layerMask;
		this.menuSystems = menuSystems;
	}

	/// <summary>
	/// Casts from the camera through the screen point, up to 500 units, against layerMask only.
	/// </summary>
	private bool Raycast(Vector3 screenPoint, out RaycastHit hit) {
		var ray = camera.ScreenPointToRay(screenPoint);
		return Physics.Raycast(ray, out hit, 500, layerMask);
	}

	private GameObject GetHit() {
		RaycastHit hit;
		bool raycastHit = Raycast(Input.mousePosition, out hit);

		if (raycastHit) {
			var gameObject = hit.collider.gameObject;
			return gameObject;
		}

		return null;
	}

	/// <summary>
	/// Example: a release at 1.0 and a press at 1.3 give 0.3, under 0.4, so a double tap is still
	/// possible.
	/// </summary>
	private bool IsWaitingForDoubleTap() {
		return currentTime - lastClickedTime < doubleTapDelay;
	}

	public void SetTutorialManager(TutorialManager tutorialManager) {
		this.tutorialManager = tutorialManager;
	}

	public void Update() {
		currentTime += Time.unscaledDeltaTime;

		// No input is handled while a game action is queued or a menu blocks game input.
		if (!gameLogic.HasNoQueuedAction() || menuSystems.IsBlockingGameInput()) {
			return;
		}

		var board = gameLogic.GetBoard(gameLogic.GetTurnSide());

		if (board == null) {
			return;
		}

		if (Input.GetMouseButtonDown(0)) {
			var hit = GetHit();

			if (hit) {
				OnMouseDown(hit);
				lastDownTime = Time.time;
				downObject = hit;
			}
		} else if (Input.GetMouseButtonUp(0)) {
			var gameObject = GetHit();

			// A release counts as a double click only on the same object as the previous release,
			// within the delay, and when OnDoubleClick accepts it. Clearing lastClicked keeps a
			// third tap from counting again.
			if (gameObject && IsWaitingForDoubleTap() && gameObject == lastClicked &&
				OnDoubleClick(gameObject)) {
				lastClicked = null;
				return;
			}

			OnMouseUp(gameObject);
			tapSelected = false;
			lastClickedTime = currentTime;
			lastClicked = gameObject;
		} else if (Input.GetMouseButton(0)) {
			var gameObject = GetHit();
			OnMouseOver(gameObject);
		}

		// Runs on every held frame, including the press frame and alongside OnMouseOver.
		if (Input.GetMouseButton(0)) {
			var gameObject = GetHit();
			if (gameObject) {
				OnMouseIsDown(gameObject);
			}
		}

		if (Input.GetMouseButton(1)) {
			var gameObject = GetHit();
			if (gameObject) {
				OnRightMouseIsDown(gameObject);
			}
		}
	}

	/// <summary>
	/// The hit collider is taken as a child of its grid slot, so the parent is returned, or null
	/// when there is none.
	/// </summary>
	private GameObject GetGridSlotGameObject(GameObject gameObject) {
		return gameObject && gameObject.transform && gameObject.transform.parent ? gameObject.transform.parent.gameObject : null;
	}

	private void OnMouseDown(GameObject gameObject) {
		GameObject gridSlot = GetGridSlotGameObject(gameObject);

		if (levelEditorState.enabled) {
			if (!(Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))) {
				levelEditorState.EditorSelect(gridSlot);
			}

			return;
		}

		if (gameLogic.gameRoundValues.replay) {
			return;
		}

		// The reinforce button only reacts with the settings, debug settings and end-game menus
		// closed. A tutorial modal blocks it unless that modal requires a reinforce.
		if (gameObject.tag == "ReinforcementButton" &&
			!menuSystems.SettingsMenu.IsOpen() &&
			!menuSystems.DebugSettingsMenu.IsOpen() &&
			!menuSystems.EndGameSwipe.IsOpen()) {
			if (tutorialManager != null && tutorialManager.IsShowingModal() && !tutorialManager.MustReinforce()) {
				return;
			}

			if (!gameLogic.CanPressReinforce()) {
				gameLogic.gameStats.numInvalidReinforce++;
				Effects.PlayEffectInChildren(gameObject, "ReinforceInvalid");
				return;
			}

			Effects.PlayEffectInChildren(gameObject, "Reinforce");
			commander.Reinforce(gameLogic.GetTurnSide());
			return;
		}

		Vector2i boardPosition;

		// Ctrl-click kills the unit under the cursor, looking at the enemy board first and then
		// the player board.
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
			Board board;

			if (UnitGridViewUtils.GetBoardPosition(gameViews.enemyBoardView, gridSlot, out boardPosition)) {
				board = gameLogic.enemyBoard;
			} else {
				UnitGridViewUtils.GetBoardPosition(gameViews.playerBoardView, gridSlot, out boardPosition);
				board = gameLogic.playerBoard;
			}

			var unit = board.GetUnit(boardPosition);

			if (unit) {
				commander.KillUnit(unit.id, board.side);
			}

			return;
		}

		// When the player cannot act, a tap on one of their own units is reported to the tutorial
		// as spam input.
		if (!gameLogic.CanPlayerReasonablyDoActions() && (tutorialManager == null || !tutorialManager.IsShowingModal())) {
			if (UnitGridViewUtils.GetBoardPosition(gameViews.GetBoardView(Side.Player), gridSlot, out boardPosition)) {
				var unit = gameLogic.GetBoard(Side.Player).GetUnit(boardPosition);

				if (unit) {
					SPLogger.LogDebug("spam input");
					TutorialEvents.OnSpamInput();
				}
			}

			return;
		}

		if (UnitGridViewUtils.GetBoardPosition(gameViews.GetBoardView(gameLogic.GetTurnSide()), gridSlot, out boardPosition)) {
			var board = gameLogic.GetBoard(gameLogic.GetTurnSide());
			var unit = board.GetUnit(boardPosition);

			if (unit) {
				// A tap on a unit that is not last in its column, made within the double-tap
				// window, is left for deletion and does not select.
				bool isDoubleClick =
					!ReferenceEquals(board.GetLastUnitInColumn(unit.GetPosition().x), unit) &&
					IsWaitingForDoubleTap();

				if (gameLogic.CanPlayerReasonablyDoActions() && !isDoubleClick && board.selection.selectedUnit == null) {
					tapSelected = commander.Select(unit.id, gameLogic.GetTurnSide());
				}
			} else {
				tapSelected = false;
			}
		}
	}

	private void OnMouseUp(GameObject gameObject) {
		didSqueezeDelete = false;
		GameObject gridSlot = GetGridSlotGameObject(gameObject);

		if (levelEditorState.enabled) {
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
				levelEditorState.EditorDropTile(gridSlot);
			} else {
				levelEditorState.EditorDropUnit(gridSlot);
			}

			return;
		}

		if (gameLogic.gameRoundValues.replay) {
			return;
		}

		var board = gameLogic.GetBoard(gameLogic.GetTurnSide());

		// A quick tap (release on the pressed object within 0.2 seconds of a press that selected)
		// goes to gameViews.Up. A held selection over a different slot is dropped there.
		if (tapSelected && gameObject == downObject && (Time.time - lastDownTime) < 0.20f) {
			gameViews.Up();
		} else if (board.selection.targetUnitGridSlot &&
				   board.selection.selectedUnit.GetPosition() != board.selection.targetUnitGridSlot.position) {
			commander.DropUnit(board.selection.targetUnitGridSlot.position, gameLogic.GetTurnSide());
		} else if (board.selection.selectedUnit) {
			// A target that differs from the unit's position, has x of 0 or more and is not zero
			// counts as a failed drop on a full column; anything else counts as a cancelled move.
			bool dropAttempt = board.selection.selectedUnit.GetPosition() != board.selection.targetPosition &&
							   board.selection.targetPosition.x >= 0 &&
							   board.selection.targetPosition != Vector2i.Zero;
			if (dropAttempt) {
				gameLogic.gameStats.numInvalidDropsOnFullColumn++;
			} else {
				gameLogic.gameStats.numCancelledMoves++;
			}

			commander.Deselect(gameLogic.GetTurnSide());
		}
	}

	private void OnMouseOver(GameObject gameObject) {
		GameObject gridSlot = GetGridSlotGameObject(gameObject);

		if (levelEditorState.enabled) {
			levelEditorState.EditorOver(gridSlot);
		} else if (!gameLogic.gameRoundValues.replay) {
			gameViews.Over(gridSlot, gameLogic.GetTurnSide());
		}
	}

	private void OnMouseIsDown(GameObject gameObject) {
		GameObject gridSlot = GetGridSlotGameObject(gameObject);

		if (levelEditorState.enabled) {
			bool isUnitEdit = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			bool isLeft = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
			bool isRight = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

			if (isUnitEdit) {
				levelEditorState.PaintUnit(gridSlot, true);
			} else if (isLeft && isRight) {
				levelEditorState.PaintTile(gridSlot);
			} else if (isLeft) {
				levelEditorState.PaintUnit(gridSlot, false);
			}
		} else if (!didSqueezeDelete && !gameLogic.gameRoundValues.replay && Input.touchCount > 0) {
			if (Input.GetTouch(0).pressure > 5f) {
				OnDoubleClick(gameObject);
				didSqueezeDelete = true;
			}
		}
	}

	private void OnRightMouseIsDown(GameObject gameObject) {
		GameObject gridSlot = GetGridSlotGameObject(gameObject);

		if (levelEditorState.enabled) {
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
				levelEditorState.RemoveTile(gridSlot);
			} else {
				levelEditorState.RemoveUnit(gridSlot);
			}
		}
	}


	/// <summary>
	/// Deletes the turn side's unit under the cursor. It returns true whenever the slot maps to a
	/// board position, even an empty one, so Update treats the release as handled.
	/// </summary>
	private bool OnDoubleClick(GameObject gameObject) {
		GameObject gridSlot = GetGridSlotGameObject(gameObject);

		if (levelEditorState.enabled) {
			return false;
		}

		if (gameLogic.gameRoundValues.replay) {
			return false;
		}

		Vector2i boardPosition;

		if (UnitGridViewUtils.GetBoardPosition(gameViews.GetBoardView(gameLogic.GetTurnSide()), gridSlot, out boardPosition)) {
			var board = gameLogic.GetBoard(gameLogic.GetTurnSide());
			var unit = board.GetUnit(boardPosition);

			if (unit) {
				commander.Delete(unit.id, gameLogic.GetTurnSide());
			}

			return true;
		}

		return false;
	}
}
