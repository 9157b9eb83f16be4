/*
 * Holds a note text and a ready flag; the component disables itself on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoTextNote : MonoBehaviour
{
	public bool isReady = true;

	public string TextInfo = "Text here... /n Press Lock when finish.";

	public void SwitchToggle()
	{
		isReady = !isReady;
	}

	private void Start()
	{
		base.enabled = false;
	}
}
