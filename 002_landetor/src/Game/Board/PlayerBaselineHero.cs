/*
 * Drives the player's baseline hero. It spawns the hero prefab, fires animator triggers for game
 * actions, and shows a reinforcement button with a count plus up to eight pooled particle effects.
 * Callers set numReinforcements and the visibility flags, and Update reconciles the collider,
 * button, text and particles every frame. gameEnded blocks the action triggers until Revive or
 * UnVictory clears it. Victory sets it and starts a delayed sequence that runs the hero forward
 * before the final victory trigger.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using landetor.GameLogic.Board;
using landetor.Game.Events;
using landetor.Common;

namespace landetor.Game.Board
{
  public class PlayerBaselineHero : MonoBehaviour
  {
    public GameObject particleEffect;
    public GameObject reinforcementRoot;
    public float particleEffectDelay = 1.1f;
    public int numReinforcements;

    public bool canReinforce;

    public BoxCollider reinforcementCollider;
    public GameObject reinforcementButton;
    public GameObject reinforcementButtonGlowing;
    public TextMesh reinforcementText;

    public GameObject heroContainer;
    public GameObject heroPrefab;

    public float victoryRunDuration = 1.5f;
    public float victoryRunDistance = 20f;

    /// <summary>
    /// Parameter names are hashed once so animator calls don't look up strings each time.
    /// </summary>
    private readonly int levelUpHash = Animator.StringToHash("LevelUp");
    private readonly int postVictoryHash = Animator.StringToHash("PostVictory");
    private readonly int loseHash = Animator.StringToHash("Lose");
    private readonly int hitHash = Animator.StringToHash("Hit");
    private readonly int reinforceHash = Animator.StringToHash("Reinforce");
    private readonly int attackHash = Animator.StringToHash("Attack");
    private readonly int spellHash = Animator.StringToHash("Spell");
    private readonly int reviveHash = Animator.StringToHash("Revive");
    private readonly int victoryRunHash = Animator.StringToHash("VictoryRun");
    private readonly int victoryHash = Animator.StringToHash("Victory");
    private Animator animator;

    /// <summary>
    /// Caps both the pool size and the number of effects shown, whatever the reinforcement count.
    /// </summary>
    private readonly int maxNumReinforcementEffects = 8;
    private List<GameObject> reinforcementEffectPool = new List<GameObject>();

    /// <summary>
    /// Count from the previous frame, so the text is only rewritten when the count changes.
    /// </summary>
    private int oldNumReinforcements;
    /// <summary>
    /// Effects counted as on, including those still waiting out their activation delay.
    /// </summary>
    private int numParticleEffects;

    private bool gameEnded;
    private bool disableReinforcements;
    private bool disableReinforcementButton;
    public bool disableCollider;

    private bool highlightedReinforce;

    void Awake()
    {
      GameObject heroRoot = Instantiate(heroPrefab);
      heroRoot.transform.SetParent(heroContainer.transform, false);
      // Takes the first Animator found under the container, which the freshly spawned hero is
      // expected to provide.
      animator = heroContainer.GetComponentInChildren(typeof(Animator)) as Animator;

      // init particles
      for (int i = 0; i < maxNumReinforcementEffects; ++i)
      {
        // Ramp-down deactivates effects by child index under reinforcementRoot, so these
        // children's order matters.
        GameObject particles = (GameObject)Instantiate(particleEffect, Vector3.zero, Quaternion.identity);
        particles.SetActive(false);
        particles.transform.SetParent(reinforcementRoot.transform, false);
        reinforcementEffectPool.Add(particles);
      }

    }

    void Update()
    {
      if (reinforcementCollider)
      {
        reinforcementCollider.enabled = !disableCollider;
      }
      // While reinforcements are disabled the count is forced to zero every frame, which also
      // clears the particles and hides the button.
      if (disableReinforcements) numReinforcements = 0;
      // Change detection runs before the negative clamp below.
      bool receivedReinforcement = oldNumReinforcements != numReinforcements;
      oldNumReinforcements = numReinforcements;

      if (numReinforcements < 0) numReinforcements = 0;
      UpdateReinforcementParticles();

      // Of the plain and glowing buttons, at most one is active, chosen by highlightedReinforce.
      bool activeButton = numReinforcements > 0 && !gameEnded && !disableReinforcementButton;

      reinforcementButton.SetActive(activeButton && !highlightedReinforce);
      if(reinforcementButtonGlowing != null)
      {
        reinforcementButtonGlowing.SetActive(activeButton && highlightedReinforce);
      }

      // Grey tint signals that reinforcing isn't currently possible.
      Color renderColor = canReinforce ? Color.white : new Color(0.75f, 0.75f, 0.75f, 1);

      RenderUtil.ColorSpriteChildren(reinforcementButton, renderColor, true);

      reinforcementText.color = renderColor;
      if (receivedReinforcement) reinforcementText.text = numReinforcements.ToString();

      reinforcementText.gameObject.SetActive(numReinforcements > 0 && !gameEnded && !disableReinforcementButton);
    }

    /// <summary>
    /// Only one of the two loops runs, because one difference is always non-positive. With 3
    /// effects on and a count of 5, indices 3 and 4 are started. If the count drops to 1, children
    /// 2 then 1 are turned off.
    /// </summary>
    private void UpdateReinforcementParticles()
    {
      int numDesiredEffects = Mathf.Min(numReinforcements, maxNumReinforcementEffects);
      int numRampUpEffects = numDesiredEffects - numParticleEffects;
      int numRampDownEffects = numParticleEffects - numDesiredEffects;
      // first ramp up
      for (int i = 0; i < numRampUpEffects; ++i)
      {
        // Activation is delayed, and the index is captured before the counter increments.
        StartCoroutine(ActivateParticleEffect(particleEffectDelay, numParticleEffects));
        ++numParticleEffects;
      }
      // then ramp down
      for (int i = 0; i < numRampDownEffects; ++i)
      {
        --numParticleEffects;
        reinforcementRoot.transform.GetChild(numParticleEffects).gameObject.SetActive(false);
      }
    }

    private IEnumerator ActivateParticleEffect(float time, int index)
    {
      yield return new WaitForSeconds(time);
      // If the effects ramped down below this index during the delay, it stays off.
      if (index < numParticleEffects)
      {
        reinforcementEffectPool[index].SetActive(true);
      }
    }

    public void Victory()
    {
      gameEnded = true;
      StartCoroutine(VictorySequence());
    }

    public void UnVictory()
    {
      gameEnded = false;
    }

    public void Defeat()
    {
      gameEnded = true;
      animator.SetTrigger(loseHash);
    }

    public void Hit()
    {
      if (gameEnded) return;
      animator.SetTrigger(hitHash);
    }

    public void Reinforce()
    {
      if (gameEnded) return;
      animator.SetTrigger(reinforceHash);
    }

    public void Attack()
    {
      if (gameEnded) return;
      animator.SetTrigger(attackHash);
    }

    public void Spell()
    {
      if (gameEnded) return;
      animator.SetTrigger(spellHash);
    }

    public void Revive()
    {
      gameEnded = false;
      animator.SetTrigger(reviveHash);
    }

    private IEnumerator VictorySequence()
    {
      yield return new WaitForSeconds(2f);
      // UnVictory or Revive during the two-second wait cancels the run.
      if (!gameEnded) yield break;
      animator.SetBool(victoryRunHash, true);
      // The target is computed along world forward from the current position. The wait below
      // matches the tween time, so the run flag clears when the movement ends.
      Vector3 position = transform.position + Vector3.forward * victoryRunDistance;
      iTween.MoveTo(gameObject, iTween.Hash(
          "position", position,
          "time", victoryRunDuration,
          "easetype", iTween.EaseType.linear
      ));
      yield return new WaitForSeconds(victoryRunDuration);
      animator.SetBool(victoryRunHash, false);

      animator.SetTrigger(victoryHash);
    }

    public void LevelUp()
    {
      animator.SetTrigger(levelUpHash);
      // Turning reinforcements off here makes Update zero the count every frame until
      // SetReinforcementsVisible(true).
      SetReinforcementsVisible(false);
    }

    public void ToPostVictory()
    {
      animator.SetTrigger(postVictoryHash);
      SetReinforcementsVisible(false);
    }

    public void SetReinforcementsVisible(bool visible)
    {
      disableReinforcements = !visible;
    }

    public void SetReinforcementButtonVisible(bool visible)
    {
      disableReinforcementButton = !visible;
    }

    public void SetHighlightedButton(bool highlighted)
    {
      highlightedReinforce = highlighted;
    }
  }
}
