using System;
using System.Collections.Generic;
using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// Colours that tell the players shown on the map apart: the n-th player drawn at a location
	/// marker gets the n-th colour. With no colours the avatars keep their own.
	/// </summary>
	[Serializable]
	public class LocationColors
	{
		public List<Color> playerColors = new List<Color>();

		/// <summary>
		/// Colours repeat when there are more players than colours.
		/// </summary>
		public Color GetPlayerColor(int index)
		{
			return playerColors.Count > 0 ? playerColors[index % playerColors.Count] : Color.white;
		}
	}
}
