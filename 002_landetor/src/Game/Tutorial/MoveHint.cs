/*
 * Runs the tutorial's forced-move hint on the player board. Show stores a ForcedMove and creates a
 * ForcedMoveComponent under root on first use. It works out which move or reinforcement to point
 * at, enlarges the involved slot views and turns on the vignette highlight. For dynamic and
 * super-dynamic moves it overwrites the passed move's positions and type. Hide undoes the scaling
 * and vignette exemptions, removes the tile highlight by the id AddHighlights stored, can play a
 * success effect, and clears the move. forceHighlight, with fixed position and size, is reported
 * through the GetForcedHighlight methods.
 */
using System.Collections.Generic;
using TeltaRex.Core.Logging;
using landetor.Common;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.Match;
using landetor.GameLogic.Replay;
using landetor.Menu;
using UnityEngine;

namespace landetor.Game.Tutorial{

public class MoveHint {
    private readonly MenuSetup menuSetup;
    private readonly Transform root;

    private readonly GameLogic.GameLogic gameLogic;
    private readonly GameViews gameViews;
    private ForcedMoveComponent forcedMoveComponent;
    /// <summary>
    /// Passed by reference to AddTileHighlight and later given to RemoveTileHighlight in Hide.
    /// </summary>
    private int highlightId;

    private ForcedMove forcedMove;

    private bool showing = false;

    private Vector2 hlSize = new Vector2(650, 650);
    private Vector2 hlPos = new Vector2(0, -758);
    /// <summary>
    /// Reset at each Show and set true only when a super-dynamic hint falls back to reinforcing.
    /// </summary>
    private bool forceHighlight = false;

    public MoveHint(MenuSetup menuSetup, Transform root, GameLogic.GameLogic gameLogic, GameViews gameViews) {
        this.menuSetup = menuSetup;
        this.root = root;
        this.gameLogic = gameLogic;
        this.gameViews = gameViews;
    }

    public bool IsShowing() {
        return showing;
    }

    /// <summary>
    /// Needs a current forced move, set by Show and cleared by Hide. Deselecting grows the source
    /// slot to 1.5, and selecting restores it.
    /// </summary>
    public void SetUnitSelected(bool selected) {
        if (forcedMove.type == ForcedMove.Type.Move && forcedMoveComponent) {
            forcedMoveComponent.SetUnitSelected(selected);
            gameViews.playerBoardView.GetUnitSlotView(forcedMove.fromPosition).gameObject.transform.localScale = selected ? Vector3.one : new Vector3(1.5f, 1.5f, 1.5f);
        }
    }

    public void Show(ForcedMove forcedMove, bool onlyHint) {
        showing = true;

        this.forcedMove = forcedMove;
        // Created once and reused; Hide only deactivates it, and Destroy removes it.
        if (!forcedMoveComponent) {
            forcedMoveComponent = RenderUtil.InstantiatePrefab<ForcedMoveComponent>(menuSetup.forcedMove, root, -1);
        }
        // With onlyHint the marker stays hidden, but slot scaling and tile highlights still run.
        forcedMoveComponent.gameObject.SetActive(!onlyHint);

        CoordinateConverter converter = new CoordinateConverter(gameLogic.playerBoard, gameLogic.enemyBoard);
        forcedMoveComponent.SetShowDelete(forcedMove.type == ForcedMove.Type.Delete);
        forceHighlight = false;

        // Dynamic variants take this branch whatever their stored type, so Delete and Reinforce
        // are reached only when neither dynamic flag is set.
        if (forcedMove.type == ForcedMove.Type.Move || forcedMove.superDynamicMoves > 0 || forcedMove.dynamic) {
            List<TileHighlightConfig> highlights = forcedMove.highlightedTiles;

            // Super-dynamic takes precedence over the dynamic flag.
            if (forcedMove.superDynamicMoves > 0) {
                highlights = new List<TileHighlightConfig>();
                ScoredMoveSetGenerator generator = new ScoredMoveSetGenerator(gameLogic.playerBoard, gameLogic, true, false);
                ScoredMoveSet best = generator.CalculateBestMoveSet(forcedMove.superDynamicMoves);

                // Only a positive-scoring set is used, and its first move becomes the shown move.
                if (best != null && best.score > 0) {
                    forcedMove.fromPosition = best.moves[0].pos;
                    forcedMove.toPosition = best.moves[0].target;

                    // Example with target (3,5): (3,5) is weak and (3,4) strong. (3,3) stays
                    // strong if it holds a unit of the moving type; otherwise the third cell
                    // becomes (3,6), which is weak because 5 < 6.
                    highlights.Add(new TileHighlightConfig{pos = forcedMove.toPosition, weak = true});
                    highlights.Add(new TileHighlightConfig{pos = new Vector2i(forcedMove.toPosition.x, forcedMove.toPosition.y - 1), weak = false});

                    Vector2i check = new Vector2i(forcedMove.toPosition.x, forcedMove.toPosition.y - 2);
                    Unit unitThere = gameLogic.playerBoard.GetUnit(check);
                    if(unitThere == null || unitThere.type != gameLogic.playerBoard.GetUnit(forcedMove.fromPosition).type) { // Does not work if unit is moved from top
                        check.y = forcedMove.toPosition.y + 1;
                    }

                    highlights.Add(new TileHighlightConfig {pos = check, weak = forcedMove.toPosition.y < check.y});

                    forcedMove.type = ForcedMove.Type.Move;
                } else if (gameLogic.GetNumberOfReinforcements(Side.Player) > 0) {
                    forcedMove.type = ForcedMove.Type.Reinforce;
                    forcedMoveComponent.SetReinforce(gameViews.playerBoardView.GetBaselinePresenter().GetHero());
                    this.forceHighlight = true;
                }
            } else if (forcedMove.dynamic) {
                // Looks for the first swap that makes a match, and then requires at least three
                // reinforcements as the fallback.
                MatchFinder finder = gameLogic.GetMatcher().GetFinder();
                MatchGrid grid = new MatchGrid(gameLogic.playerBoard.unitGrid);
                bool hasMove = finder.GetFirstMoveThatMatches(grid, out forcedMove.fromPosition, out forcedMove.toPosition);
                bool enoughReinforcements = gameLogic.GetNumberOfReinforcements(Side.Player) >= 3;

                if(!hasMove && !enoughReinforcements) {
                    SPLogger.LogWarning("couldnt find a possible move that creates a match and pool<3 in dynamic move tutorial, bailing");
                    // Returns with nothing scaled or highlighted; showing stays true and
                    // forcedMove keeps the passed move.
                    forcedMoveComponent.gameObject.SetActive(false);
                    return;
                }
                if (hasMove) {
                    highlights = new List<TileHighlightConfig>();

                    // Applies the swap to the grid so FindMatches sees the result, searching only
                    // the target's column.
                    grid.Swap(forcedMove.fromPosition, forcedMove.toPosition);
                    List<Match> matches = finder.FindMatches(grid, forcedMove.toPosition.x);
                    if (matches.Count > 0) {
                        for (int i = 0; i < matches[0].coordsInvolved.Count; i++) {
                            // Cells are weak when only hinting, and the target cell is always
                            // weak.
                            highlights.Add(new TileHighlightConfig {pos = matches[0].coordsInvolved[i], weak = onlyHint || matches[0].coordsInvolved[i] == forcedMove.toPosition});
                        }
                    }

                    forcedMove.type = ForcedMove.Type.Move;
                } else {
                    // Unlike the super-dynamic fallback, this leaves forceHighlight false.
                    forcedMove.type = ForcedMove.Type.Reinforce;
                    forcedMoveComponent.SetReinforce(gameViews.playerBoardView.GetBaselinePresenter().GetHero());
                }

            }

            if (forcedMove.type == ForcedMove.Type.Move) {
                forcedMoveComponent.SetPositions(
                    converter.BoardToWorld(forcedMove.fromPosition, Side.Player) + new Vector3(0f, 0f, -1f),
                    converter.BoardToWorld(forcedMove.toPosition, Side.Player) + new Vector3(0f, 0f, 0f)
                );
            }

            // Runs for every outcome of this branch, reinforce included, at whatever positions the
            // move holds.
            gameViews.playerBoardView.GetUnitSlotView(forcedMove.fromPosition).gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            gameViews.playerBoardView.GetUnitSlotView(forcedMove.toPosition).gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

            // AddHighlights does nothing beyond enabling the vignette when the type became
            // Reinforce.
            AddHighlights(highlights);
        } else if (forcedMove.type == ForcedMove.Type.Delete) {
            // The delete circle was already switched on above from the Delete type.
            forcedMoveComponent.SetDismiss(
                converter.BoardToWorld(forcedMove.fromPosition, Side.Player) + new Vector3(0f, 0f, -1f)
            );
            AddHighlights(forcedMove.highlightedTiles);
        } else if (forcedMove.type == ForcedMove.Type.Reinforce) {
            // Plain reinforce hints highlight only the hero's button, with no tile highlights.
            gameViews.SetVignetteHighlightEnabled(true);
            forcedMoveComponent.SetReinforce(gameViews.playerBoardView.GetBaselinePresenter().GetHero());
        }


    }

    /// <summary>
    /// The moving unit and every highlighted unit are exempted from the vignette. The highlight's
    /// element comes from the last highlighted unit other than the moving one, falling back to the
    /// moving unit's own. Nothing is registered without a source unit or with an empty list.
    /// </summary>
    private void AddHighlights(List<TileHighlightConfig> highlights) {
        gameViews.SetVignetteHighlightEnabled(true);
        if (forcedMove.type != ForcedMove.Type.Reinforce) {
            Unit unit = gameLogic.playerBoard.GetUnit(forcedMove.fromPosition);
            if (unit != null) {
                UnitElement element = unit.type.data.element;
                gameViews.GetUnitView(unit).SetIgnoreVignette(true, true);
                if (highlights != null && highlights.Count > 0) {
                    for (int i = 0; i < highlights.Count; i++) {
                        Unit otherUnit = gameLogic.playerBoard.GetUnit(highlights[i].pos);
                        if (otherUnit != null) {
                            gameViews.GetUnitView(otherUnit).SetIgnoreVignette(true, false);
                            if(otherUnit != unit) {
                                element = otherUnit.type.data.element;
                            }
                        }
                    }
                    ViewEvents.AddTileHighlight(element, highlights, Side.Player, true, ref highlightId);
                }
            }
        }
    }

    /// <summary>
    /// Vignette and highlight removal always run. Scale and exemption resets need a stored move, so
    /// calling Hide twice is harmless.
    /// </summary>
    public void Hide(bool playSuccessEffect = false) {
        showing = false;
        gameViews.SetVignetteHighlightEnabled(false);
        ViewEvents.RemoveTileHighlight(highlightId, 0.5f);
        if (forcedMove != null) {
          // Clears the exemption only for whatever unit now occupies the target cell.
          Unit unit = gameLogic.playerBoard.GetUnit(forcedMove.toPosition);
          if (unit) {
            UnitView unitView = gameViews.GetUnitView(unit);
            if (unitView != null) {
              unitView.SetIgnoreVignette(false, false);
            }
          }

          if (gameViews.playerBoardView != null) {
            // Reset sizes
            gameViews.playerBoardView.GetUnitSlotView(forcedMove.fromPosition).gameObject.transform.localScale = Vector3.one;
            gameViews.playerBoardView.GetUnitSlotView(forcedMove.toPosition).gameObject.transform.localScale = Vector3.one;
          }
        }

        if (forcedMoveComponent) {
            forcedMoveComponent.Hide();
        }

        if (playSuccessEffect && forcedMove != null) {
            List<Vector2i> effectPositions = new List<Vector2i>();
            MatchFinder finder = gameLogic.GetMatcher().GetFinder();
            MatchGrid grid = new MatchGrid(gameLogic.playerBoard.unitGrid);
            // Reads the current board in the target's column; with no match, only the target cell
            // gets the effect.
            List<Match> matches = finder.FindMatches(grid, forcedMove.toPosition.x);
            if (matches.Count > 0) {
                effectPositions = matches[0].coordsInvolved;
            } else {
                effectPositions.Add(forcedMove.toPosition);
            }
            ViewEvents.AddTileSuccess(UnitElement.NONE, effectPositions, Side.Player, 0.27f);
        }

        // After this, GetForcedMove returns null and SetUnitSelected must not be called.
        forcedMove = null;
    }

    public void Destroy() {
        if (forcedMoveComponent) {
            // The field keeps its reference, and Unity treats the destroyed component as false.
            Object.Destroy(forcedMoveComponent.gameObject);
        }
    }

    /// <summary>
    /// The out value is always the fixed position; the return value tells whether to use it.
    /// </summary>
    public bool GetForcedHighlightPosition(out Vector2 pos) {
        pos = hlPos;
        return forceHighlight;
    }

    /// <summary>
    /// The size is always assigned; only the return value depends on forceHighlight.
    /// </summary>
    public bool GetForcedHighlightSize(out Vector2 size) {
        size = hlSize;
        return forceHighlight;
    }

    public ForcedMove GetForcedMove() {
        return forcedMove;
    }
}

}
