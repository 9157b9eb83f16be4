using System;
using landetor.Game;

namespace landetor.Menu
{
	/// <summary>
	/// A navigation target requested from a popup (a menu type, and for the unit profile the unit
	/// to open). The world menu carries it out the next time it is shown and then clears it.
	/// </summary>
	public static class ForceNavigation
	{
		public static Type menu;
		public static UnitType unitType;

		public static void ForceNavigate(Type menu, UnitType unitType = null)
		{
			ForceNavigation.menu = menu;
			ForceNavigation.unitType = unitType;
		}

		public static bool IsForceNavigate()
		{
			return menu != null;
		}

		public static void Clear()
		{
			menu = null;
			unitType = null;
		}
	}
}
