/*
 * Wraps a BasicPopup modal and steps through the modals of a MetaTutorial one at a time. The
 * constructor places the popup under the menu canvas, builds the tutorial popup for the current
 * modal index, then hides both, so Show must be called to display anything. CloseAndTrack is
 * passed to each tutorial popup as its close callback. When it runs, it reports completion, hides
 * the popup, and either runs the stored callback once or moves on through ShowNext. ShowNext
 * raises the index, destroys the current popup and shows the next one. Once the index passes the
 * last modal no popup is built, so Show does nothing.
 */
using landetor.Game;
using landetor.GameLogic;
using landetor.Menu;
using UnityEngine;
using UnityEngine.Events;
using TeltaRex.Client.API.DataTypes;
using landetor.Common;
using TeltaRex.Core;

namespace landetor.Assets.Source.Menu
{
    public class BasicPopupContainer
    {
        readonly BasicPopup basicPopup;


        readonly MetaTutorial metaTutorial;

        private ModalManager modalManager;
        private MenuSetup menuSetup;

        private landetor.Assets.Source.Ui.TutorialPopup tutorialPopup = null;


        private VoidFunction closeCallback = null;

        /// <summary>
        /// When null or empty, CloseAndTrack sends no tracking event.
        /// </summary>
        string tutorialPopupId;

        /// <summary>
        /// This is used to know which modal that is being displayed in the tutorial popup
        /// </summary>
        int tutorialModalId = 0;

        StringReplaceParameters localizationParameters;

        public BasicPopupContainer(MetaTutorial metaTutorial, MenuSystems menuSystems, string tutorialPopupId = null, StringReplaceParameters localizationParameters = null)
        {
            this.modalManager = menuSystems.modalManager;
            this.tutorialPopupId = tutorialPopupId;
            this.metaTutorial = metaTutorial;
            this.menuSetup = Globals.Get().menuSetup;
            // A fresh parameter set is used when none is given, so AddLocalizationParameter never
            // has to check for null.
            this.localizationParameters = localizationParameters != null ? localizationParameters : new StringReplaceParameters();

            basicPopup = RenderUtil.InstantiatePrefab<BasicPopup>(menuSetup.basicPopupContainer, menuSystems.canvasTransform);
            basicPopup.metaTutorial = metaTutorial;

            tutorialPopup = CreatTutorialPopup();

            Hide();
        }

        public void AddLocalizationParameter(string parameterName, string parameterValue)
        {
            // Adds to the parameter set that CreatTutorialPopup passes to every tutorial popup's
            // Init, so the value also reaches popups built later by ShowNext.
            this.localizationParameters.parameters.Add(parameterName, parameterValue);
        }

        private landetor.Assets.Source.Ui.TutorialPopup CreatTutorialPopup()
        {
            // Past the last modal no popup is built: with 3 modals, index 3 returns null.
            if (tutorialModalId >= metaTutorial.modals.Count)
                return null;

            MetaTutorial.Modal tutorialModal = metaTutorial.modals[tutorialModalId];

            // The optional modal prefab is instantiated under the same popup before the dialog,
            // making it an earlier sibling.
            if (tutorialModal.prefab)
                RenderUtil.InstantiatePrefab(tutorialModal.prefab, basicPopup.transform);

            var tutorialPopup = RenderUtil.InstantiatePrefab<landetor.Assets.Source.Ui.TutorialPopup>(GetPopupPrefab(tutorialModal.popupType), basicPopup.transform);
            tutorialPopup.Init(tutorialModal.dialog, tutorialModal.stingerPosition, localizationParameters);

            return tutorialPopup;
        }

        private landetor.Assets.Source.Ui.TutorialPopup GetPopupPrefab(MetaTutorial.PopupType popupType)
        {
            // Conversation and Story have their own prefabs; any other popup type falls back to
            // the plain tutorial prefab.
            if (popupType == MetaTutorial.PopupType.Conversation)
                return menuSetup.conversationPopup;
            else if (popupType == MetaTutorial.PopupType.Story)
                return menuSetup.storytellingPopup;

            return this.menuSetup.tutorialPopup;
        }

        public void Show(VoidFunction closeCallback = null)
        {
            // Replaced on every call, including with null, so an older callback is dropped.
            this.closeCallback = closeCallback;

            // After ShowNext has destroyed the previous popup, the popup for the new index is
            // built here.
            if (!tutorialPopup)
                tutorialPopup = CreatTutorialPopup();

            // When no modals remain, no modal is shown and no sound plays.
            if (tutorialPopup)
            {
                modalManager.Show(basicPopup, 450);

                tutorialPopup.Show(CloseAndTrack);

                Globals.Get().soundManager.PlaySoundEvent(Globals.Get().soundSetup.tutorialPopupSFX);

            }
        }

        public void ShowNext(VoidFunction closeCallback = null)
        {
            // The index is raised before Show so that CreatTutorialPopup picks the next modal.
            tutorialModalId++;

            if (tutorialPopup)
            {
                Object.Destroy(tutorialPopup.gameObject);
                // Clearing the field makes Show build a new popup instead of reusing the destroyed
                // one.
                tutorialPopup = null;
            }

            Show(closeCallback);
        }

        public void Hide()
        {
            if (tutorialPopup)
            {
                tutorialPopup.Hide();
            }

            if (basicPopup)
            {
                basicPopup.Hide();
            }
        }

        public bool IsOpen()
        {
            return basicPopup.IsOpen();
        }

        public void Destroy()
        {
            if (basicPopup)
            {
                Object.Destroy(basicPopup.gameObject);
            }
            // The tutorial popup is a child of basicPopup, so it is destroyed with it in any case.
            if (tutorialPopup)
                Object.Destroy(tutorialPopup.gameObject);
        }

        public void SetText(string text)
        {
            if (tutorialPopup)
                tutorialPopup.SetText(text);
        }

        public void SetHighlightPosition(Vector2 position)
        {
            if (tutorialPopup)
                tutorialPopup.SetHighlightPosition(position);
        }

        public void SetHighlightSize(Vector2 size)
        {
            if (tutorialPopup)
                tutorialPopup.SetHighlightSize(size);
        }

        public void CloseAndTrack()
        {
            // Only acts while the basic popup reports open, because Hide below closes it.
            if (IsOpen())
            {
                if (!string.IsNullOrEmpty(tutorialPopupId))
                {
                    // The event id joins the popup id and the modal index, for example "intro_2"
                    // for id "intro" at index 2.
                    Globals.Get().gameServices.gameTrackingServices.ftueTrackingService.TrackTutorialComplete(tutorialPopupId + "_" + tutorialModalId);
                }

                Hide();

                // The callback is copied and cleared before it is invoked, so it fires only once,
                // and a Show call made inside it keeps its own new callback.
                VoidFunction closeCallback = this.closeCallback;
                this.closeCallback = null;
                if (DelegateHelper.IsValidCallback(closeCallback))
                    closeCallback();
                else
                    this.ShowNext();
            }
        }
    }
}
