/*
 * Shows the player's energy as a bar, a "current/max" count and a countdown to the next point.
 * Init must run first to supply the progression data, and FixedUpdate then polls that data. While
 * ManualEnergyCountup is active, the count text follows the bar's displayed fraction instead; this
 * mode lasts until the object is next enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using landetor.UserProgress;
using landetor.Ui;
using TeltaRex.Core;

namespace landetor.Menu
{
	public class EnergyBar : MonoBehaviour
	{
		public ProgressBar progressBar;
		public Text energyText;
		public Text timeText;

		private int fixedStepCount = 0;
		private UserProgression userProgression;

		private bool manualEnergyOverride;

		public void OnEnable()
		{
			manualEnergyOverride = false;
		}
		public void Init(UserProgression userProgression)
		{
			this.userProgression = userProgression;
			progressBar.maxProgress = userProgression.userProgressionData.energyStatus.maxEnergy;
			progressBar.progress = userProgression.energyProgression.GetCurrentEnergy(TimeManager.CurrentClientTimeUtc());
			// Guards the division when the maximum is zero.
			if(progressBar.maxProgress != 0)
			{
				progressBar.SetFraction((float)progressBar.progress / (float)progressBar.maxProgress);
			}
			energyText.text = progressBar.progress.ToString() + "/" + progressBar.maxProgress.ToString();
		}
		public void FixedUpdate()
		{
			if(manualEnergyOverride)
			{
				// Rounds to the nearest whole number: fraction 0.5 with max 25 gives 12.5 + 0.5 =
				// 13, shown as "13/25".
				energyText.text = ((int)(progressBar.GetFraction() * (float)progressBar.maxProgress + 0.5f)).ToString() + "/" + progressBar.maxProgress.ToString();
			}
			else
			{
				fixedStepCount++;
				// Refreshes the countdown and counts only on every 60th fixed step, not on every
				// step.
				if (fixedStepCount % 60 == 0)
				{
					TimeSpan time = userProgression.userProgressionData.energyStatus.TimeUntilNextEnergy(TimeManager.CurrentClientTimeUtc());
					// Only the Minutes and Seconds parts are used, so 4 min 7 s shows "4:07" and
					// any whole hours are dropped.
					timeText.text = String.Format("{0:0}:{1:00}", time.Minutes, time.Seconds);
					progressBar.maxProgress = userProgression.userProgressionData.energyStatus.maxEnergy;
					progressBar.progress = userProgression.energyProgression.GetCurrentEnergy(TimeManager.CurrentClientTimeUtc());
					energyText.text = progressBar.progress.ToString() + "/" + progressBar.maxProgress.ToString();
				}
			}
		}
		public void ManualEnergyCountup(int energyAmount)
		{
			manualEnergyOverride = true;
			int energyGoal = userProgression.energyProgression.GetCurrentEnergy(TimeManager.CurrentClientTimeUtc());
			// Energy before the gain: with 10 now and 3 gained, the bar starts at 7/max while
			// progress is set to 10.
			int origEnergy = energyGoal - energyAmount;
			progressBar.SetFraction((float)origEnergy / (float)progressBar.maxProgress);
			progressBar.progress = energyGoal;
		}
	}
}
