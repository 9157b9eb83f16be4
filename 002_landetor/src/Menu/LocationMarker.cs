using System;
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;
using PlayerProfile = landetor.Client.Services.PlayerProfileService.PlayerProfile;

namespace landetor.Menu
{
	/// <summary>
	/// The marker of one location on the map: tapped through its collider, and showing the
	/// location's state (locked, open, completed), its timer, a quest mark, the level needed, the
	/// players last seen there and the paths to the locations it leads to.
	/// </summary>
	public class LocationMarker : MonoBehaviour
	{
		public Collider locationCollider;
		public GameObject marker;
		public GameObject lockedIcon;
		public GameObject completedIcon;
		public GameObject questIcon;
		public GameObject tutorialHighlight;
		public Text nameText;
		public Text timeText;
		public Text levelText;
		public List<Image> playerAvatars = new List<Image>();
		/// <summary>
		/// Stretched between this marker and the next for each path; its length runs along z.
		/// </summary>
		public GameObject pathPrefab;

		[NonSerialized]
		public LocationStateResolver.LocationState locationState;

		private readonly List<GameObject> paths = new List<GameObject>();

		/// <summary>
		/// Adds a path from this marker to the given one. Paths are shown once this location is
		/// completed.
		/// </summary>
		public void AddLine(LocationMarker to)
		{
			Vector3 from = marker.transform.position;
			Vector3 direction = to.marker.transform.position - from;
			GameObject path = Instantiate(pathPrefab);
			path.transform.SetParent(transform, true);
			path.transform.position = from + direction * 0.5f;
			path.transform.rotation = Quaternion.LookRotation(direction);
			Vector3 scale = path.transform.localScale;
			scale.z = direction.magnitude;
			path.transform.localScale = scale;
			path.SetActive(locationState != null && locationState.completed);
			paths.Add(path);
		}

		public void SetTutorialHighlighted(bool highlighted)
		{
			tutorialHighlight.SetActive(highlighted);
		}

		public void UpdateMarker(Location location, LocationStateResolver.LocationState locationState, LocationColors locationColors, List<Quest> quests, List<PlayerProfile> players, bool showName, int playerLevel, bool clickable)
		{
			this.locationState = locationState;

			bool open = locationState.reached && locationState.canStart;
			lockedIcon.SetActive(!open && !locationState.completed);
			completedIcon.SetActive(locationState.completed);
			locationCollider.enabled = clickable;

			nameText.gameObject.SetActive(showName);
			nameText.text = location.name;

			timeText.gameObject.SetActive(location.IsTimedEvent && !string.IsNullOrEmpty(locationState.time));
			timeText.text = locationState.time;

			int requiredLevel = location.unlockCriteria.requiredHeroLevel;
			levelText.gameObject.SetActive(playerLevel < requiredLevel);
			levelText.text = "Lv " + requiredLevel;

			bool hasQuest = false;
			foreach (Quest quest in quests)
			{
				if (quest.startCriteria.location == location || quest.GetClaimLocation() == location)
				{
					hasQuest = true;
					break;
				}
			}
			questIcon.SetActive(hasQuest);

			int numPlayers = 0;
			foreach (PlayerProfile player in players)
			{
				if (numPlayers < playerAvatars.Count && player.lastPlayedLocation == location.id)
				{
					playerAvatars[numPlayers].sprite = player.avatarIcon;
					playerAvatars[numPlayers].color = locationColors.GetPlayerColor(numPlayers);
					numPlayers++;
				}
			}
			for (int i = 0; i < playerAvatars.Count; i++)
			{
				playerAvatars[i].gameObject.SetActive(i < numPlayers);
			}

			foreach (GameObject path in paths)
			{
				path.SetActive(locationState.completed);
			}
		}
	}
}
