/*
 * Shows one part of a multi-part tutorial Dialog as a popup that fades in on a delay set by its
 * part index. Init stores the dialog, part index and localization parameters, wires the close
 * callback, clears buttons and icons, picks the stinger, and then runs Update and UpdateText once
 * so the first frame is already right. Each frame, Update sets which pieces are visible, flips the
 * connector to the part's side, holds the animator off until the delay has passed, and rebuilds
 * icons when their count changes. Text comes from an override or the current part, and empty text
 * deactivates the whole popup. Show and Hide toggle the hiding flag and the animator bools.
 */
using System;
using landetor.GameLogic;
using landetor.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using landetor.Game;
using static landetor.GameLogic.MetaTutorial;
using landetor.Menu;

namespace landetor.Assets.Source.Ui
{
    public class TutorialPopupPopup : MonoBehaviour
    {
        //Properties
        public Text message;

        //Properties
        public Button closeButton;

        //Properties
        public Transform unitContainer;

        //Properties
        public Animator popupAnimator;

        //Properties
        public GameObject iconArea;

        //Properties
        public GameObject buttonArea;

        //Properties
        public GameObject buttonPrefab;

        //Properties
        public GameObject connector;

        //Properties
        public Transform topStinger;

        //Properties
        public Transform bottomStinger;

        //Properties
        public CanvasGroup canvasGroup;

        //Private fields
        private MenuSetup menuSetup;

        //Private fields
        private Dialog dialog;

        //Private fields
        private int part;

        //Private fields
        private float startTime;

        //Private fields
        private bool hiding;

        //Private fields
        private ILocalizationParams localizationParameters;

        //Private fields
        private string overrideText;

        public TutorialPopupPopup()
        {
        }//TutorialPopupPopup


        //Methods
        public void Init(Dialog dialog, StingerPosition stingerPosition, UnityAction closeButtonCallback, int part, ILocalizationParams localizationParameters = null)
        {
            this.dialog = dialog;
            this.part = part;
            menuSetup = Globals.Get().menuSetup;
            this.localizationParameters = localizationParameters;
            ResetStartTime();
            if (closeButton)
            {
                // Clearing first keeps a reused popup from firing callbacks from earlier Init
                // calls.
                closeButton.onClick.RemoveAllListeners();
                closeButton.onClick.AddListener(closeButtonCallback);
            }
            if (buttonArea)
            {
                buttonArea.SetActive(false);
                RenderUtil.DestroyChildren(buttonArea);
            }
            if (iconArea)
            {
                iconArea.SetActive(false);
                RenderUtil.DestroyChildren(iconArea);
            }
            // Stingers are only toggled when both exist, so a popup with one stinger keeps it as
            // the prefab set it.
            if (topStinger != null && bottomStinger != null)
            {
                topStinger.gameObject.SetActive(stingerPosition == StingerPosition.Top);
                bottomStinger.gameObject.SetActive(stingerPosition == StingerPosition.Bottom);
            }
            // Update runs before UpdateText, so the layout and the zero alpha are in place before
            // the text can activate the object.
            Update();
            UpdateText();
        }

        //Methods
        public void ResetStartTime()
        {
            startTime = Time.time;
        }//ResetStartTime


        //Methods
        public void SetPart(int part)
        {
            this.part = part;
        }//SetPart


        //Methods
        public void Show()
        {
            // A single-part dialog starts its show animation at once; for multi-part dialogs
            // Update sets the bool after each part's delay.
            if ((dialog.parts.Count == 1) && (popupAnimator != null))
            {
                popupAnimator.SetBool("Show", true);
            }
            hiding = false;
            ResetStartTime();
            Update();
        }

        //Methods
        public void Hide()
        {
            // While hiding, Update leaves the alpha and the animator to the Hide animation.
            hiding = true;
            ResetStartTime();
            if (popupAnimator != null)
            {
                popupAnimator.SetBool("Hide", true);
            }
        }//Hide


        //Methods
        public void AddIcon(GameObject prefab)
        {
            if (iconArea)
            {
                iconArea.SetActive(true);
                RenderUtil.InstantiatePrefab(prefab, iconArea.transform, -1);
            }
        }

        //Methods
        public void AddButton(string buttonText, VoidFunction onClickCallback)
        {
            if (buttonArea && buttonPrefab)
            {
                buttonArea.SetActive(true);
                var button = RenderUtil.InstantiatePrefab<Button>(buttonPrefab, buttonArea.transform, -1);
                button.onClick.AddListener(() => { onClickCallback(); });
                var text = button.gameObject.GetComponentInChildren<Text>();
                text.text = buttonText;
            }
        }//AddButton


        //Methods
        public void SetText(string text)
        {
            overrideText = text;
            UpdateText();
        }//SetText


        //Methods
        public void UpdateText()
        {
            string text = null;
            // Override text wins over the dialog part, and a part index past the end falls back to
            // empty text.
            if (overrideText != null)
            {
                text = overrideText;
            }
            else if (part < dialog.parts.Count)
            {
                text = dialog.parts[part].GetDialogText(localizationParameters);
            }
            else
            {
                text = null;
            }
            if (text == null)
            {
                text = string.Empty;
            }
            // Visibility is only re-evaluated when the text actually changes, which avoids
            // SetActive calls every time UpdateText runs.
            if (!string.Equals(message.text, text))
            {
                message.text = text;
                UpdateVisibility();
            }
        }//UpdateText


        //Methods
        private void UpdateVisibility()
        {
            // Deactivating the GameObject also stops Unity from calling Update on it, so an empty
            // popup stays frozen until text is set again.
            if (string.IsNullOrEmpty(message.text))
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }
            else if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }//UpdateVisibility


        //Methods
        private void Update()
        {
            // Releasing the A key restarts the fade-in timing.
            if (Input.GetKeyUp(KeyCode.A))
            {
                ResetStartTime();
            }
            if (unitContainer)
            {
                // The unit container appears only on the first part, unless the dialog hides it.
                unitContainer.gameObject.SetActive(!dialog.hideRatatosk && part == 0);
            }
            if (part >= 0 && part < dialog.parts.Count)
            {
                var dialogPart = dialog.parts[part];
                // The close button is shown only on the last part, and only if the dialog allows
                // it.
                closeButton.gameObject.SetActive(dialog.closeButton && (part == dialog.parts.Count - 1));
                if (connector)
                {
                    connector.SetActive(part > 0);

                    var localPosition = connector.transform.localPosition;
                    // Even parts push the connector to positive x and odd parts to negative x,
                    // alternating sides. For example, an x of -40 becomes 40 on part 2 and stays
                    // -40 on part 3.
                    if (part % 2 == 0)
                    {
                        connector.transform.localPosition = new Vector3(Math.Abs(localPosition.x), localPosition.y, localPosition.z);
                    }
                    else
                    {
                        connector.transform.localPosition = new Vector3(-Math.Abs(localPosition.x), localPosition.y, localPosition.z);
                    }
                }
                if (canvasGroup && !hiding)
                {
                    // Each part waits for the start delay plus one fade-in delay per earlier part.
                    // For example, with a 0.5 s start delay and a 0.3 s fade-in delay, part 2
                    // reaches zero at 0.5 + 2 × 0.3 = 1.1 s after startTime.
                    var timeSinceStart = Time.time - startTime - menuSetup.tutorialPopupPartStartDelay - part * menuSetup.tutorialPopupPartFadeInDelay;
                    // The animator is disabled while waiting, so it cannot override the forced
                    // zero alpha.
                    popupAnimator.enabled = (timeSinceStart >= 0);
                    if (timeSinceStart <= 0f)
                    {
                        canvasGroup.alpha = 0f;
                    }
                    else
                    {
                        popupAnimator.SetBool("Show", true);
                    }
                }
                // Comparing child count with prefab count rebuilds icons only when the counts
                // differ. A part with a different set of the same size is not rebuilt.
                if (dialogPart != null && dialogPart.iconPrefabs != null && iconArea && iconArea.transform.childCount != dialogPart.iconPrefabs.Count)
                {
                    
                    RenderUtil.DestroyChildren(iconArea);
                    for (var f = 0; f < dialogPart.iconPrefabs.Count; f++)
                    {
                        AddIcon(dialogPart.iconPrefabs[f]);
                    }
                    // AddIcon activates the area for each icon it adds, so an empty list has to
                    // hide the area explicitly.
                    if (dialogPart.iconPrefabs.Count == 0)
                    {
                        iconArea.SetActive(false);
                    }
                }
            } 
            else
            {
                if (connector)
                {
                    connector.SetActive(false);
                }
                // With an out-of-range part, the close button depends only on the dialog flag.
                closeButton.gameObject.SetActive(dialog.closeButton);
            }
        }//Update
    }//TutorialPopupPopup
}//namespace
