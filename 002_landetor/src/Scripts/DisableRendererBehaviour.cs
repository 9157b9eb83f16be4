/*
 * A state machine behaviour that overrides OnStateEnter with an empty body.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class DisableRendererBehaviour : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
