/*
 * Drives the two-step first-summon tutorial: one popup per summoned unit, then a closing popup.
 * Init builds the three popups from prefabs and localization keys and fills the UNIT parameter
 * with each unit's display name. ShowSummonUnit and ShowFinalDialog both go through Show, which
 * hides every dialog, activates this object, subscribes to the unit profile's summon-complete
 * event and adds itself to the modal manager. Hide undoes this by closing the dialogs,
 * unsubscribing and setting isDone. A summon popup closes when the summon button completes; the
 * final popup closes through its own button.
 */
using landetor.GameLogic;

namespace landetor.Menu
{
    public class FirstSummonFtue : IModal
    {
        private landetor.Assets.Source.Menu.BasicPopupContainer firstSummonDialog;
        public MetaTutorial dialog1Prefab;

        private landetor.Assets.Source.Menu.BasicPopupContainer secondSummonDialog;
        public MetaTutorial dialog2Prefab;

        private landetor.Assets.Source.Menu.BasicPopupContainer finalDialog;
        public MetaTutorial dialog3Prefab;

        public UnityEngine.GameObject summonButtonAttentionCircle;

        /// <summary>
        /// Indexed by summon order: index 0 holds the first unit's popup and index 1 the second's.
        /// </summary>
        private readonly landetor.Assets.Source.Menu.BasicPopupContainer[] summonDialogs = new landetor.Assets.Source.Menu.BasicPopupContainer[2];

        private MenuSystems menuSystems;
        /// <summary>
        /// False while the tutorial is showing; set true in Hide and reset in Show and Init.
        /// </summary>
        private bool isDone;

        public void Init(MenuSystems menuSystems, Settings settings, landetor.Game.UnitType firstUnit, landetor.Game.UnitType secondUnit)
        {
            this.menuSystems = menuSystems;

            firstSummonDialog = new landetor.Assets.Source.Menu.BasicPopupContainer(dialog1Prefab, menuSystems, "intro_first_summon");
            firstSummonDialog.AddLocalizationParameter("UNIT", firstUnit.GetDisplayName());
            secondSummonDialog = new landetor.Assets.Source.Menu.BasicPopupContainer(dialog2Prefab, menuSystems, "intro_second_summon");
            secondSummonDialog.AddLocalizationParameter("UNIT", secondUnit.GetDisplayName());
            finalDialog = new landetor.Assets.Source.Menu.BasicPopupContainer(dialog3Prefab, menuSystems, "intro_summon_complete");

            summonDialogs[0] = firstSummonDialog;
            summonDialogs[1] = secondSummonDialog;

            isDone = false;

            menuSystems.UnitProfileMenu.onSummonButtonComplete += OnSummonButtonComplete;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// The unit argument must be 0 or 1, matching the slots filled in Init.
        /// </summary>
        public void ShowSummonUnit(int unit)
        {
            Show();
            // No callback is passed here, so this popup stays open until OnSummonButtonComplete
            // hides it.
            summonDialogs[unit].Show();
        }

        public void ShowFinalDialog()
        {
            Show();
            finalDialog.Show(OnDialogButton);
        }

        private void HideDialogs()
        {
            firstSummonDialog.Hide();
            secondSummonDialog.Hide();
            finalDialog.Hide();
        }

        private void Show()
        {
            isDone = false;

            HideDialogs();

            gameObject.SetActive(true);

            menuSystems.UnitProfileMenu.onSummonButtonComplete += OnSummonButtonComplete;

            menuSystems.modalManager.Add(this, 300, false);
        }

        private void OnSummonButtonComplete()
        {
            Hide();
        }

        public void Update()
        {
        }

        void OnDialogButton()
        {
            Hide();
        }

        private void Hide()
        {
            HideDialogs();

            isDone = true;

            // Unsubscribing means summon completions are ignored until the next Show subscribes
            // again.
            menuSystems.UnitProfileMenu.onSummonButtonComplete -= OnSummonButtonComplete;

            gameObject.SetActive(false);
        }

        public bool IsDone()
        {
            return isDone;
        }
    }
}
