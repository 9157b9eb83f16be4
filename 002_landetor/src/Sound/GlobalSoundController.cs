/*
 * Plays global sound effects and hero voice lines in response to game events. The constructor
 * subscribes three handlers, and Destroy removes them again. SetGameRoundValues must be called
 * before a player attack or reinforcement event arrives, since those handlers read its cutScene
 * flag. A tutorial manager is optional, and without one the attack line is never suppressed by a
 * tutorial.
 */
using landetor.Game.Events;
using landetor.GameLogic;
using landetor.Game;
using UnityEngine;

namespace landetor.Sound
{
	public class GlobalSoundController
	{
		private GameEvents gameEvents;
		private TutorialManager tutorialManager;
		private SoundManager soundManager;
		private GameRoundValues gameRoundValues;
		private SoundSetup soundSetup;
		
		public GlobalSoundController(GameEvents gameEvents, SoundManager soundManager, SoundSetup soundSetup)
		{
			this.gameEvents = gameEvents;
			this.soundManager = soundManager;
			this.soundSetup = soundSetup;
			RegisterEvents();
		}
		
		private void RegisterEvents()
		{
			gameEvents.onStartAttacks += StartAttack;
			gameEvents.onPlayerReinforce += PlayerReinforce;
			gameEvents.onWaveSpawned += WaveSpawned;
		}
		
		/// <summary>
		/// The attack voice line plays only for the player side, outside cutscenes, and when no
		/// tutorial is active on the current level.
		/// </summary>
		public void StartAttack(Side side, int turn)
		{
			if (side == Side.Player)
			{
				if (tutorialManager == null || !tutorialManager.IsTutorialActiveOnCurrentLevel())
				{
					if (!gameRoundValues.cutScene)
					{
						soundManager.PlaySoundEvent(soundSetup.heroVOAttack);
					}
				}
			}
		}
		
		/// <summary>
		/// The reinforcement effect always plays. The final-attack line plays unless in a cutscene,
		/// while the normal reinforce line is also skipped for the initial reinforcement.
		/// </summary>
		public void PlayerReinforce(bool finalAttack, bool initial)
		{
			soundManager.PlaySoundEvent(soundSetup.reinforcementSFX);
			if (!finalAttack)
			{
				if (!gameRoundValues.cutScene && !initial)
				{
					soundManager.PlaySoundEvent(soundSetup.heroVOReinforce);
				}
			}
			else
			{
				if (!gameRoundValues.cutScene)
				{
					soundManager.PlaySoundEvent(soundSetup.heroVOFinalAttack);
				}
			}
		}
		
		/// <summary>
		/// Player waves reuse the reinforcement effect, with no voice line.
		/// </summary>
		public void WaveSpawned(Side side, int turn)
		{
			if (side == Side.Player)
			{
				soundManager.PlaySoundEvent(soundSetup.reinforcementSFX);
			}
		}
		
		public void SetTutorialManager(TutorialManager tutorialManager)
		{
			this.tutorialManager = tutorialManager;
		}
		
		public void SetGameRoundValues(GameRoundValues gameRoundValues)
		{
			this.gameRoundValues = gameRoundValues;
		}
		
		public void Destroy()
		{
			gameEvents.onStartAttacks -= StartAttack;
			gameEvents.onPlayerReinforce -= PlayerReinforce;
			gameEvents.onWaveSpawned -= WaveSpawned;
		}
	}
}
