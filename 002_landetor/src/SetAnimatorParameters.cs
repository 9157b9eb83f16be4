/*
 * Fires a named trigger on the assigned Animator, or does nothing when none is assigned.
 */
using UnityEngine;

public class SetAnimatorParameters : MonoBehaviour
{
    public Animator targetAnimator;

    public void SetTrigger(string triggerName)
    {
        if (targetAnimator)
        {
            targetAnimator.SetTrigger(triggerName);
        }
    }
}
