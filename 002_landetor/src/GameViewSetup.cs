/*
 * Gathers the prefabs, materials, tutorials and colours that the game view draws with, in one
 * ScriptableObject asset that Globals passes to MenuSystems from its global data.
 * UnitStatusColorSetup groups the eight colours of one unit status style: normal, inactive and
 * delay frames plus text. GetUnitStatusColorSetup picks the group that matches a unit element.
 * Every field is set in the inspector. The only defaults in code are the grey for invalid moves
 * and the two marker fade speeds.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using static landetor.GameLogic.Core.KeyValuePairs;
using landetor.UserProgress.Data;
using UnityEngine;

namespace landetor
{
  /// <summary>
  /// Serializable so the group can be edited as a nested block inside the asset in the Unity
  /// inspector.
  /// </summary>
  [Serializable]
  public class UnitStatusColorSetup
  {
    public Color frame;
    public Color background;
    public Color inactiveFrame;
    public Color inactiveBackground;
    public Color delayFrame;
    public Color delayMarker;
    public Color text;
    public Color inactiveText;
  }

  /// <summary>
  /// Reference fields stay null unless assigned in the asset, and callers get whatever the asset
  /// holds.
  /// </summary>
  public class GameViewSetup : ScriptableObject
  {
    /// <summary>
    /// Header only adds a label in the inspector and does not change how the fields are serialised.
    /// </summary>
    [Header("Grid")] public GameObject tileBackground;
    public GameObject tileVoid;
    public GameObject tileBlockerVoid;
    public GameObject tileAttackSpeed;
    public GameObject tileDoubleStrength;
    public GameObject tileAttackBlocker;
    public GameObject tileSpawn;
    public GameObject unitMoveTarget;
    public GameObject boardHitIndicator;
    public GameObject enemyBoardHitIndicator;
    public GameObject playerHero;
    public GameObject ratatoskHero;
    public GameObject gridLine;
    public GameObject gridLineFade;
    public GameObject gridLineEnemy;
    public GameObject gridLineFadeEnemy;
    public GameObject gridHighlightPlayer;
    public GameObject gridHighlightEnemy;
    public GameObject gridMoveTarget;
    public GameObject gridAttackTarget;
    public bool scaleGrid;
    public GameObject tileAffectedEffect;
    public GameObject tileHighlight;
    public GameObject tileSuccessEffect;
    [Header("Selection Markers")] public GameObject selectionMarkerRed;
    public GameObject selectionMarkerGreen;
    public GameObject selectionMarkerBlue;
    public GameObject selectionMarkerYellow;
    public GameObject selectionMarkerPurple;
    public GameObject selectionMarkerRainbow;
    [Header("HUD")] public GameObject unitHud;
    public GameObject damageReceived;
    public GameObject damageReceivedCritical;
    public GameObject strengthIncreased;
    public GameObject immuneEffect;
    [Header("Unit Effects")] public EffectRepository effectRepository;
    public GameObject debugEffect;
    [Header("Unit Materials")] public List<Material> unitPotalMaterials;
    [Header("Level Editor")] public GameObject tileEditorSelection;
    public Color editorSelectionColor;
    public Color editorHoverColor;
    public Color editorSelectionHoverColor;
    [Header("Tutorial")] public GameObject dynamicMoveTutorial;
    public Tutorial dynamicPlayerTakeDamageTutorial;
    public Tutorial dynamicEnemyLowHpTutorial;
    public Tutorial dynamicMoveCounterTutorial;
    public List<ObjectPair> behaviorTutorials;
    public GameObject unitIntroPrefab;
    [Header("Unit Status Colors")] public UnitStatusColorSetup wallUnitColor;
    public UnitStatusColorSetup enemyUnitColor;
    public UnitStatusColorSetup greenUnitColor;
    public UnitStatusColorSetup redUnitColor;
    public UnitStatusColorSetup yellowUnitColor;
    public UnitStatusColorSetup purpleUnitColor;
    public Color unitStatusMultiplierFrameColor;
    public Color unitStatusMultiplierBackgroundColor;
    public Color unitStatusMultiplierTextColor;
    /// <summary>
    /// Mid grey at full alpha is the default, so a marker on a move that is not allowed loses its
    /// element colour.
    /// </summary>
    [Header("Grid Colors")] public Color selectionMarkerInvalidMoveColor = new Color(.5f, .5f, .5f, 1f);

    /// <summary>
    /// By default a marker fades in five times faster than it fades out, at 10 against 2.
    /// </summary>
    public float selectionMarkerFadeInSpeed = 10f;
    public float selectionMarkerFadeOutSpeed = 2f;

    /// <summary>
    /// Checks the elements one at a time. Any element other than the four player colours falls back
    /// to enemyUnitColor, so this method never returns wallUnitColor.
    /// </summary>
    public UnitStatusColorSetup GetUnitStatusColorSetup(UnitElement unitElement)
    {
      if (unitElement == UnitElement.YELLOW)
        return yellowUnitColor;

      if (unitElement == UnitElement.GREEN)
        return greenUnitColor;

      if (unitElement == UnitElement.PURPLE)
        return purpleUnitColor;

      if (unitElement == UnitElement.RED)
        return redUnitColor;

      return enemyUnitColor;
    }
  }
}
