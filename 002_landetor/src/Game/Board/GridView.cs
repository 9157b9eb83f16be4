/*
 * Draws one side's board grid as line sprites parented under a new "GridTiles" object. The outer
 * edges are solid lines, the top ends are faded, and short faded stubs mark the inner row and
 * column boundaries. AddLine turns a board cell into a local position, shifts it half a spacing
 * onto the cell corner, mirrors the offset and rotation for the enemy side, and records the line
 * in gridTiles. The constructor may then hide every line and attach a GridHighlight to the left
 * and right edges. Destroy tears the highlight and the lines down.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using UnityEngine;

namespace landetor.Game.Board
{
  public class GridView
  {
    private readonly GameObject gameObject;

    public List<GameObject> gridTiles;
    private readonly Side side;
    private readonly CoordinateConverter coordinateConverter;
    public GameObject leftLine;
    public GameObject rightLine;
    public GridHighlight highlight;

    public GridView(
        Transform parentTransform,
        GameViewSetup gameViewSetup,
        Vector2i gridSize,
        Side side,
        CoordinateConverter coordinateConverter,
        TweakValues tweakValues,
        GameEvents gameEvents,
        bool hideTiles,
        bool hideHighlights)
    {
      this.side = side;
      this.coordinateConverter = coordinateConverter;
      gameObject = new GameObject();
      gameObject.name = "GridTiles";
      gameObject.transform.SetParent(parentTransform);
      gridTiles = new List<GameObject>();
      {
        GameObject line = side == Side.Enemy ? gameViewSetup.gridLineEnemy : gameViewSetup.gridLine;
        GameObject lineFade = side == Side.Enemy ? gameViewSetup.gridLineFadeEnemy : gameViewSetup.gridLineFade;
        // Bottom edge, spanning the full width. For gridSize (5,4) it is 5 X-spacings long.
        AddLine(tweakValues, line, new Vector2i(0, 0), tweakValues.gridSpacingX * (gridSize.x), 0);
        // Left edge: the solid part covers gridSize.y - 1 spacings, and a faded one-spacing piece
        // is added on top from row y - 1. For y = 4 that is 3 solid spacings plus 1 faded.
        leftLine = AddLine(tweakValues, line, new Vector2i(0 , 0), tweakValues.gridSpacingY * (gridSize.y - 1), 90);
        AddLine(tweakValues, lineFade, new Vector2i(0, (gridSize.y - 1)), tweakValues.gridSpacingY * 1, 90);
        // Column gridSize.x is one past the last column, so the right edge sits on the grid's far
        // boundary.
        rightLine = AddLine(tweakValues,line, new Vector2i((gridSize.x), 0), tweakValues.gridSpacingY * (gridSize.y - 1), 90);
        AddLine(tweakValues, lineFade,new Vector2i((gridSize.x), (gridSize.y - 1)), tweakValues.gridSpacingY * 1, 90);

        // The loops cover only the interior boundaries, index 1 to size - 1: stubs pointing inward
        // from the left edge, inward from the right edge (180°), and up from the bottom edge.
        for (int i = 1; i < gridSize.y; ++i) AddLine(tweakValues, lineFade, new Vector2i(0, i), tweakValues.gridSpacingX * 1, 0);
        for (int i = 1; i < gridSize.y; ++i) AddLine(tweakValues, lineFade, new Vector2i((gridSize.x), i), tweakValues.gridSpacingX * 1, 180);
        for (int i = 1; i < gridSize.x; ++i) AddLine(tweakValues, lineFade, new Vector2i(i, 0), tweakValues.gridSpacingY * 1, 90);
      }

      // Hidden lines stay in gridTiles, so Destroy still removes them.
      if (hideTiles)
      {
        foreach (var gridTile in gridTiles) gridTile.SetActive(false);
      }

      // Stays null when highlights are hidden, which is why Destroy checks it.
      highlight = null;
      if (!hideHighlights) highlight = new GridHighlight(gameObject.transform, gameViewSetup, side, leftLine.transform, rightLine.transform, gameEvents);
    }

    private GameObject AddLine(TweakValues tweakValues,GameObject gridLine, Vector2i position, float length, float rotY)
    {
      Vector3 pos = coordinateConverter.BoardToWorld(position, side);
      // Moves the line origin from the cell position to its corner. The Z shift is negated on the
      // enemy side, matching the negated yaw below.
      pos.x -= tweakValues.gridSpacingX / 2;
      pos.z += side == Side.Enemy ? -tweakValues.gridSpacingY / 2 : tweakValues.gridSpacingY / 2;

       // Created at the origin and then reparented, so pos acts as a local position under
       // GridTiles.
       var line = (GameObject)UnityEngine.Object.Instantiate(gridLine, Vector3.zero, Quaternion.Euler(new Vector3(90, (side == Side.Enemy)?-rotY:rotY, 0)));

      line.transform.SetParent(gameObject.transform);
      line.transform.localPosition = pos;
      // Only X scales with length; Y and Z stay fixed.
      line.transform.localScale = new Vector3(6.2517f * length,5,1);

      gridTiles.Add(line);
      return line;
    }

    public void Destroy()
    {
      if (highlight != null) highlight.Destroy();
      // The list is cleared afterwards, so a second call destroys no lines.
      for (int i = 0; i < gridTiles.Count; i++) UnityEngine.Object.Destroy(gridTiles[i]);
      gridTiles.Clear();
    }
  }
}
