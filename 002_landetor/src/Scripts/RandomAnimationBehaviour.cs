/*
 * On entering the animator state, picks an index with probability proportional to its weight and
 * writes it to the RandomAnimation integer parameter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace landetor.Scripts
{
    public class RandomAnimationBehaviour : StateMachineBehaviour
    {
        readonly int randomAnimation = Animator.StringToHash("RandomAnimation");

        public List<float> weights;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            float totalAmount = 0.0f;
            for (int i = 0; i < weights.Count; i++)
            {
                totalAmount += weights[i];
            }
            float random = Random.Range(0.0f, totalAmount);
            totalAmount = 0.0f;
            for (int i = 0; i < weights.Count; i++)
            {
                totalAmount += weights[i];
                // Example: weights 1 and 3 total 4; a draw of 2.5 passes index 0, then the running
                // sum 4 exceeds it, giving index 1.
                if (totalAmount > random)
                {
                    animator.SetInteger(randomAnimation, i);
                    break;
                }
            }
        }
    }
}
