/*
 * Callbacks a level editor raises while a level is edited, each scoped to a board Side. They cover
 * painting, removing and moving units and tiles, stepping between waves, starting a level and
 * refreshing. Tiles are addressed by index and units by grid position, and the paired Set and Get
 * methods replace or read a wave item or tile at a selected index.
 */
using landetor.GameLogic;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor
{
    public interface LevelEditorStateListener
    {
        void OnPaintTile(Side side, int fromIndex, int toIndex);
        WaveItem OnPaintUnit(Side side, Vector2i position, bool usingUnitType, int selectedItemIndex);
        void OnRemoveUnit(Side side, Vector2i position);
        void OnRemoveTile(Side side, Vector2i position);
        void OnMoveItem(Side side, Vector2i @from, Vector2i to);
        void OnMoveTile(Side side, int fromIndex, int toIndex);
        void OnPreviousWave();
        void OnNextWave();
        void OnStartLevel(Level level);
        void OnRefresh();

        WaveItem SetItem(Side side, int selectedItemIndex, WaveItem waveItem);
        WaveItem GetItem(Side side, int selectedItemIndex);

        void SetTile(Side side, int selectedItemIndex, GridSlotDefinition tile);
        GridSlotDefinition GetTile(Side side, int selectedItemIndex);
    }
}
