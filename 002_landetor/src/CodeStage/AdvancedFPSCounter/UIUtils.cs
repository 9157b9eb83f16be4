namespace CodeStage.AdvancedFPSCounter
{
	using UnityEngine;
    using UnityEngine.UI;

    internal class UIUtils
	{
		// making sure RectTransform we're going to change won't have any impact on it's parents
	    internal static void ResetRectTransform (RectTransform rectTransform)
		{
			// Identity rotation and unit scale keep the reset rect from distorting its children.
			rectTransform.localRotation = Quaternion.identity;
			rectTransform.localScale = Vector3.one;
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
	        rectTransform.anchorMin = Vector2.zero;
	        // Anchors spanning 0 to 1 stretch the rect over the whole parent.
	        rectTransform.anchorMax = Vector2.one;
	        rectTransform.anchoredPosition3D = Vector3.zero;
	        // With stretched anchors, zero offsets make the rect exactly the parent's size.
	        rectTransform.offsetMin = Vector2.zero;
	        rectTransform.offsetMax = Vector2.zero;
        }
	}
}
