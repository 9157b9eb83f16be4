/*
 * Mirrors one spawner's state every FixedUpdate. It toggles visibility from the active flag, shows
 * up to three energy pips plus an overflow marker for remaining spawns, writes the countdown text,
 * feeds an animator integer and keeps a hint object while a spawn is due now. Init must be called
 * before the first FixedUpdate, because that is where spawner and the animator hash are set.
 */
using landetor.Game.Events;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Game.Board
{
  public class SpawnerView : MonoBehaviour
  {
    public TextMesh timeToSpawnText;
    public GameObject root;
    public GameObject energyRoot;
    public GameObject energy1;
    public GameObject energy2;
    public GameObject energy3;
    public GameObject plusObject;
    public Animator animator;

    private int turnToSpawn;

    private Spawner spawner;
    private GameObject hint;

    public void Init(Spawner spawner)
    {
      this.spawner = spawner;
      turnToSpawn = Animator.StringToHash("TurnToSpawn");
    }

    public void FixedUpdate()
    {
      bool visable = spawner.spawnerState.active;
      root.SetActive(visable);

      // A maxSpawnedUnits of zero or less means unlimited, so the energy display is hidden.
      bool limited = spawner.definition.maxSpawnedUnits > 0;
      energyRoot.SetActive(limited);
      if (limited)
      {
        // With max 5 and 1 spawned, 4 are left: all three pips plus the plus marker.
        int energyLeft = spawner.definition.maxSpawnedUnits - spawner.spawnerState.spawnedUnits;
        energy1.SetActive(energyLeft >= 1);
        energy2.SetActive(energyLeft >= 2);
        energy3.SetActive(energyLeft >= 3);
        plusObject.SetActive(energyLeft >= 4);
      }

      bool uncertain;
      int turnsUntilSpawn = spawner.GetTurnsUntilSpawn(out uncertain);
      // Blank while the spawn slot holds a unit or the turn count is negative.
      timeToSpawnText.text = spawner.unitGridSlot.unit ? string.Empty : turnsUntilSpawn >= 0 ? turnsUntilSpawn.ToString() : string.Empty;

      if (animator && visable) animator.SetInteger(turnToSpawn, turnsUntilSpawn);
      // Uncertain estimates are wrapped in brackets, so 2 becomes "(2)".
      if (uncertain) timeToSpawnText.text = "(" + timeToSpawnText.text + ")";

      // The hint is created once when the countdown reaches 0 and is placed beside this view under
      // the same parent. It is destroyed as soon as the countdown changes.
      if (turnsUntilSpawn == 0 && hint == null && spawner.definition.hintPrefab)
      {
        hint = Instantiate(spawner.definition.hintPrefab);
        hint.transform.SetParent(transform.parent, false);
      }
      else if (turnsUntilSpawn != 0 && hint)
        Destroy(hint);
    }
  }
}
