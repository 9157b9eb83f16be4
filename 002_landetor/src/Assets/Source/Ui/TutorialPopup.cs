/*
 * Drives a tutorial overlay from a Dialog: it spawns one popup per dialog part and one arrow per
 * dialog arrow, plus a vignette that shades the screen except around highlight regions. Init
 * builds the lookup tables and the vignette, and it must run before Show, Hide or Update, because
 * all of them read the dialog and the vignette. Each frame Update re-syncs parts, arrows,
 * highlights and position from the dialog. It then eases transitionMultiplier toward 1 while
 * showing or toward 0 while hiding, and that value fades the vignette and shrinks each highlight
 * from its start scale down to its real size. Highlight position and size can be overridden at
 * runtime, which replaces the dialog's highlights with a single copied highlight.
 */
using System;
using landetor.Common;
using System.Collections.Generic;
using TeltaRex.Core;
using UnityEngine;
using UnityEngine.UI;
using landetor.Game;
using landetor.GameLogic;
using Object = UnityEngine.Object;

namespace landetor.Assets.Source.Ui {
    public class TutorialPopup : MonoBehaviour {
        /// <summary>
        /// One popup per dialog part, with the list index matching the part index; UpdateParts
        /// rebuilds the list whenever the counts differ.
        /// </summary>
        private readonly List<TutorialPopupPopup> popups = new List<TutorialPopupPopup>();

        public GameObject inputBlocker;
        public Transform popupTransform;
        public GameObject tutorialPopupPopupPrefab;
        public GameObject arrowPrefab;

        /// <summary>
        /// Share of the remaining distance covered per Update call: while showing, 0 becomes 0.1,
        /// then 0.19, then 0.271; while hiding, the multiplier loses twice that share, so 1 becomes
        /// 0.8, then 0.64.
        /// </summary>
        public float vignetteIntroSpeed = 0.1f;

        public float highlightStartScaleSmall = 1.2f;
        public float highlightStartScaleMedium = 1.5f;
        public float highlightStartScaleLarge = 2f;

        public float highlightFalloffNormal;
        public float highlightFalloffNarrow;
        public float highlightFalloffWide;

        /// <summary>
        /// Arrow instances, paired by index with dialog.arrows.
        /// </summary>
        private readonly List<GameObject> arrows = new List<GameObject>();

        private TutorialVignette vignette;
        /// <summary>
        /// 0 means just opened or fully hidden and 1 means fully shown; it sets the vignette alpha
        /// and the current highlight scale.
        /// </summary>
        private float transitionMultiplier;

        private Dialog dialog;

        private bool hiding;

        /// <summary>
        /// Null until SetHighlightPosition or SetHighlightSize is first called; once set,
        /// GetHightlights returns it instead of dialog.highlights.
        /// </summary>
        private List<landetor.GameLogic.Highlight> overrideHighlights;

        /// <summary>
        /// Highlight count the vignette was last cleared for; -1 makes the first UpdateHighlights
        /// always clear the vignette.
        /// </summary>
        private int numHighlights = -1;
        private MetaTutorial.StingerPosition stingerPosition;
        private UnityEngine.Events.UnityAction closeButtonCallback;
        private ILocalizationParams localizationParameters;

        public void Init(Dialog dialog, MetaTutorial.StingerPosition stingerPosition = MetaTutorial.StingerPosition.None, ILocalizationParams localizationParameters = null) {
            this.dialog = dialog;
            this.stingerPosition = stingerPosition;
            this.localizationParameters = localizationParameters;

            //convert from enum to float scale amount, will use index 0 for Normal (1.0) and so on
            startScaleConstants = new float[] {
                1.0f,
                this.highlightStartScaleSmall,
                this.highlightStartScaleMedium,
                this.highlightStartScaleLarge,
            };
            //convert from enum to float scale amount, will use index 1 for Narrow and so on
            fallOffConstants = new float[] {
                this.highlightFalloffNormal,
                this.highlightFalloffNarrow,
                this.highlightFalloffWide
            };

            // Parts and arrows do not need the vignette, but UpdateHighlights does, so it runs
            // only after the vignette is instantiated.
            UpdateParts();
            UpdateArrows();

            vignette = RenderUtil.InstantiatePrefab<TutorialVignette>(Globals.Get().menuSetup.tutorialPopupVignette, transform);
            // Made the first sibling so the vignette renders behind the popups and arrows, because
            // later UI siblings draw on top.
            vignette.transform.SetAsFirstSibling();

            UpdateHighlights();

            // The popup's own blocker follows dialog.closeButton, here and again on every Update.
            if (inputBlocker) inputBlocker.SetActive(dialog.closeButton);

            SetPosition(dialog.position);
        }


        public void SetPosition(Vector3 localPosition)
        {
            popupTransform.localPosition = localPosition;
        }


        /// <summary>
        /// Stores the close callback and restarts the intro from multiplier 0, then runs one Update
        /// at once so the first frame already shows the synced state.
        /// </summary>
        public void Show(UnityEngine.Events.UnityAction onClose) {
            this.closeButtonCallback = onClose;

            hiding = false;
            gameObject.SetActive(true);
            transitionMultiplier = 0;
            for (int i = 0; i < popups.Count; i++) {
                popups[i].Show();
            }

            Update();
        }

        /// <summary>
        /// If the intro was nearly done (above 0.9), the object stays active so the popups can play
        /// their hide; otherwise it is switched off at once. Either way the multiplier restarts at
        /// 1, so the fade-out in Update begins from full.
        /// </summary>
        public void Hide() {
            hiding = true;
            //force activate here!                    
            if(transitionMultiplier > 0.9f) {
                gameObject.SetActive(true);
                for(int i = 0; i < popups.Count; i++) {
                    popups[i].Hide();
                }
            } else {
                gameObject.SetActive(false);
            }
           
            transitionMultiplier = 1;
            Update();
        }

        /// <summary>
        /// Only affects the first part's popup, and throws if the dialog has no parts.
        /// </summary>
        public void SetText(string text) {
            popups[0].SetText(text);
        }

        public void AddButton(string buttonText, landetor.VoidFunction onClickCallback) {
            popups[0].AddButton(buttonText, onClickCallback);
        }

        private float[] startScaleConstants;
        /// <summary>
        /// Casts the enum to an index into the table built in Init, so the enum's integer values
        /// must follow that table's order; a value past the end throws.
        /// </summary>
        private float GetStartScale(Highlight.StartScale startScale)
        {
            return startScaleConstants[(int) startScale];
        }

        private float[] fallOffConstants;
        /// <summary>
        /// Same indexing rule as GetStartScale, applied to the falloff table.
        /// </summary>
        private float GetFalloff(Highlight.Falloff falloff)
        {
            return fallOffConstants[(int)falloff];
        }
        /// <summary>
        /// Interpolates from startScale at multiplier 0 down to 1 at multiplier 1: with startScale
        /// 2 and multiplier 0.5 it returns 2 - 1 * 0.5 = 1.5.
        /// </summary>
        private float GetCurrentScale(float startScale)
        {
            return startScale - (startScale-1) * transitionMultiplier;            
        }

        internal void EnableCloseButton(bool enable)
        {
            for (int i = 0; i < popups.Count; i++)
            {
                popups[i].closeButton.interactable = enable;
            }
        }

        /// <summary>
        /// The first call copies the dialog's first highlight, or a default one, into a one-entry
        /// override list; later changes to dialog.highlights are then ignored.
        /// </summary>
        public void SetHighlightPosition(Vector2 pos) {
            if (overrideHighlights == null) {
                overrideHighlights = new List<Highlight>();
                Highlight highlight = dialog.highlights.Count > 0 ? dialog.highlights[0].Copy() : new Highlight();
                overrideHighlights.Add(highlight);
            } 
            if(overrideHighlights.Count > 0) {
                overrideHighlights[0].position = pos;
            }
            
        }

        /// <summary>
        /// Creates the override the same way as SetHighlightPosition, so either call may come
        /// first.
        /// </summary>
        public void SetHighlightSize(Vector2 size) {
            if (overrideHighlights == null) {
                overrideHighlights = new List<Highlight>();
                Highlight highlight = dialog.highlights.Count > 0 ? dialog.highlights[0].Copy() : new Highlight();
                overrideHighlights.Add(highlight);
            }
            if(overrideHighlights.Count > 0) {
                overrideHighlights[0].size = size;
            }
        }

        private List<landetor.GameLogic.Highlight> GetHightlights() {
            return overrideHighlights != null ? overrideHighlights : dialog.highlights;
        }

        /// <summary>
        /// Returns 0 when the chosen list is null.
        /// </summary>
        private int GetHighlightCount() {
            List<landetor.GameLogic.Highlight> highlights = GetHightlights();
            if(highlights != null) {
                return highlights.Count;
            }
            return 0;
        }

        private void ClearPopups() {
            for (int i = 0; i < popups.Count; i++) {
                Destroy(popups[i].gameObject);
            }
            popups.Clear();
        }

        /// <summary>
        /// Rebuilds every popup when the part count changes; otherwise it rebinds each popup to its
        /// part index and refreshes its text, and this runs every frame from Update.
        /// </summary>
        private void UpdateParts() {
            if (dialog.parts.Count != popups.Count) {
                ClearPopups();
                for (int i = 0; i < dialog.parts.Count; i++) {
                    TutorialPopupPopup tutorialPopup = RenderUtil.InstantiatePrefab<TutorialPopupPopup>(tutorialPopupPopupPrefab, popupTransform);
                    tutorialPopup.Init(dialog, stingerPosition, OnCloseButtonPressed, i, localizationParameters);
                    popups.Add(tutorialPopup);
                }
            } else {
                for (int i = 0; i < popups.Count; i++) {
                    popups[i].SetPart(i);
                    popups[i].UpdateText();
                }
            }
        }

        /// <summary>
        /// Arrow objects are recreated only when the count differs, but their layout is reapplied
        /// from dialog.arrows on every call.
        /// </summary>
        private void UpdateArrows() {
            if (dialog.arrows.Count != arrows.Count) {
                for (int i = 0; i < arrows.Count; i++) {
                    Destroy(arrows[i]);
                }
                arrows.Clear();
                for (int i = 0; i < dialog.arrows.Count; i++) {
                    GameObject arrow = RenderUtil.InstantiatePrefab(arrowPrefab, transform);
                    arrows.Add(arrow);
                }
            }

            for (int i = 0; i < arrows.Count; i++) {
                var arrow = dialog.arrows[i];
                RectTransform rect = arrows[i].GetComponent<RectTransform>();
                if (rect) {
                    // Min and max anchors sit on the same point, so sizeDelta is the arrow's
                    // absolute size and anchoredPosition is an offset from that point.
                    rect.anchorMin = arrow.anchors;
                    rect.anchorMax = arrow.anchors;
                    rect.sizeDelta = arrow.size;
                    rect.anchoredPosition = new Vector3(arrow.position.x, arrow.position.y);
                    arrows[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, arrow.rotation));
                }
            }
        }

        /// <summary>
        /// The callback is cleared after it is invoked, so a second press does nothing until Show
        /// supplies a new one.
        /// </summary>
        private void OnCloseButtonPressed() {
            if (DelegateHelper.IsValidCallback(closeButtonCallback))
            {
                closeButtonCallback.Invoke();
            }
            closeButtonCallback = null;
          
        }

        private void UpdateVignetteInputBlocker() {

            // Active only when there is no close button and exactly one highlight; the offsets
            // come from dialog.highlights[0] even when overrides are in use.
            vignette.inputBlocker.SetActive(!dialog.closeButton && GetHighlightCount() == 1);

            RectTransform blockerTransform = vignette.inputBlocker.GetComponent<RectTransform>();
            List<Highlight> highlights = dialog.highlights;
            if (highlights != null && highlights.Count > 0) {
                blockerTransform.offsetMin = highlights[0].inputBlockerOffsetMin;
                blockerTransform.offsetMax = highlights[0].inputBlockerOffsetMax;
            } else {
                blockerTransform.offsetMin = new Vector2(0, 0);
                blockerTransform.offsetMax = new Vector2(0, 0);
            }
        }

        /// <summary>
        /// Vignette slots are cleared only when the count changes, and every slot is rewritten by
        /// index on each call; a null list clears once and hides the vignette.
        /// </summary>
        private void UpdateHighlights() {
            List<landetor.GameLogic.Highlight> highlights = GetHightlights();
            if (highlights != null) {
                if (numHighlights != highlights.Count) {
                    vignette.ClearHighlights();
                    numHighlights = highlights.Count;
                }

                for (int i = 0; i < highlights.Count; i++) {
                    Highlight highlight = highlights[i];

                    float startScale = GetStartScale(highlight.startScale);

                    vignette.UpdateHighlight(i, highlight.position, highlight.size * GetCurrentScale(startScale),
                        highlight.anchors, GetFalloff(highlight.falloff));
                }

                // An empty highlight list hides the vignette entirely.
                vignette.gameObject.SetActive(highlights.Count > 0);
            } else if (numHighlights != 0) {
                numHighlights = 0;
                vignette.ClearHighlights();
                vignette.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Called by Unity each frame while active, and also directly by Show and Hide.
        /// </summary>
        void Update() {
            UpdateParts();
            UpdateArrows();
            UpdateHighlights();

            if (inputBlocker) inputBlocker.SetActive(dialog.closeButton);

            SetPosition(dialog.position);
            UpdateVignetteInputBlocker();

            // While showing, (m - 1) * speed is negative, so m rises toward 1; while hiding, m
            // shrinks by 2 * speed * m each call, so with speed 0.1 it goes 1 to 0.8.
            float modifier = ((hiding ? transitionMultiplier * 2 : transitionMultiplier - 1) * vignetteIntroSpeed);
            transitionMultiplier -= modifier;

            vignette.SetAlpha(transitionMultiplier);
            if (hiding) {
                // The geometric decay never reaches exactly 0, so below 0.02 it snaps to 0 and the
                // object deactivates.
                if (transitionMultiplier <= 0.02f) {
                    transitionMultiplier = 0;
                    hiding = false;
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
