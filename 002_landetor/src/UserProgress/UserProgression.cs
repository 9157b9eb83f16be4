/*
 * Creates and exposes one user's progression subsystems, all sharing one UserProgressionData, plus
 * the game services they rely on. Most subsystems receive this aggregate so they can call each
 * other, as UnitProgression does with quests, items and locations. questProgression.Init runs only
 * after all of them are built. The Debug methods reset the local data to its start state,
 * optionally after a remote reset or new-user request.
 */
using landetor.Experiments;
using landetor.Game;
using landetor.Scripts;
using TeltaRex.Core.Logging;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game.Events;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress.Data;
using UnityEngine;

namespace landetor.UserProgress
{
	public class UserProgression
	{
		public readonly UserProgressionData userProgressionData;
		public readonly LocationProgression locationProgression;
		public readonly RaidProgression raidProgression;
		public readonly RewardScheduleProgression rewardScheduleProgression;
		public readonly FtueProgression ftueProgression;
		public readonly RewardInboxProgression rewardInboxProgression;
		public readonly QuestProgression questProgression;
		public readonly HeroProgression heroProgression;
		public readonly LocationStateResolver locationStateResolver;
		public readonly UnitProgression unitProgression;
		public readonly ItemProgression itemProgression;
		public readonly EnergyProgression energyProgression;
		public readonly ProductProgression productProgression;
		public readonly LockProgression lockProgression;
		public readonly GameServices gameServices;
		public readonly ExperimentProgression experimentsProgression;

		public UserProgression(
				GameServices gameServices,
				GameEventService gameEventService,
				UserProgressionData userProgressionData,
				Universe universe,
				UniverseDatabase universeDatabase,
				BuildSettings buildSettings,
				Settings settings)
		{
			this.gameServices = gameServices;
			this.userProgressionData = userProgressionData;
			// The subsystems are created in this order and receive this before later fields are
			// assigned. A constructor that reads a sibling created after it would see null.
			locationStateResolver = new LocationStateResolver(this, universe, universeDatabase, settings, new UnityLogger());
			rewardInboxProgression = new RewardInboxProgression(this, userProgressionData, universe, universeDatabase.itemDatabase);
			locationProgression = new LocationProgression(this, userProgressionData, universe, gameEventService, gameServices.gameTrackingServices.ftueTrackingService, buildSettings, settings, universeDatabase.itemDatabase);
			raidProgression = new RaidProgression(this, userProgressionData, universe, gameEventService, settings);
			rewardScheduleProgression = new RewardScheduleProgression(this, userProgressionData, gameEventService, universe);
			ftueProgression = new FtueProgression(this, universe, universeDatabase.itemDatabase, settings);
			questProgression = new QuestProgression(this, userProgressionData, gameServices, universe, settings);
			heroProgression = new HeroProgression(this, userProgressionData, universe, gameEventService, universeDatabase.itemDatabase);
			unitProgression = new UnitProgression(this, userProgressionData, gameEventService, gameServices.gameTrackingServices.ftueTrackingService, universe, universeDatabase.itemDatabase, universeDatabase.unitDatabase, settings);
			itemProgression = new ItemProgression(this, userProgressionData, gameEventService, universeDatabase.recipeDatabase);
			lockProgression = new LockProgression(this, userProgressionData, gameEventService);
			productProgression = new ProductProgression(this, userProgressionData, gameEventService, universe.standardItems, universe.products.endGamePurchase);
			energyProgression = new EnergyProgression(userProgressionData, gameEventService);
			experimentsProgression = new ExperimentProgression(universe.experiments, userProgressionData, gameServices, settings, universeDatabase);
			// Runs after every field is assigned, so initialization may reach any sibling
			// subsystem.
			questProgression.Init();
		}

		/// <summary>
		/// Requests a new user from game services, then resets local data.
		/// </summary>
		public void Debug_NewUser()
		{
			gameServices.Debug_NewUser();
			SetStartStateLocally();
		}

		/// <summary>
		/// Sends a reset-all-progress event, then resets local data.
		/// </summary>
		public void Debug_SetStartState()
		{
			gameServices.gameEventService.Debug_ResetAllProgress();
			SetStartStateLocally();
		}

		public void Debug_SetStartStateLocally()
		{
			SetStartStateLocally();
		}

		/// <summary>
		/// Resets the data and refreshes red dots.
		/// </summary>
		private void SetStartStateLocally()
		{
			userProgressionData.SetStartState();
			GlobalEvents.RequestRedDotUpdate();
		}
	}
}
