/*
 * Init fills the row and rebuilds every group toggle. Each toggle's callback changes the override
 * and then calls Init again, so the row is redrawn from the current settings after every change.
 */
using landetor.Common;
using landetor.Content;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Debug settings row for one experiment: one toggle per group that forces the player into
	/// that group (a settings override), and which group the player is in now.
	/// </summary>
	public class DebugSettingsExperiment : MonoBehaviour
	{
		public Text nameText;
		public Text assignedGroupText;
		public Transform groupList;
		public ToggleButton groupTogglePrefab;

		public void Init(UserProgression userProgression, Settings settings, Experiment experiment)
		{
			nameText.text = experiment.experimentId.ToString();

			string assigned = "-";
			// The last matching entry wins; the row shows "-" when the player has no entry for
			// this experiment.
			foreach (var experimentData in userProgression.userProgressionData.experimentProgressionData.experiments)
			{
				if (experimentData.experimentId == experiment.experimentId.ToString())
				{
					assigned = experimentData.groupIndex.ToString();
				}
			}
			assignedGroupText.text = "Group: " + assigned;

			// Old toggles are destroyed first, because Init runs again after every toggle change
			// and would otherwise stack duplicates.
			RenderUtil.DestroyChildren(groupList);
			Settings.ExperimentsOverrides.ExperimentOverride experimentOverride = settings.GetExperimentOverride(experiment.experimentId);
			for (int i = 0; i < experiment.groups.Count; i++)
			{
				// Copying i gives each callback its own index; capturing the for variable would
				// leave every callback with the final value.
				int groupIndex = i;
				ToggleButton toggle = RenderUtil.InstantiatePrefab(groupTogglePrefab, groupList);
				toggle.Init(groupIndex + ": " + experiment.groups[i].description,
					experimentOverride != null && experimentOverride.groupIndex == groupIndex,
					delegate(bool isOn)
					{
						// Turning a toggle on makes its group the override; turning it off removes
						// the experiment's override whichever group it named.
						if (isOn)
						{
							settings.SetExperimentOverride(experiment.experimentId, groupIndex);
						}
						else
						{
							settings.RemoveExperimentOverride(experiment.experimentId);
						}
						Init(userProgression, settings, experiment);
					});
			}
		}
	}
}
