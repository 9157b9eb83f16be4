/*
 * Holds the Text that displays loading progress on a loading screen.
 */
using landetor;
using UnityEngine;
using UnityEngine.UI;

namespace Source.Ui {
    public class LoadingScreen : MonoBehaviour {
        public Text loadingProgress;
    }
}
