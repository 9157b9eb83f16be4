/*
 * Wraps a UI Toggle and its label, both set by Init; OnToggle passes the toggle's current state to
 * the stored callback.
 */
using landetor;
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour {
    public Toggle toggle;
    public Text label;
    private BoolFunction onToggle;

    public void Init(string text, bool value, BoolFunction onToggle) {
        this.onToggle = onToggle;
        toggle.isOn = value;
        label.text = text;
    }

    public void OnToggle() {
        onToggle(toggle.isOn);
    }
}
