/*
 * Stores a list of localization keys on an object that requires a Text component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

namespace landetor.Ui {
    [RequireComponent(typeof(Text))]
    public class LocalizedRandomText : MonoBehaviour {
        public List<string> localizedKeys;
    }
}
