using UnityEngine;

namespace landetor.Scripts
{
    /// <summary>
    /// The state-enter hook has an empty body, so attaching this changes no behaviour.
    /// </summary>
    public class TimeSync : StateMachineBehaviour
    {
        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
