/*
 * Stores a callback in Show; Continue hides the popup and then runs that callback, so Show must
 * come before Continue.
 */
using UnityEngine;

namespace landetor.Menu
{
	public class MonsterEventCompletedMenu : IModal
	{
		VoidFunction hideCallback;
		MenuSystems menuSystems;

		public void Init(MenuSystems menuSystems)
		{
			this.menuSystems = menuSystems;
			gameObject.SetActive(false);
		}

		public void Show(VoidFunction hideCallback)
		{
			this.hideCallback = hideCallback;
			menuSystems.modalManager.Show(this, 0);
		}

		public void Continue()
		{
			UIUtils.Hide(this, true);
			hideCallback();
		}
	}
}
