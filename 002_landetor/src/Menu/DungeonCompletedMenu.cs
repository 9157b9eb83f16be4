/*
 * Modal that stores a callback in Show and, on Continue, hides itself as a forward transition
 * before invoking that callback.
 */
using UnityEngine;

namespace landetor.Menu
{
    public class DungeonCompletedMenu : IModal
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
            menuSystems.modalManager.Show(this);
        }

        public void Continue()
        {
            // The hide happens before the callback runs.
            UIUtils.Hide(this, forward: true);
            hideCallback();
        }
    }
}
