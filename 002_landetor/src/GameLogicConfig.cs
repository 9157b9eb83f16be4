/*
 * Holds the game rules set in the asset: the default moves per turn, which populating shapes are
 * allowed, enemy linked attacks and population costs.
 */
using UnityEngine;

namespace landetor
{
  public class GameLogicConfig : ScriptableObject
  {
    public int defaultNumMovesPerTurn;

    public bool allowRowsPopulating;
    public bool allowColumnsPopulating;
    public bool allow2x2Populating;

    public bool allowEnemyLinkedAttacks;

    public bool enemyTogetherAttackInColumn;

    public int wallPopulationCost;
    public int unmatchedPopulationCost;
    public int matchedPopulationCost;

    public int large2x2PopulationCost;
  }
}
