/*
 * Two self-destruct helpers: one destroys its object killDuration seconds after its first
 * LateUpdate, the other as soon as it has no children.
 */
using UnityEngine;

namespace landetor.Scripts
{
	public class KillDuration : MonoBehaviour
	{
		public float killDuration;

		private bool destroyed;

		private void LateUpdate()
		{
			if (!destroyed)
			{
				destroyed = true;
				Object.Destroy(base.gameObject, killDuration);
			}
		}
	}
	public class KillWhenNoChildren : MonoBehaviour
	{
		private void LateUpdate()
		{
			if (base.transform.childCount == 0)
			{
				Object.Destroy(base.gameObject);
			}
		}
	}
}
