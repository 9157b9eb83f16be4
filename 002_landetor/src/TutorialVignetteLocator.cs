/*
 * Stores a RectTransform and a falloff that the inspector limits to 0–20.
 */
using UnityEngine;

public class TutorialVignetteLocator : MonoBehaviour
{
    public RectTransform rectTransform;

    [Range(0,20)]
    public float falloff = 1;
}
