/*
 * Hides a character while its animator is in this state. Entering disables SkinnedMeshRenderers on
 * direct children and deactivates the first LockShadowTransform below it; exiting turns them back
 * on.
 */
using UnityEngine;

namespace landetor.Scripts
{
	public class HideInState : StateMachineBehaviour
	{
		private LockShadowTransform shadow;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			for (int i = 0; i < animator.gameObject.transform.childCount; i++)
			{
				Transform child = animator.gameObject.transform.GetChild(i);
				SkinnedMeshRenderer component = child.GetComponent<SkinnedMeshRenderer>();
				if ((bool)component)
				{
					component.enabled = false;
				}
			}
			shadow = animator.gameObject.GetComponentInChildren<LockShadowTransform>();
			if ((bool)shadow)
			{
				shadow.gameObject.SetActive(false);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			for (int i = 0; i < animator.gameObject.transform.childCount; i++)
			{
				Transform child = animator.gameObject.transform.GetChild(i);
				SkinnedMeshRenderer component = child.GetComponent<SkinnedMeshRenderer>();
				if ((bool)component)
				{
					component.enabled = true;
				}
			}
			// The shadow found on entry is reused, since GetComponentInChildren would not find it
			// again while it is inactive.
			if ((bool)shadow)
			{
				shadow.gameObject.SetActive(true);
			}
		}
	}
}
