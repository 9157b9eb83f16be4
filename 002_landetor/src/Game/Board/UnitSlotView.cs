/*
 * Builds and maintains the scene objects for one cell of a board's unit grid. These are a parent
 * "GridSlot" object placed through the board's coordinate converter, a background tile chosen from
 * the slot's state, an optional level-editor highlight and, on the last row only, a column
 * selection marker. The constructor creates all of this; Update then runs each frame to recheck
 * the tile type, refresh the editor highlight, drive the selection marker and resize the collider.
 * FixedUpdate spawns a pulse effect on affected tiles, and the static Lerp is shared with the
 * selection marker for its fade.
 */
using System;
using landetor.Client.Data;
using landetor.Common;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Game.Board
{
    public class UnitSlotView
    {
        /// <summary>
        /// Records which background prefab is currently shown; None is only the initial state, so
        /// the first InitTile always instantiates a tile.
        /// </summary>
        private enum VisibleTile
        {
            Empty,
            Void,
            BlockerVoid,
            Spawner,
            None
        }
        private VisibleTile visibleTile = VisibleTile.None;
        private readonly GameViewSetup gameViewSetup;
        private readonly landetor.GameLogic.Board.UnitGridSlot unitGridSlot;
        private readonly BoardView boardView;
        public GameObject gameObject;
        private GameObject background;
        private GameObject editorSelection;
        private UnitGridSlotSelectionMarker selectionMarker;
        private readonly TweakValues tweakValues;

        public UnitSlotView(
            BoardView boardView,
            landetor.GameLogic.Board.UnitGridSlot unitGridSlot,
            GameViewSetup gameViewSetup,
            TweakValues tweakValues)
        {
            this.boardView = boardView;
            this.gameViewSetup = gameViewSetup;
            this.unitGridSlot = unitGridSlot;
            this.tweakValues = tweakValues;
            this.Instantiate();
        }

        public void Destroy()
        {
            GameObject.Destroy(this.gameObject);
            this.gameObject = null;
        }

        /// <summary>
        /// Returns true only on an actual change, so callers instantiate a new tile once per
        /// transition instead of every frame.
        /// </summary>
        private bool ChangeTileType(VisibleTile newVisibleTile)
        {
            if (this.visibleTile != newVisibleTile)
            {
                this.visibleTile = newVisibleTile;
                return true;
            }
            return false;
        }

        private void InitTile()
        {
            // The order of checks sets priority: void, then blocker void, then spawner, then
            // empty.
            if (unitGridSlot.IsVoid())
            {
                if (ChangeTileType(VisibleTile.Void))
                {
                    InstantiateTile(this.gameViewSetup.tileVoid, "Void");
                }
            }
            else if (unitGridSlot.definition.isBlockerVoid)
            {
                if (ChangeTileType(VisibleTile.BlockerVoid))
                {
                    InstantiateTile(this.gameViewSetup.tileBlockerVoid, "BlockerVoid");
                }
            }
            else if (unitGridSlot.spawner != null)
            {
                if (ChangeTileType(VisibleTile.Spawner))
                {
                    // A spawner definition's override prefab takes precedence over the default
                    // spawn tile.
                    GameObject prefab = unitGridSlot.spawner.definition.overridePrefab ?
                        unitGridSlot.spawner.definition.overridePrefab : gameViewSetup.tileSpawn;
                    InstantiateTile(prefab, "Spawner");
                    background.GetComponent<SpawnerView>().Init(unitGridSlot.spawner);
                }

                // Unlike the tile swap above, this sizing runs on every InitTile call for as long
                // as the slot has a spawner.
                landetor.GameLogic.Board.Definition.UnitSpawnWeight[] spawnWeights = unitGridSlot.definition.spawner.units;
                landetor.GameLogic.Core.Vector2i spawnSize = new landetor.GameLogic.Core.Vector2i(1,1);
                if (spawnWeights.Length > 0)
                {
                    var overrideUnitType = spawnWeights[0].unitType;
                    if (overrideUnitType != null)
                    {
                        // Only the first spawn weight's unit type decides the footprint; with no
                        // weights or a null type the footprint stays 1×1.
                        spawnSize = UnitCalculator.GetSpawnSize(overrideUnitType);
                    }
                }
                // Shifts and scales the tile so it covers the spawned unit's footprint, growing
                // right and down from this cell; for example, size (2,2) gives position (0.5,
                // -0.5) and scale (2, 2).
                Vector3 backgroundPos = new Vector3((spawnSize.x - 1) / 2.0F, - ((spawnSize.y - 1) / 2.0F), 0);

                background.transform.FindChild("Tile").localPosition = backgroundPos;
                background.transform.FindChild("Tile").localScale = new Vector3(spawnSize.x, spawnSize.y, 1);
            }
            else
            {
                if (ChangeTileType(VisibleTile.Empty))
                {
                    InstantiateTile(this.gameViewSetup.tileBackground, "Empty");
                }
            }
        }

        private void UpdateEditorSelection()
        {
            if (boardView.levelEditorState.enabled)
            {
                // Created the first time the editor is found enabled, and kept after that.
                if (!editorSelection)
                {
                    editorSelection = (GameObject)GameObject.Instantiate(
                        gameViewSetup.tileEditorSelection,
                        new Vector3(0, 0, 0),
                        Quaternion.Euler(new Vector3(90, 0, 0)));
                    editorSelection.transform.SetParent(this.gameObject.transform, false);
                    editorSelection.transform.localScale = new Vector3(tweakValues.gridSpacingX, tweakValues.gridSpacingY, 1);
                }

                bool hover = boardView.levelEditorState.IsHoverPosition(
                    boardView.board.side,
                    unitGridSlot.position);
                bool selected = boardView.levelEditorState.IsSelectionPosition(
                    boardView.board.side,
                    unitGridSlot.position);

                // Selected and hovered together get their own color; when neither holds, the
                // highlight is just deactivated below and its color left as is.
                if (selected && hover)
                {
                    Common.RenderUtil.ColorSpriteChildren(editorSelection, gameViewSetup.editorSelectionHoverColor);
                }
                else if (selected)
                {
                    Common.RenderUtil.ColorSpriteChildren(editorSelection, gameViewSetup.editorSelectionColor);
                }
                else if (hover)
                {
                    Common.RenderUtil.ColorSpriteChildren(editorSelection, gameViewSetup.editorHoverColor);
                }

                editorSelection.SetActive(selected || hover);
            }
        }

        public void Update(BoardSelection selection, BoardHints hints)
        {
            // InitTile runs every frame so the background follows changes in the slot's state,
            // while ChangeTileType keeps the prefab from being rebuilt needlessly.
            InitTile();
            UpdateEditorSelection();
            // Only the last-row slot owns a marker, and it is given this slot's column.
            if (this.selectionMarker != null)
            {
                this.selectionMarker.Update(selection, unitGridSlot.position.x);
            }
            if (background)
            {
                BoxCollider boxCollider = background.GetComponent<BoxCollider>();
                if (boxCollider)
                {
                    // An occupied slot gets a deeper collider, 0.6 against 0.2 along z; x and y
                    // always match the grid spacing.
                    if (unitGridSlot.unit != null)
                    {
                        boxCollider.size = new Vector3(tweakValues.gridSpacingX, tweakValues.gridSpacingY, 0.6f);
                    }
                    else
                    {
                        boxCollider.size = new Vector3(tweakValues.gridSpacingX, tweakValues.gridSpacingY, 0.2f);
                    }
                }
            }
        }

        public void FixedUpdate()
        {
            // Instantiates a new pulse effect, parented to this slot, on every fixed step for
            // which the board reports this tile as affected.
            if (boardView.board.IsTileAffected(unitGridSlot.position))
            {
                var affectedPulseEffect = (GameObject)GameObject.Instantiate(
                gameViewSetup.tileAffectedEffect,
                new Vector3(0, 0, 0),
                Quaternion.Euler(new Vector3(90, 0, 0)));
                affectedPulseEffect.transform.SetParent(this.gameObject.transform, false);
                affectedPulseEffect.transform.localScale = new Vector3(tweakValues.gridSpacingX, tweakValues.gridSpacingY, 1);
            }
        }

        /// <summary>
        /// Moves source toward destination by at most speed and snaps to destination once within
        /// speed, so the result never overshoots; for example, source 0.5, destination 1 and speed
        /// 0.2 give 0.7, while source 0.9 gives exactly 1.
        /// </summary>
        public static float Lerp(float source, float destination, float speed = 0.04F)
        {
            if (source < destination - speed)
            {
                source += speed;
            }
            else if (source > destination + speed)
            {
                source -= speed;
            }
            else
            {
                source = destination;
            }
            return source;
        }

        private void InstantiateTile(GameObject prefab, string name)
        {
            if (background)
            {
                // Destroying the GameObject does not free material instances created through
                // renderer.materials, so each one is destroyed explicitly before the old
                // background goes.
                Renderer renderer = background.GetComponent<Renderer>();
                if (renderer)
                {
                    // Destroy dynamic material instances (WEIRD, but fixed memory leak)
                    Material[] materials = renderer.materials;

                    for (int i = 0; i < materials.Length; i++)
                    {
                        Material mat = materials[i];
                        Material.DestroyImmediate(mat);
                    }
                }

                // Destroy background asset
                GameObject.Destroy(background);
            }

            background = (GameObject)GameObject.Instantiate(
                prefab,
                new Vector3(0, 0, 0),
                Quaternion.Euler(new Vector3(90, 0, 0)));

            // The name records the tile kind next to the prefab's own name so it can be identified
            // in the hierarchy.
            background.name = "Background: " + name + " - " + background.name;
            // Passing false for worldPositionStays keeps the prefab's local placement relative to
            // the slot.
            background.transform.SetParent(this.gameObject.transform, false);
        }

        private void Instantiate()
        {
            this.gameObject = new GameObject();
            this.gameObject.name = "GridSlot";
            
            this.InitTile();

            // Only the slot in the last row gets a marker, so each column has exactly one, sized
            // to the grid's full height.
            if (this.unitGridSlot.position.y == this.unitGridSlot.unitGrid.size.y - 1)
            {
                this.selectionMarker = new UnitGridSlotSelectionMarker(
                    gameViewSetup,
                    this.gameObject.transform,
                    this.unitGridSlot.unitGrid.size.y);
            }
            
            // The position is assigned as local before parenting with worldPositionStays false, so
            // the converted board coordinates become the offset within the grid object.
            Vector3 boardSpace = boardView.coordinateConverter.BoardToWorld(this.unitGridSlot.position, boardView.board.side);
            this.gameObject.transform.localPosition = boardSpace;
            this.gameObject.transform.SetParent(boardView.gridGameObject.transform, false);
        }
    }
}
