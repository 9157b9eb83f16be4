/*
 * Sets animator speed to 1 plus a random offset within plus or minus range on state entry, and
 * restores 1 on exit.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class RandomAnimationSpeedBehaviour : StateMachineBehaviour
    {
        public float range;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = 1.0f + Random.Range(-range, range);
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = 1.0f;
        }
    }
}
