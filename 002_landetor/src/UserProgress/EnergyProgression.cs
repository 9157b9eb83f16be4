/*
 * Wraps the energy record kept in the user progression data. Changes go through it and raise
 * onEnergyChanged, while reads pass the caller's UTC time to the record for its time-based
 * calculations. The cheat path also tells the game event service about the added energy before
 * adding it locally.
 */
using System;
using TeltaRex.Core;
using landetor.Client.Services;
using landetor.UserProgress.Data;

namespace landetor.UserProgress
{
    public class EnergyProgression
    {
        public delegate void OnEnergyChanged();
        /// <summary>
        /// Starts with an empty delegate, so raising the event with no subscribers does not throw.
        /// </summary>
        public event OnEnergyChanged onEnergyChanged = delegate { };

        // State
        readonly UserProgressionData userProgressionData;
        readonly GameEventService    gameEventService;

        public EnergyProgression(UserProgressionData userProgressionData, GameEventService gameEventService )
        {
            this.userProgressionData    = userProgressionData;
            this.gameEventService       = gameEventService;
        }
        
        public bool CanSpendEnergy(int energyToSpend, DateTime utcNow)
        {
            return userProgressionData.energyStatus.CanSpendEnergy(energyToSpend, utcNow);
        }

        /// <summary>
        /// The event is raised only when spending succeeds; a refused spend raises nothing.
        /// </summary>
        public bool SpendEnergy(int energyToSpend, DateTime utcNow)
        {
            bool spent = userProgressionData.energyStatus.SpendEnergy(energyToSpend, utcNow);
            if (spent)
            {
                onEnergyChanged();
            }

            return spent;
        }

        public void AddEnergy(int energy, DateTime utcNow)
        {
            userProgressionData.energyStatus.AddEnergy(energy, utcNow);
            onEnergyChanged();
        }

        public void AddMaxEnergy(int addMaxEnergy)
        {
            userProgressionData.energyStatus.AddMaxEnergy(addMaxEnergy);
            onEnergyChanged();
        }

        public int GetCurrentEnergy(DateTime utcNow)
        {
            return userProgressionData.energyStatus.GetCurrentEnergy(utcNow);
        }

        public int GetMaxEnergy()
        {
            return userProgressionData.energyStatus.maxEnergy;
        }

        public bool HasMaxEnergyOrMore()
        {
            // Uses the current client UTC time rather than a time passed by the caller.
            return userProgressionData.energyStatus.GetCurrentEnergy(TimeManager.CurrentClientTimeUtc()) >= userProgressionData.energyStatus.maxEnergy;
        }

        public void Cheat_Energy(int energyAmount = 35)
        {
            // Energy already at or above the maximum is left as is, and the event service is not
            // told.
            if (HasMaxEnergyOrMore())
            {
                return;
            }

            gameEventService.Cheat_AddEnergy(energyAmount);
            AddEnergy(energyAmount, TimeManager.CurrentClientTimeUtc());
        }

        public TimeSpan GetTimeToFullEnergy(DateTime utcNow)
        {
            return userProgressionData.energyStatus.TimeToEnergyFull(utcNow);
        }

        public DateTime GetNextFullEnergyTime(DateTime utcNow)
        {
            // This is the caller's time plus the remaining time until energy is full.
            return utcNow + GetTimeToFullEnergy(utcNow);
        }
    }
}
