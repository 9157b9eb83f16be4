using System;
using landetor.GameLogic;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;

namespace landetor
{
	/// <summary>
	/// The level editor's store: the level being played, edited in memory. Units are the items of
	/// the wave the boards show (one wave per turn, per side) and tiles the slots of each side's
	/// grid definition. The boards show a wave again through the editor state.
	/// </summary>
	public class LevelEditorWaves : LevelEditorStateListener
	{
		private readonly LevelEditorState editorState;
		private Level level;
		private int wave;

		public LevelEditorWaves(LevelEditorState editorState)
		{
			this.editorState = editorState;
		}

		private GridDefinition GetGrid(Side side)
		{
			return side == Side.Player ? level.gridDefinition : level.enemyGridDefinition;
		}

		/// <summary>
		/// The shown wave of a side; with create, missing waves up to it are added empty.
		/// </summary>
		private Wave GetWave(Side side, bool create)
		{
			GridDefinition grid = GetGrid(side);
			while (create && grid.waves.Count <= wave)
			{
				grid.waves.Add(new Wave(grid.sizeX, grid.sizeY));
			}
			return wave < grid.waves.Count ? grid.waves[wave] : null;
		}

		/// <summary>
		/// Tiles are changed in place, since the board's slots hold the definitions themselves.
		/// </summary>
		private static void CopyTile(GridSlotDefinition from, GridSlotDefinition to)
		{
			to.isVoid = from.isVoid;
			to.isBlockerVoid = from.isBlockerVoid;
			to.tileEffectsDisabled = from.tileEffectsDisabled;
			to.spawner = from.spawner;
		}

		public void OnStartLevel(Level level)
		{
			this.level = level;
			wave = 0;
		}

		public void OnRefresh()
		{
			editorState.SetBoardWave(wave, false);
		}

		public void OnNextWave()
		{
			wave++;
			OnRefresh();
		}

		public void OnPreviousWave()
		{
			wave = Math.Max(0, wave - 1);
			OnRefresh();
		}

		public WaveItem GetItem(Side side, int selectedItemIndex)
		{
			Wave shown = GetWave(side, false);
			return shown ? shown.units_new[selectedItemIndex] : null;
		}

		public WaveItem SetItem(Side side, int selectedItemIndex, WaveItem waveItem)
		{
			WaveItem item = new WaveItem(waveItem);
			GetWave(side, true).units_new[selectedItemIndex] = item;
			return item;
		}

		/// <summary>
		/// Paints the selected slot's item at the position: the whole item, or with usingUnitType a
		/// new item of its unit type only.
		/// </summary>
		public WaveItem OnPaintUnit(Side side, Vector2i position, bool usingUnitType, int selectedItemIndex)
		{
			WaveItem selected = GetItem(side, selectedItemIndex);
			if (selected == null || selected.unitType == null)
			{
				return null;
			}
			WaveItem item = usingUnitType ? new WaveItem() : new WaveItem(selected);
			item.unitType = selected.unitType;
			GetWave(side, true).SetUnit(position.x, position.y, item);
			return item;
		}

		public void OnRemoveUnit(Side side, Vector2i position)
		{
			Wave shown = GetWave(side, false);
			if (shown)
			{
				shown.SetUnit(position.x, position.y, null);
			}
		}

		public void OnMoveItem(Side side, Vector2i @from, Vector2i to)
		{
			Wave shown = GetWave(side, true);
			WaveItem item = shown.GetUnit(@from.x, @from.y);
			shown.SetUnit(@from.x, @from.y, null);
			shown.SetUnit(to.x, to.y, item);
		}

		public GridSlotDefinition GetTile(Side side, int selectedItemIndex)
		{
			return GetGrid(side).slots[selectedItemIndex];
		}

		public void SetTile(Side side, int selectedItemIndex, GridSlotDefinition tile)
		{
			CopyTile(tile, GetGrid(side).slots[selectedItemIndex]);
		}

		public void OnPaintTile(Side side, int fromIndex, int toIndex)
		{
			GridSlotDefinition[] slots = GetGrid(side).slots;
			CopyTile(slots[fromIndex], slots[toIndex]);
		}

		public void OnMoveTile(Side side, int fromIndex, int toIndex)
		{
			GridSlotDefinition[] slots = GetGrid(side).slots;
			CopyTile(slots[fromIndex], slots[toIndex]);
			CopyTile(new GridSlotDefinition(), slots[fromIndex]);
		}

		public void OnRemoveTile(Side side, Vector2i position)
		{
			GridDefinition grid = GetGrid(side);
			CopyTile(new GridSlotDefinition(), grid.slots[position.y * grid.sizeX + position.x]);
		}
	}
}
