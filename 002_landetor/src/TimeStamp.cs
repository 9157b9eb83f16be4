/*
 * Every frame, shows the seconds elapsed since start, rounded to a whole number, in the GUIText on
 * its object.
 */
using UnityEngine;

public class TimeStamp : MonoBehaviour {
    private float playedTime;
    private GUIText timeDisplay;

    private void Start()
    {
        playedTime = 0;
        timeDisplay = gameObject.GetComponent<GUIText>();
    }

    private void Update()
    {
        playedTime += Time.deltaTime;
        timeDisplay.text = Mathf.RoundToInt(playedTime).ToString();
    }
}
