/*
 * Debug UI for trying runtime skin combining: an FPS counter is added on wake, and OnGUI draws
 * immediate-mode buttons every frame. The buttons switch between combined and separate display,
 * take or release units, toggle animation and return to the World scene.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AdvancedFPSCounter;

namespace landetor.Scripts {
	public class RuntimeSkinTest : MonoBehaviour {

		public RuntimeSkinCombine runtimeSkinCombine;

		void Awake () {
			AFPSCounter.AddToScene();
		}

		void Update () {
		}

		void OnGUI () {
			// combine button
			if (GUI.Button (new Rect (200, 0, 200, 60), runtimeSkinCombine.IsCombined () ? "Show Separate" : "Show Combined")) {
				if (runtimeSkinCombine.IsCombined ())
					runtimeSkinCombine.HideCombined ();
				else
					runtimeSkinCombine.ShowCombined ();
			}
			// add/remove units buttons
			if (runtimeSkinCombine.IsCombined ()) {
				// The + and - buttons appear only in combined mode, + only while a unit is still
				// free and - only while one is in use; - releases the first used unit.
				if (runtimeSkinCombine.GetNumUsedUnits () < runtimeSkinCombine.GetNumUnits () && GUI.Button (new Rect (200, 60, 100, 60), "+")) {
					runtimeSkinCombine.GetUnit ();
				}
				if (runtimeSkinCombine.GetNumUsedUnits () > 0 && GUI.Button (new Rect (300, 60, 100, 60), "-")) {
					runtimeSkinCombine.ReleaseUnit (runtimeSkinCombine.GetFirstUsedUnit());
				}
			} 
			// animation button
			if (GUI.Button (new Rect (200, 120, 200, 60), runtimeSkinCombine.animating ? "Animating" : "Stopped"))
				runtimeSkinCombine.ToggleAnimations ();
			// quit button
			if (GUI.Button (new Rect (0, 0, 200, 60), "Quit")) { 
				Quit();
			}
		}
		void Quit() {
			Loader.LoadScene ("World");
		}
	}
}
