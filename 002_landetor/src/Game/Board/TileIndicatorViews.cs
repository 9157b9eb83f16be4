/*
 * Listens to static ViewEvents and creates board indicators under a "BoardTargets" object: tile
 * highlight groups, move or attack target markers, and delayed success effects. The constructor
 * subscribes, and Destroy must be called to unsubscribe and remove the objects. Permanent
 * highlight groups get an id from counter, returned through a ref parameter so they can be hidden
 * later. Non-permanent tiles fade out on their own. Target markers are kept per side in
 * dictionaries keyed by board point, so each point holds at most one marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TeltaRex.Core.Logging;

using landetor.Common;
using landetor.GameLogic;
using landetor.GameLogic.Core;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Events;

namespace landetor.Game.Board
{
  /// <summary>
  /// A per-tile highlight entry; weak hides that tile's strong fill.
  /// </summary>
  [System.Serializable]
  public class TileHighlightConfig
  {
    public Vector2i pos;
    public bool weak;

    /// <summary>
    /// Every entry it builds has weak left false.
    /// </summary>
    public static List<TileHighlightConfig> MakeList(List<Vector2i> points)
    {
      List<TileHighlightConfig> result = new List<TileHighlightConfig>();
      for (int i = 0; i < points.Count; i++)
      {
        result.Add(new TileHighlightConfig { pos = points[i] });
      }

      return result;
    }
  }

  public class TileIndicatorViews
  {
    public List<List<UnitSlotView>> unitSlotViews;

    public GameObject gameObject;

    public readonly CoordinateConverter coordinateConverter;
    public readonly GameViews gameViews;
    private readonly GameViewSetup gameViewSetup;

    /// <summary>
    /// Groups the tiles of one permanent highlight so they can be hidden together by id.
    /// </summary>
    private class TileHighlight
    {
      public int id;
      public List<TileHighlightComponent> components = new List<TileHighlightComponent>();
    }

    List<TileHighlight> tileHighlights = new List<TileHighlight>();
    Dictionary<Vector2i, GameObject> playerSideHints = new Dictionary<Vector2i, GameObject>();
    Dictionary<Vector2i, GameObject> enemySideHints = new Dictionary<Vector2i, GameObject>();

    /// <summary>
    /// Increments only for permanent highlights, starting from 0.
    /// </summary>
    private int counter = 0;

    public TileIndicatorViews(GameViews gameViews, GameViewSetup gameViewSetup, CoordinateConverter coordinateConverter)
    {
      this.gameViews = gameViews;
      this.gameViewSetup = gameViewSetup;
      this.coordinateConverter = coordinateConverter;

      gameObject = new GameObject();
      gameObject.name = "BoardTargets";

      ViewEvents.onAddTarget += AddTarget;
      ViewEvents.onRemoveTarget += RemoveTarget;
      ViewEvents.onTileHighlightAdded += AddHighlight;
      ViewEvents.onTileHighlightRemoved += RemoveHighlight;
      ViewEvents.onTileSuccess += AddSuccess;
    }

    public void Destroy()
    {
      ViewEvents.onAddTarget -= AddTarget;
      ViewEvents.onRemoveTarget -= RemoveTarget;
      ViewEvents.onTileHighlightAdded -= AddHighlight;
      ViewEvents.onTileHighlightRemoved -= RemoveHighlight;
      ViewEvents.onTileSuccess -= AddSuccess;

      UnityEngine.Object.Destroy(gameObject);
    }

    void AddSuccess(UnitElement color, List<Vector2i> points, Side boardside, float delay)
    {
      // This class is not a MonoBehaviour, so the coroutine is started through Globals.
      Globals.Get().StartChildCoroutine(AddSuccessWithDelay(color, points, boardside, delay));
    }

    IEnumerator AddSuccessWithDelay(UnitElement color, List<Vector2i> points, Side boardside, float delay)
    {
      yield return new WaitForSeconds(delay);
      GameObject prefab = gameViewSetup.tileSuccessEffect;

      for (int i = 0; i < points.Count; i++)
      {
        // Effects are parented under BoardTargets and are not tracked here afterwards.
        GameObject obj = RenderUtil.InstantiatePrefab(prefab, gameObject.transform);
        obj.transform.position = coordinateConverter.BoardToWorld(points[i], boardside);
      }
    }

    void AddHighlight(UnitElement color, List<TileHighlightConfig> points, Side boardside, bool permanent, ref int resultingid)
    {
      TileHighlight highlight = null;
      // For non-permanent highlights resultingid is left unchanged and the tiles are not tracked.
      if (permanent)
      {
        highlight = new TileHighlight();
        highlight.id = counter++;
        resultingid = highlight.id;
      }

      foreach (TileHighlightConfig point in points)
      {
        TileHighlightComponent tile = RenderUtil.InstantiatePrefab<TileHighlightComponent>(gameViewSetup.tileHighlight, gameObject.transform);
        tile.transform.position = coordinateConverter.BoardToWorld(point.pos, boardside);

        // Neighbours are found only within this call's points, so separate calls never join
        // outlines. Each Has scan is linear, making a call quadratic in the number of points.
        bool tl = Has(point.pos.x - 1, point.pos.y - 1, points);
        bool t = Has(point.pos.x, point.pos.y - 1, points);
        bool tr = Has(point.pos.x + 1, point.pos.y - 1, points);
        bool l = Has(point.pos.x - 1, point.pos.y, points);
        bool r = Has(point.pos.x + 1, point.pos.y, points);
        bool bl = Has(point.pos.x - 1, point.pos.y + 1, points);
        bool b = Has(point.pos.x, point.pos.y + 1, points);
        bool br = Has(point.pos.x + 1, point.pos.y + 1, points);

        tile.InitWithNeighbours(permanent, color, point.weak, tl, t, tr, l, r, bl, b, br);

        if (permanent) highlight.components.Add(tile);
      }

      if (permanent) tileHighlights.Add(highlight);
    }

    private bool Has(int x, int y, List<TileHighlightConfig> points)
    {
      for (int i = 0; i < points.Count; i++)
      {
        if (points[i].pos.x == x && points[i].pos.y == y)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Hides every tile of the first group with this id; the tiles destroy themselves after fading.
    /// An unknown id does nothing. A positive delay defers the same call.
    /// </summary>
    void RemoveHighlight(int id, float delay)
    {
      if (delay <= 0)
      {
        for (int i = 0; i < tileHighlights.Count; i++)
        {
          if (tileHighlights[i].id == id)
          {
            foreach (TileHighlightComponent component in tileHighlights[i].components)
            {
              component.Hide();
            }
            tileHighlights.RemoveAt(i);
            break;
          }
        }
      }
      else
      {
        Globals.Get().StartChildCoroutine(RemoveWithDelay(id, delay));
      }
    }

    IEnumerator RemoveWithDelay(int id, float delay)
    {
      yield return new WaitForSeconds(delay);
      // After the wait the removal runs again with no delay.
      RemoveHighlight(id, 0);
    }

    void AddTarget(TargetType targettype, Vector2i point, Vector2i size, Side boardside)
    {
      var hints = boardside == Side.Enemy ? enemySideHints : playerSideHints;

      // A second marker at the same point is refused until RemoveTarget clears the first.
      if (hints.ContainsKey(point))
      {
        SPLogger.LogWarning("Target view already exists at (" + point.x + "," + point.y + ") - ignoring");
        return;
      }

      GameObject prefab = targettype == TargetType.AttackTarget ? gameViewSetup.gridAttackTarget : gameViewSetup.gridMoveTarget;
      GameObject instantiation = RenderUtil.InstantiatePrefab(prefab, gameObject.transform);

      // Centres a multi-cell marker. Size (2,2) gives an offset of (0.5, 0.5), with Y negated on
      // the enemy side; size (1,1) gives no offset.
      Vector2 offset = new Vector2((size.x - 1) / 2f, (size.y - 1) / 2f * (boardside == Side.Enemy ? -1 : 1));
      instantiation.transform.position = coordinateConverter.BoardToWorld(point, boardside) + CoordinateConverter.GameDistanceToWorld(offset);
      // The marker is stretched over the footprint on X and Z.
      instantiation.transform.localScale = new Vector3(size.x, 1, size.y);

      hints.Add(point, instantiation);
    }

    void RemoveTarget(Vector2i point, Side boardside)
    {
      var hints = boardside == Side.Enemy ? enemySideHints : playerSideHints;

      // Removing a point that has no marker does nothing.
      if (hints.ContainsKey(point))
      {
        UnityEngine.Object.Destroy(hints[point]);
        hints.Remove(point);
      }
    }
  }
}
