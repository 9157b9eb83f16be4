/*
 * Drives a tutorial overlay Image whose material has four highlight slots, one per locator.
 * Callers place highlights with UpdateHighlight and fade the overlay with SetAlpha. Each Update
 * converts every active locator's world-space rectangle into the shader's center, height, falloff
 * and roundness values. The material is copied in play mode, so these writes stay on this
 * instance.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TutorialVignette : MonoBehaviour
{
    /// <summary>
    /// Static, so the Q toggle affects every vignette instance at once.
    /// </summary>
    public static bool showDebugInputArea = false;

    public List<TutorialVignetteLocator> locators;
    public Image image;
    public GameObject inputBlocker;

    private Image inputBlockerImage;
    private Material imageMaterial;
    private Color startColor;
    /// <summary>
    /// Property IDs for _Location_01 to _04 and _Roundness_01 to _04, shared by all instances and
    /// built once by CreateHashes.
    /// </summary>
    private static int[] locationHashes;
    private static int[] roundnessHashes;
    /// <summary>
    /// Reused buffer for GetWorldCorners, avoiding an allocation per locator per frame.
    /// </summary>
    readonly Vector3[] fourCorners = new Vector3[4];

    void Start()
    {
        if (!image)
        {
            return;
        }

        if (Application.isPlaying)
        {
            // cloning material
            imageMaterial = new Material(image.material);
            image.material = imageMaterial;
        }
        else
        {
            imageMaterial = image.material;
        }

        // The overlay starts fully transparent; SetAlpha later scales the alpha of startColor.
        startColor = new Color(1f, 1f, 1f, 1f);
        imageMaterial.color = new Color(startColor.r, startColor.g, startColor.b, 0f);
    }

    private void UpdateInputBlockerDebugArea()
    {
        if (showDebugInputArea)
        {
            if (!inputBlockerImage)
            {
                // The debug image is added on the first toggle and is afterwards only enabled or
                // disabled. raycastTarget is off, so it is not itself a raycast target.
                inputBlockerImage = inputBlocker.AddComponent<Image>();
                inputBlockerImage.raycastTarget = false;
                inputBlockerImage.color = new Color(1f, 1f, 1f, .5f);
            }
        }

        if (inputBlockerImage)
        {
            inputBlockerImage.enabled = showDebugInputArea;
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Q))
        {
            showDebugInputArea = !showDebugInputArea;
        }
        UpdateInputBlockerDebugArea();

        UpdateState();
    }

    void CreateHashes()
    {
        if (locationHashes == null)
        {
            locationHashes = new int[4];
            roundnessHashes = new int[4];

            for (var i = 0; i < 4; i++)
            {
                locationHashes[i] = Shader.PropertyToID("_Location_0" + (i + 1));
                roundnessHashes[i] = Shader.PropertyToID("_Roundness_0" + (i + 1));
            }
        }
    }

    void UpdateState()
    {
        if (!image)
        {
            return;
        }

        if (!imageMaterial)
        {
            return;
        }

        // Locator index i drives shader slot i; slots exist for indices 0 to 3.
        for (var i = 0; i < locators.Count; i++)
        {
            var locator = locators[i];

            if (!locator)
            {
                continue;
            }

            var highlightRectTransform = locator.rectTransform;

            CreateHashes();

            if (locator.gameObject.activeSelf)
            {
                // Corner 0 is bottom-left and corner 2 is top-right. For example, corners (100,50)
                // and (300,150) give center (200,100), height 100, width 200 and roundness 0.5.
                highlightRectTransform.GetWorldCorners(fourCorners);

                var px = (fourCorners[0].x + fourCorners[2].x) / 2;
                var py = (fourCorners[0].y + fourCorners[2].y) / 2;
                var highlightHeight = fourCorners[2].y - fourCorners[0].y;
                var highlightWidth = fourCorners[2].x - fourCorners[0].x;
                var idealRoundness = 0f;

                // A zero-width rectangle keeps roundness 0, avoiding a division by zero.
                if (highlightWidth > 0)
                {
                    idealRoundness = highlightHeight / highlightWidth;
                }

                imageMaterial.SetVector(locationHashes[i], new Vector4(px, py, highlightHeight, locator.falloff));
                imageMaterial.SetFloat(roundnessHashes[i], idealRoundness);
            }
            else
            {
                // An inactive locator zeroes center and height, keeping only its falloff.
                imageMaterial.SetVector(locationHashes[i], new Vector4(0, 0, 0, locator.falloff));
                imageMaterial.SetFloat(roundnessHashes[i], 0);
            }
        }
    }

    public void Show()
    {
        UpdateState();
    }

    public void ClearHighlights()
    {
        for (var i = 0; i < locators.Count; i++)
        {
            locators[i].gameObject.SetActive(false);
        }
    }

    public void SetAlpha(float alpha)
    {
        if (imageMaterial != null)
        {
            // startColor's alpha is 1, so alpha becomes the overlay opacity directly.
            imageMaterial.color = new Color(startColor.r, startColor.g, startColor.b, startColor.a * alpha);
        }
    }

    public void UpdateHighlight(int highlightIndex, Vector2 position, Vector2 size, Vector2 anchors, float falloff)
    {
        // Activating the locator makes the next UpdateState write it. Equal min and max anchors
        // pin the rect to one point, so sizeDelta is its full size.
        var highlight = locators[highlightIndex];
        highlight.gameObject.SetActive(true);
        highlight.falloff = falloff;
        var highlightRectTransform = highlight.rectTransform;
        highlightRectTransform.anchorMin = anchors;
        highlightRectTransform.anchorMax = anchors;
        highlightRectTransform.sizeDelta = size;
        highlightRectTransform.anchoredPosition = new Vector2(position.x, position.y);
    }
}
