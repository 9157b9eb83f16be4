/*
 * Describes a list of tutorial-style popups, each with a prefab, a dialog, a popup kind and a
 * stinger placement, stored in a Unity asset so the list is edited as data. A disabled flag lets
 * an entry stay in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace landetor.GameLogic
{
    public class MetaTutorial : ScriptableObject
    {
        public enum PopupType
        {
            Tutorial,
            Story,
            Conversation,
        }

        public enum StingerPosition
        {
            None,
            Top,
            Bottom,
        }
        
        [System.Serializable]
        public class Modal
        {
            public string name;
            public bool disabled;

            public GameObject prefab;

            public Dialog dialog;
            public PopupType popupType;

            public StingerPosition stingerPosition;
        }
        
        public List<Modal> modals;
    }
}
