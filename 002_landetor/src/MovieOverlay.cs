/*
 * Fades a full-screen black image in and out on timers. FadeToBlack ramps alpha from 0 to 1 over
 * timeToBlack and then reports IsBlack. FadeAway hides the content and ramps alpha from 1 to 0
 * over timeFromBlack, then reports IsDone. Idling is true while no fade is running and no
 * fade-away has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieOverlay : MonoBehaviour
{
    public Image fullBlack;
    public GameObject content;
    public float timeToBlack;
    public float timeFromBlack;

    /// <summary>
    /// Shared by both fades; starting either fade resets it to zero.
    /// </summary>
    float timer = 0;

    bool fadingtoBlack = false;
    bool fadingAway = false;

    bool black = false;
    bool done = false;

    public void Update()
    {
        timer += Time.deltaTime;

        // If both flags are set, the fade to black runs first; the fade-away continues afterwards
        // on the same timer.
        if(fadingtoBlack)
        {
            if(timer < timeToBlack)
            {
                // Example: with timeToBlack 2 and a timer of 0.5, alpha is 0.25.
                float alpha = Mathf.Min(1f, timer / timeToBlack);
                SetFullBlackAlpha(alpha);
            }
            else
            {
                SetFullBlackAlpha(1);
                fadingtoBlack = false;

                black = true;
            }
        }
        else if(fadingAway)
        {
            
            if(timer < timeFromBlack)
            {
                // Example: with timeFromBlack 2 and a timer of 1.5, alpha is 0.25.
                float alpha = Mathf.Max(0, 1 - timer / timeFromBlack);
                SetFullBlackAlpha(alpha);
            }
            else
            {
                fadingAway = false;
                SetFullBlackAlpha(0);

                done = true;
            }
        }
    }

    private void SetFullBlackAlpha(float alpha)
    {
        Color color = fullBlack.color;
        color.a = alpha;
        fullBlack.color = color;
    }

    public bool IsBlack()
    {
        return black;
    }

    public bool IsDone()
    {
        return done;
    }

    public void FadeToBlack()
    {
        // Repeated calls during a fade to black do not restart it.
        if (!fadingtoBlack)
        {
            black = false;
            timer = 0;
            fadingtoBlack = true;
        }
    }

    public void FadeAway()
    {
        // Always restarts, clears the black flag and hides the content at once, before the black
        // image fades out.
        black = false;
        timer = 0;
        fadingAway = true;
        content.SetActive(false);
    }

    public bool Idling()
    {
        return !fadingAway && !fadingtoBlack && !done;
    }
}
