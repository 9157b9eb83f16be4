/*
 * Shows a tutorial popup pointing at units the player can move. Show takes the last unit in each
 * column of the player board if it is movable, not charging an attack and not a wall. It
 * highlights those squares, lifts their views out of the vignette, and picks one of five messages.
 * Hide undoes the highlight and vignette changes and destroys this object. Hide relies on the
 * views and highlight id stored by Show, so Show must run first.
 */
using System.Collections.Generic;
using landetor.Assets.Source;
using landetor.Assets.Source.Ui;
using landetor.Common;
using landetor.Game;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Game.Tutorial {
    public class DynamicMoveTutorial : MonoBehaviour {
        public Transform circles;
        public GameObject tutorialPopupPrefab;
        public Canvas canvas;
        public Vector3 dialogPosition;
        [Multiline(4)] public string unitsBehindMessage;
        [Multiline(4)] public string unitsBehindReinforceMessage;
        [Multiline(4)] public string attackingUnitReinforceMessage;
        [Multiline(4)] public string attackingUnitMessage;
        [Multiline(4)] public string reinforceMessage;

        /// <summary>
        /// Highlight handle written by AddTileHighlight through ref and passed back to
        /// RemoveTileHighlight in Hide.
        /// </summary>
        int id;

        List<Unit> units = new List<Unit>();
        GameViews gameViews;
        TutorialPopup tutorialPopup;

        List<Unit> GetUnits(GameLogic.Board.Board playerBoard) {
            List<Unit> units = new List<Unit>();
            for (int i = 0; i < playerBoard.unitGrid.size.x; i++) {
                Unit unit = playerBoard.GetLastUnitInColumn(i);
                if (unit && unit.IsMovable() && !unit.IsChargingAttack() && !unit.IsWall()) {
                    units.Add(unit);
                }
            }

            return units;
        }

        public void Hide() {
            gameViews.SetVignetteHighlightEnabled(false);
            ViewEvents.RemoveTileHighlight(id, 0);
            // Unity's Destroy takes effect after the current frame, so the loop below still runs.
            Destroy(gameObject);

            foreach (Unit unit in units) {
                // Restores each unit highlighted by Show to normal vignette handling.
                gameViews.GetUnitView(unit).SetIgnoreVignette(false, false);
            }
        }

        public void Show(GameLogic.Board.Board playerBoard, GameViews gameViews, bool canReinforce, bool isAttackingUnit) {
            this.gameViews = gameViews;
            units = GetUnits(playerBoard);
            bool hasUnits = units.Count > 0;

            // Every circle marker is hidden here, and none is turned back on.
            for (int i = 0; i < circles.childCount; i++) {
                circles.GetChild(i).gameObject.SetActive(false);
            }

            List<TileHighlightConfig> tiles = new List<TileHighlightConfig>();
            foreach (Unit unit in units) {
                tiles.Add(new TileHighlightConfig() {
                    pos = unit.GetPosition(),
                    weak = true
                });

                gameViews.GetUnitView(unit).SetIgnoreVignette(true, true);
            }

            gameViews.SetVignetteHighlightEnabled(true);
            ViewEvents.AddTileHighlight(UnitElement.NONE, tiles, Side.Player, true, ref id);

            string message;
            // With no movable units the reinforce message is shown, whatever the flags say.
            // Otherwise the attacking and reinforce flags select among the other four messages.
            if (!hasUnits) {
                message = reinforceMessage;
            } else if (isAttackingUnit) {
                if (canReinforce) {
                    message = attackingUnitReinforceMessage;
                } else {
                    message = attackingUnitMessage;
                }
            } else if (canReinforce) {
                message = unitsBehindReinforceMessage;
            } else {
                message = unitsBehindMessage;
            }

            tutorialPopup = RenderUtil.InstantiatePrefab<TutorialPopup>(tutorialPopupPrefab, canvas.transform, -1);
            tutorialPopup.Init(new Dialog(message, dialogPosition, false), GameLogic.MetaTutorial.StingerPosition.None);
        }
    }
}
