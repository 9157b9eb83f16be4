/*
 * Serializable tutorial dialog data: a screen position, close-button and Ratatosk flags, text
 * parts with icon prefabs, highlights and arrows.
 */
using System.Collections.Generic;
using UnityEngine;
using landetor.Game;

namespace landetor.GameLogic
{
    [System.Serializable]
    public class DialogPart 
    {
        [Multiline(4)]
        public string text;
        public List<GameObject> iconPrefabs;
        public DialogPart() { }

        /// <summary>
        /// Returns LocalizationUtil.GetString for the stored text; parameters may be left null.
        /// </summary>
        public string GetDialogText(ILocalizationParams parameters = null)
        {
            return LocalizationUtil.GetString(text, parameters);
        }
    }

    [System.Serializable]

    public class TutorialArrow 
    {
        public Vector2 position;
        public float rotation;
        /// <summary>
        /// The 200 by 200 size and 0.5, 0.5 anchors are defaults for arrows that are not given
        /// other values.
        /// </summary>
        public Vector2 size = new Vector2(200.0f, 200.0f);
        public Vector2 anchors = new Vector2(0.5f, 0.5f);
        
    }

    [System.Serializable]
    public class Dialog
    {
        public Vector3 position;
        public bool closeButton = false;
        public bool hideRatatosk = false;
        public List<DialogPart> parts = new List<DialogPart>();
        public List<Highlight> highlights = new List<Highlight>();
        public List<TutorialArrow> arrows = new List<TutorialArrow>();

        public Dialog() { }

        /// <summary>
        /// Builds a dialog with one part holding text; that part's iconPrefabs stays null, and
        /// highlights and arrows stay empty.
        /// </summary>
        public Dialog(string text, Vector3 position, bool closeButton)
        {
            DialogPart part = new DialogPart();
            part.text = text;
            parts = new List<DialogPart>();
            parts.Add(part);
            this.position = position;
            this.closeButton = closeButton;
        }
    }
}
