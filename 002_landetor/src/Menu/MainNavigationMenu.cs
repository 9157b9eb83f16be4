using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// One screen of the main navigation strip (store, team, play, guild). MainNavigationMenus
	/// tells each screen when it gains or loses focus and when it is about to be scrolled over
	/// and has been scrolled past, so it can show itself only while it can be seen.
	/// </summary>
	public abstract class MainNavigationMenu : MonoBehaviour
	{
		public abstract void OnFocus();

		public abstract void OnLoseFocus();

		public abstract void OnWillScrollPast();

		public abstract void OnScrolledPast();
	}
}
