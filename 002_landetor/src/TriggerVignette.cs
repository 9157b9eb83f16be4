using UnityEngine;

/// <summary>
/// This script triggers the Vignette in 'Post-Processing State.controller' using
/// the animator state 'VignetteEffect', and its associative boolean parameter VignetteEnabled.
/// </summary>

public class TriggerVignette : MonoBehaviour
{

    /// <summary>
    /// Hashing once up front avoids looking up the string on every frame.
    /// </summary>
    static readonly int vignetteEnabled = Animator.StringToHash("VignetteEnabled");

    public bool vignetteOn;
    private Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // Found by name once at start, so a controller created later is never picked up.
        GameObject animationLocator = GameObject.Find("GlobalMaterialController");
        if (animationLocator)
        {
            animator = animationLocator.GetComponent<Animator>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The bool is written each frame, so toggling vignetteOn at runtime takes effect on the
        // next frame.
        if (animator)
        {
            if (vignetteOn)
            {
                animator.SetBool(vignetteEnabled, true);
            }
            else
            {
                animator.SetBool(vignetteEnabled, false);
            }
        }
    }
}
