/*
 * Lists up to three locations where a given item can be found and shows them in a modal popup that
 * points at a chosen UI element. Show clears the previous entries, asks ItemFinder for matching
 * locations, builds one FindItemLocation row per result and hands the modal to the modal manager.
 * Init must run first because Show relies on the stored menu systems, progression and setup.
 */
using System.Collections.Generic;
using landetor.Game.Events;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Menu
{
    public class FindItemMenu : IModal
    {
        public Transform content;
        public GameObject findItemLocationPrefab;
        public StingerPopUp stingerPopup;
        private MenuSystems menuSystems;
        private UserProgression userProgression;
        private MenuSetup menuSetup;
        private landetor.Game.Universe universe;
        private VoidFunction onClose;

        public void Init(MenuSystems menuSystems, UserProgression userProgression, MenuSetup menuSetup, landetor.Game.Universe universe)
        {
            this.menuSystems = menuSystems;
            this.userProgression = userProgression;
            this.menuSetup = menuSetup;
            this.universe = universe;
        }

        public void Show(string itemId, RectTransform focusPopupAt, FindItemLocation.OnFindMethod onFind, VoidFunction onClose)
        {
            this.onClose = onClose;

            // Old rows are destroyed first so that repeated calls never stack results from earlier
            // searches.
            Common.RenderUtil.DestroyChildren(content.transform);

            var results = new List<Game.FindItemResult>();
            ItemFinder.FindLocationsWithItem(itemId, Globals.Get().universe.locations, results, userProgression);

            // Only the first three results are shown; for example, five matches produce three rows
            // and zero matches leave the list empty.
            for (int i = 0; i < results.Count && i < 3; i++)
            {
                var currentResult = results[i];
                var itemLocation = Common.RenderUtil.InstantiatePrefab<FindItemLocation>(findItemLocationPrefab, content.transform);
                itemLocation.Set(currentResult, onFind, menuSetup, universe);
            }

            stingerPopup.SetStingerTarget(focusPopupAt);

            menuSystems.modalManager.Show(this, 450, false, true, false, false);
        }

        public void Hide()
        {
            // The callback from the latest Show runs before the popup is deactivated.
            if (onClose != null) {
                onClose();
            }
            gameObject.SetActive(false);
        }
    }
}
