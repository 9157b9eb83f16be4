using System;
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using PlayerProfile = landetor.Client.Services.PlayerProfileService.PlayerProfile;

namespace landetor.Menu
{
	/// <summary>
	/// Place of a location marker in a scene or menu. The id is matched against the locations'
	/// locationMarkerId; Setup refreshes the marker from the location's current state.
	/// </summary>
	public class LocationMarkerHolder : MonoBehaviour
	{
		public string id;
		public LocationMarker locationMarker;

		public Location location
		{
			get { return Globals.Get().universe.GetLocationForLocationMarker(id); }
		}

		/// <summary>
		/// The marker shows when active and the location is visible (always in cheat mode), and a
		/// dev location only with dev locations enabled. It can't be tapped during the store
		/// tutorial. Players are drawn on world markers only.
		/// </summary>
		public void Setup(bool active, LocationColors locationColors, UserProgression userProgression, List<Quest> quests, List<PlayerProfile> players, Universe universe, bool inCheatMode, bool devLocationsEnabled, bool showPlanningLocationNames, int playerLevel, DateTime serverTimeUtc, bool inStoreTutorial, bool inDungeon)
		{
			Location location = universe.GetLocationForLocationMarker(id);
			if (!location || (location.dev && !devLocationsEnabled))
			{
				locationMarker.gameObject.SetActive(false);
				return;
			}

			LocationStateResolver.LocationState locationState = userProgression.locationStateResolver.GetLocationState(location)
				?? userProgression.locationStateResolver.GetLocationState(location, serverTimeUtc);
			bool visible = active && (locationState.visible || inCheatMode);
			locationMarker.gameObject.SetActive(visible);
			if (visible)
			{
				locationMarker.UpdateMarker(location, locationState, locationColors, quests, inDungeon ? new List<PlayerProfile>() : players,
					showPlanningLocationNames, playerLevel, !inStoreTutorial);
			}
		}
	}
}
