/*
 * Keeps an object at a fixed world offset from another transform and ignores that transform's
 * rotation.
 */
using TeltaRex.Core.Logging;
using UnityEngine;

namespace landetor.Scripts
{
	public class InheritPosition : MonoBehaviour
	{
		public Transform parentPositionTransform;

		private Vector3 offset;

		public void Awake()
		{
			// The starting world position becomes the offset, e.g. (1, 2, 0) with the target at
			// (5, 0, 0) gives (6, 2, 0).
			offset = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
			if (parentPositionTransform == null)
			{
				SPLogger.LogError("parentPositionTransform not set in InheritPosition script - " + landetor.Common.RenderUtil.GetHierarchyString(base.gameObject));
			}
		}

		private void Update()
		{
			if (!(parentPositionTransform == null))
			{
				base.transform.position = parentPositionTransform.position + offset;
			}
		}
	}
}
