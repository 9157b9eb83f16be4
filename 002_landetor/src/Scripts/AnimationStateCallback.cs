/*
 * A state machine behaviour that rebroadcasts each animator state enter and exit through two
 * static events, so every subscriber hears transitions from all animators using it; the layer
 * index is dropped.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class AnimationStateCallback : StateMachineBehaviour
    {
        public delegate void Callback(Animator animator, AnimatorStateInfo stateInfo);
        public static event Callback OnAnimationStateEnter = null;
        public static event Callback OnAnimationStateExit = null;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The null check skips the call when nothing has subscribed.
            if (OnAnimationStateEnter != null)
            {
                OnAnimationStateEnter(animator, stateInfo);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnAnimationStateExit != null)
            {
                OnAnimationStateExit(animator, stateInfo);
            }
        }
    }
}
